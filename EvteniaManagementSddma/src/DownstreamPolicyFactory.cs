/*
 * Builds target sites for a downstream policy, either from a location plus a user name and
 * password, or as the server's default site through TargetSite.CreateDefault.
 */
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Sddma
{
    public class DownstreamPolicyFactory : IDownstreamPolicyFactory
    {
        public DownstreamPolicyFactory()
        {
        }

        public ILocationSpecification CreateTargetSite(ILocation locationArg, string userNameArg, string passwordArg)
        {
            Contract.Requires(locationArg != null);
            Contract.Requires(userNameArg != null);
            Contract.Requires(passwordArg != null);

            // The user name and password are wrapped into one Credentials object, which goes to
            // the TargetSite constructor with the location.
            ICredentials credentials = new Credentials(userNameArg, passwordArg);

            return new TargetSite(locationArg, credentials);
        }

        public ILocationSpecification CreateDefaultTargetSite(IServer serverArg)
        {
            Contract.Requires(serverArg != null);

            return TargetSite.CreateDefault(serverArg);
        }
    }
}
