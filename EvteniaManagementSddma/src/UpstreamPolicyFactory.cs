/*
 * Builds upstream-side value objects: proxy specifications, and source-site specifications for a
 * given location or for the default source location. Each method checks its preconditions through
 * Contract, wraps the user name and password in new Credentials, and builds the object around
 * them.
 */
namespace Evtenia.Management.Sddma
{
    public class UpstreamPolicyFactory : IUpstreamPolicyFactory
    {
        #region Construction

        /// <summary>
        /// The factory has no fields, so one instance can serve any number of calls.
        /// </summary>
        public UpstreamPolicyFactory()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Beyond the non-null strings, only the sign of the port is checked here; the address text
        /// is passed on to ProxySpecification unchanged.
        /// </summary>
        public IProxySpecification CreateProxySpecification(string addressArg, int portArg, string userNameArg, string passwordArg)
        {
            // preconditions
            Contract.Requires(addressArg != null);
            Contract.Requires(userNameArg != null);
            Contract.Requires(passwordArg != null);
            // Zero passes this check; only negative ports are rejected.
            Contract.Requires(portArg >= 0);

            // action
            Credentials credentials = new Credentials(userNameArg, passwordArg);
            Contract.Assert(credentials != null);
            ProxySpecification result = new ProxySpecification(addressArg, portArg, credentials);

            // postconditions
            Contract.Ensures(result != null);

            // return
            return result;
        }

        public ILocationSpecification CreateSourceSite(ILocation locationArg, string userNameArg,
                                                       string passwordArg, IProxySpecification proxySpecificationArg, bool useProxyArg)
        {
            // preconditions
            Contract.Requires(locationArg != null);
            Contract.Requires(userNameArg != null);
            Contract.Requires(passwordArg != null);
            // The proxy specification is required even when useProxyArg is false.
            Contract.Requires(proxySpecificationArg != null);

            // action
            Credentials credentials = new Credentials(userNameArg, passwordArg);
            Contract.Assert(credentials != null);
            SourceSite result =
                new SourceSite(locationArg, credentials, proxySpecificationArg, useProxyArg);

            // postconditions
            Contract.Ensures(result != null);

            // return
            return result;
        }

        /// <summary>
        /// Works like CreateSourceSite but takes its location from
        /// Location.CreateDefaultSourceLocation, builds everything in one expression, and has no
        /// Assert or Ensures steps.
        /// </summary>
        public ILocationSpecification CreateDefaultSourceSite(string userNameArg, string passwordArg, IProxySpecification proxySpecificationArg, bool useProxyArg)
        {
            // preconditions
            Contract.Requires(userNameArg != null);
            Contract.Requires(passwordArg != null);
            Contract.Requires(proxySpecificationArg != null);

            // return
            return new SourceSite(Location.CreateDefaultSourceLocation(), new Credentials(userNameArg, passwordArg), proxySpecificationArg, useProxyArg);
        }

        #endregion
    }
}
