using System.Diagnostics.CodeAnalysis;
using log4net;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// This class transforms a target site from its protocol-layer form to its domain form, and vice versa.
    /// </summary>
    [System.CLSCompliant(false)]
    public class TargetSiteObjectUpdater :
        Evtenia.Management.DomainInfrastructure.IObjectUpdater<TargetSite, Evtenia.Management.Protocol.Parser.TargetSite>,
        Evtenia.Management.DomainInfrastructure.IObjectUpdater<ILocationSpecification, Evtenia.Management.Protocol.Parser.TargetSite>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TargetSiteObjectUpdater));

        private readonly ILocationRepository locationRepository;
        /// <summary>
        /// When true, an address missing from the repository is added as a user-defined location
        /// instead of failing the conversion.
        /// </summary>
        private readonly bool addMissingLocationsSilently;

        /// <summary>
        /// Initialises the updater with the given repositories.
        /// </summary>
        /// <param name="locationRepository"> Repository of locations. </param>
        /// <param name="addMissingLocationsSilently">
        /// Evtenia Update requires the locationRepository to be initialized with certain keys.  If this flag is enabled
        /// then each time one of those locations is missing, it will be silently added by this type's operation.  WARNING:
        /// Any locations that have previously been added to the repository with duplicates of any of those keys will be
        /// permanently removed from the repository's collection the next when it removes duplicate locations. </param>
        public TargetSiteObjectUpdater(
            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")] 
            ILocationRepository locationRepository,
            bool addMissingLocationsSilently)
        {
            Contract.Requires(locationRepository != null);

            this.locationRepository = locationRepository;
            this.addMissingLocationsSilently = addMissingLocationsSilently;
        }

        /// <summary>
        /// Updates a target site in domain form from its protocol-layer data form.
        /// </summary>
        /// <param name="domainObject"> Target site to update. </param>
        /// <param name="data"> Protocol-layer data form. </param>
        public void UpdateObjectFromData(
            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
            TargetSite domainObject,
            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
            Evtenia.Management.Protocol.Parser.TargetSite data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);
            Contract.Requires(data.Item != null);

            // The item is either a share or a custom address; any other type leaves the address
            // empty and trips the assertion below.
            Evtenia.Management.Protocol.Parser.Unc unc = data.Item as Evtenia.Management.Protocol.Parser.Unc;

            Evtenia.Management.Protocol.Parser.Custom custom = data.Item as Evtenia.Management.Protocol.Parser.Custom;

            // When the domain object comes from another SDDMA module such as Cel, the data object will be addressing the
            // file system via UNC.
            string siteAddress = "";
            // No branch ever assigns a proxy, so a site read from data always ends up with the
            // default proxy and proxy use turned off.
            ProxySpecification proxySpec = null;
            Credentials fileSystemCredentials = null;
            if (unc != null)
            {
                Contract.Assert(!string.IsNullOrEmpty(unc.uri));
                siteAddress = unc.uri;
                // Missing user or password values become empty strings, so a share address always
                // gets a credentials object.
                fileSystemCredentials = new Credentials(unc.user ?? "", unc.password ?? "");
            }
            else if (custom != null)
            {
                Contract.Assert(!string.IsNullOrEmpty(custom.uri));
                // Custom addresses carry no logon details, so the site falls back to default
                // credentials.
                siteAddress = custom.uri;
            }
            
            Contract.Assert(!string.IsNullOrEmpty(siteAddress));

            ILocation location = null;
            try
            {
                // The repository reports an unknown address by throwing SECException. That is the
                // only failure caught here; any other exception propagates.
                location = locationRepository.GetByAddress(siteAddress);
            }
            catch (SECException e)
            {
                if (!addMissingLocationsSilently)
                    throw;
                // The placeholder location has empty name fields and only the address. Adding it
                // means a later lookup of the same address can find it.
                location = new Location(string.Empty, string.Empty, siteAddress, LocationType.UserDefined, string.Empty);
                locationRepository.Add(location);
                // There is no separator between the address and the exception text in this
                // message.
                log.WarnFormat("Silently added missing location, address {0}{1}", siteAddress, e);
            }

            Contract.Assert(location != null);
            
            domainObject.Location = location;
            // Default credentials replace any the object held before, so an update never leaves
            // stale logon details in place.
            domainObject.Credentials = (fileSystemCredentials ?? Credentials.CreateDefault());
            domainObject.ProxySpecification = (proxySpec ?? ProxySpecification.CreateDefault());
            domainObject.UseProxy = (proxySpec != null);
            // The site ID is taken from the data as it stands, overwriting any well-known ID the
            // constructor derived.
            domainObject.SiteId = data.id;
        }

        /// <summary>
        /// Updates a target site in protocol-layer data form from its domain form.
        /// </summary>
        /// <param name="data"> Protocol-layer data form. </param>
        /// <param name="domainObject"> Target site to update. </param>
        public void UpdateDataFromObject(
            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
            Evtenia.Management.Protocol.Parser.TargetSite data,
            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
            TargetSite domainObject)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.Location != null);
            Contract.Requires(!string.IsNullOrEmpty(domainObject.Location.Address));

            string siteAddress = domainObject.Location.Address;
            // The data item type follows the address protocol: file addresses map to a custom
            // item, share addresses to a share item.
            switch (Location.DeduceProtocolFromAddress(domainObject.Location.Address))
            {
                case LocationProtocol.File:
                    Evtenia.Management.Protocol.Parser.Custom custom = new Evtenia.Management.Protocol.Parser.Custom();
                    custom.uri = siteAddress;
                    data.Item = custom;
                    break;
                case LocationProtocol.Unc:
                    Evtenia.Management.Protocol.Parser.Unc unc = new Evtenia.Management.Protocol.Parser.Unc();
                    unc.uri = siteAddress;
                    // A user name of length zero marks default credentials, so no user or password
                    // is written. This assumes the credentials and user name are never null.
                    if (domainObject.Credentials.UserName.Length > 0)
                    {
                        unc.user = domainObject.Credentials.UserName;
                        unc.password = domainObject.Credentials.Password;
                    }
                    data.Item = unc;
                    break;
                default:
                    // Any other protocol leaves the data item unchanged, but the ID is still
                    // written.
                    Contract.Assert(false, "Unexpected LocationProtocol encountered.");
                    break;
            }

            data.id = domainObject.SiteId;
        }

        #region IObjectUpdater<ILocationSpecification,TargetSite> Members
#pragma warning disable 419
        /// <exclude/>
        public void UpdateObjectFromData(
            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
            ILocationSpecification domainObject,
            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
            Evtenia.Management.Protocol.Parser.TargetSite data)
        {
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);
            TargetSite targetSite = domainObject as TargetSite;
            // Only the concrete TargetSite can be converted; any other specification fails this
            // precondition.
            Contract.Requires(targetSite != null);

            UpdateObjectFromData(targetSite, data);
        }

        /// <exclude/>
        public void UpdateDataFromObject(
            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
            Evtenia.Management.Protocol.Parser.TargetSite data,
            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
            ILocationSpecification domainObject)
        {
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);
            TargetSite targetSite = domainObject as TargetSite;
            Contract.Requires(targetSite != null);

            UpdateDataFromObject(data, targetSite);
        }
#pragma warning restore 419
        #endregion
    }
}
