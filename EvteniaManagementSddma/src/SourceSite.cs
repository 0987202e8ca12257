namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Specification of a source site, such as the EvteniaUpdateSource site.
    /// </summary>
    public class SourceSite : LocationSpecification
    {
        /// <summary>
        /// Initializes a new instance of the SourceSite class.
        /// This constructor is only present to make it possible to use SourceSite in NHibernate persistence context.
        /// </summary>
        public SourceSite()
        {
        }

        /// <summary>
        /// Initializes and creates a new instance of the SourceSite class.
        /// </summary>
        /// <param name="location">Location of site, including url</param>
        /// <param name="credentials">Credentials needed to access site</param>
        /// <param name="proxySpecification">Specification for proxy settings.</param>
        /// <param name="useProxy">Configured use of proxy</param>
        /// <requires>locationArg != null</requires>
        /// <ensures>this.Location == location</ensures>
        /// <ensures>this.Credentials == credentials</ensures>
        /// <ensures>this.ProxySpecification == proxySpecification</ensures>
        public SourceSite(ILocation location, ICredentials credentials, IProxySpecification proxySpecification, bool useProxy)
            : base(location, credentials, proxySpecification, useProxy)
        {
            // The contract ensures non-null credentials and proxy specification, so callers of
            // this overload must pass non-null values for both.
            Contract.Requires(location != null);
            Contract.Ensures(this.Location != null);
            Contract.Ensures(this.Credentials != null);
            Contract.Ensures(this.ProxySpecification != null);
        }

        /// <summary>
        /// Initializes and creates a new instance of the SourceSite class.
        /// </summary>
        /// <param name="location">Location of site, including url</param>
        /// <param name="credentials">Credentials needed to access site</param>
        /// <requires>locationArg != null</requires>
        /// <requires>credentialsArg != null</requires>
        /// <ensures>this.Location == location</ensures>
        /// <ensures>this.Credentials == (credentials != null ? credentials : Credentials.Default)</ensures>
        /// <ensures>this.ProxySpecification == ProxySpecification.Default</ensures>
        public SourceSite(ILocation location, ICredentials credentials)
            : this(location, credentials, Evtenia.Management.Sddma.ProxySpecification.CreateDefault(), false)
        {
            Contract.Requires(location != null);
            Contract.Requires(credentials != null);
        }

        /// <summary>
        /// Creates a new instance of a SourceSite class using default values for credentials.
        /// </summary>
        /// <param name="location">Location of site, including url</param>
        /// <requires>locationArg != null</requires>
        /// <ensures>this.Location == location</ensures>
        /// <ensures>this.Credentials == Credentials.Default</ensures>
        /// <ensures>this.ProxySpecification == ProxySpecification.Default</ensures>
        public SourceSite(ILocation location)
            : this(location, Evtenia.Management.Sddma.Credentials.CreateDefault())
        {
            Contract.Requires(location != null);
        }
    }
}
