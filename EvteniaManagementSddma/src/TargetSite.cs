using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Encapsulates a target site.
    /// </summary>
    public class TargetSite : LocationSpecification
    {
        /// <summary>
        /// The site ID of the default target.  The default target is a well-known target that will get the location
        /// that the subscription specifies.
        /// </summary>
        public const string DefaultSiteId = "DEFAULT";

        /// <summary>
        /// The site ID of the self update target.  The self update target is a well-known target that will get the
        /// update source.
        /// </summary>
        public const string SelfUpdateSiteId = "{EED3C370-5863-426d-BBE9-A392D1821FA0}";

        /// <summary>
        /// Create the target site specification.
        /// </summary>
        public TargetSite()
        {
        }

        /// <summary>
        /// Create the target site specification initialized with the given location and credentials.
        /// </summary>
        /// <param name="location"> The target's location; requires use of <see cref="Evtenia.Management.Sddma.LocationProtocol.Unc"/>
        /// or <see cref="Evtenia.Management.Sddma.LocationProtocol.File"/>. </param>
        /// <param name="credentials"> The target's credentials. </param>
        public TargetSite([SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")] 
            ILocation location, 
            ICredentials credentials)
            : base(location, credentials, Sddma.ProxySpecification.CreateDefault(), false)
        {
            // Both the location and its address must be present, since the protocol check below
            // reads the address directly.
            Contract.Requires(location != null);
            
            // Only share (UNC) or local file addresses can be targets; any other protocol breaks
            // the precondition.
            LocationProtocol protocol = Sddma.Location.DeduceProtocolFromAddress(location.Address);
            Contract.Requires(protocol == LocationProtocol.Unc ||
                              protocol == LocationProtocol.File);

            // The base constructor has already stored the location, so these checks read the
            // stored property rather than the argument. When both tests hold, the self update ID
            // wins because it is assigned second.
            if (Location.IsDefaultTarget)
                SiteId = DefaultSiteId;
            if (Location.Name == "SelfUpdate")
                SiteId = SelfUpdateSiteId;

            // The base is given a default proxy specification and false, so a site built here
            // always has a proxy object but does not use it.
            Contract.Ensures(Location != null);
            Contract.Ensures(Credentials != null);
            Contract.Ensures(ProxySpecification != null);
        }

        /// <summary>
        /// Create the target site specification initialized with the given location.
        /// </summary>
        /// <param name="location"> The target's location; requires use of <see cref="LocationProtocol.Unc"/>
        /// or <see cref="LocationProtocol.File"/>. </param>
        public TargetSite(ILocation location)
            : this(location, Sddma.Credentials.CreateDefault())
        {
            // These checks repeat the ones in the chained constructor and run after it, so they
            // add no guarantee of their own.
            Contract.Requires(location != null);

            LocationProtocol protocol = Sddma.Location.DeduceProtocolFromAddress(location.Address);
            Contract.Requires(protocol == LocationProtocol.Unc ||
                              protocol == LocationProtocol.File);
        }

        /// <summary>
        /// Create the default target site specification for the given server.
        /// </summary>
        /// <param name="server"> The server object. </param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static TargetSite CreateDefault(IServer server)
        {
            Contract.Requires(server != null);
            Contract.Requires(!string.IsNullOrEmpty(server.IdentityTag));
            
            // The server must carry a non-empty identity tag for the default target location to be
            // built.
            Location location = Sddma.Location.CreateDefaultTargetLocation(server);
            Contract.Assert(location != null);

            TargetSite targetSite = new TargetSite(location);
            // The ID comes from the location: the constructor assigns the default ID only when the
            // location reports itself as the default target.
            Contract.Assert(targetSite.SiteId == DefaultSiteId);
            
            Contract.Ensures(targetSite != null);

            return targetSite;
        }

        /// <summary>
        /// Create the target site specification initialized with the self update path.
        /// </summary>
        /// <param name="server"> The server object. </param>
        /// <returns> A target site with a Location and SiteID for the self update target. </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static TargetSite CreateSelfUpdateTarget(IServer server)
        {
            Contract.Requires(server != null);
            Contract.Requires(!string.IsNullOrEmpty(server.IdentityTag));

            // The self update ID is assigned only when this location is named "SelfUpdate", which
            // the assertion below relies on.
            Location location = Sddma.Location.CreateSelfUpdateTargetLocation(server);
            Contract.Assert(location != null);

            TargetSite targetSite = new TargetSite(location);
            Contract.Assert(targetSite.SiteId == SelfUpdateSiteId);

            Contract.Ensures(targetSite != null);

            return targetSite;
        }
    }
}
