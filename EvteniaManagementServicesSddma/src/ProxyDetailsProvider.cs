using System.Linq;
using System;
using System.Collections.Generic;
using Evtenia.Management.Collections;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Security;
using Evtenia.Management.Utils;
using System.Text;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class ProxyDetailsProvider : IProxyDetailsProvider
    {
        /// <summary>
        /// The public constructor fills this with a RegistrySecretStore; the internal constructor
        /// lets another store be supplied.
        /// </summary>
        private readonly ISecretStore secretStore = null;
        public ProxyDetailsProvider()
        {
            secretStore = new RegistrySecretStore();
        }

        /// <summary>
        /// Rejects a null store.
        /// </summary>
        internal ProxyDetailsProvider(ISecretStore secretStore)
        {
            Evtenia.Management.Contract.Requires(secretStore != null);
            this.secretStore = secretStore;
        }

        internal ISddmaService Service
        {
            set { service = value; }
            get { return service; }
        }

        internal IAuthoritativeServerSelector AuthoritativeServerSelector
        {
            set { authoritativeServerSelector = value; }
            get { return authoritativeServerSelector; }
        }

        internal IUpdateHierarchyMonitor UpdateHierarchyMonitor
        {
            set { updateHierarchyMonitor = value; }
            get { return updateHierarchyMonitor; }
        }

        /// <summary>
        /// authenticateOnProxy is true only when the user name is non-empty; a password on its own
        /// does not turn it on.
        /// </summary>
        private static void GetProxyDetailsFromSourceSite(ILocationSpecification sourceSite, out string proxyServer, out int proxyServerPort, out bool authenticateOnProxy, out string proxyServerUserName, out string proxyServerPassword)
        {
            Contract.Requires(sourceSite != null);
            Contract.Requires(sourceSite.ProxySpecification != null);
            Contract.Requires(!string.IsNullOrEmpty(sourceSite.ProxySpecification.Address));

            proxyServer = sourceSite.ProxySpecification.Address;
            proxyServerPort = sourceSite.ProxySpecification.Port;
            proxyServerUserName = sourceSite.ProxySpecification.Credentials.UserName;
            proxyServerPassword = sourceSite.ProxySpecification.Credentials.Password;
            authenticateOnProxy = !string.IsNullOrEmpty(proxyServerUserName);
        }

        /// <summary>
        /// If no source on any server has a proxy address, the outputs keep the defaults set first:
        /// empty strings, port -1 and false.
        /// </summary>
        public void GetProxyDetails(out string proxyServer, out int proxyServerPort, out bool authenticateOnProxy, out string proxyServerUserName, out string proxyServerPassword)
        {
            proxyServer = string.Empty;
            proxyServerPort = -1;
            authenticateOnProxy = false;
            proxyServerUserName = string.Empty;
            proxyServerPassword = string.Empty;

            Contract.Assert(Service != null);
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);

            IServerRepository serverRepository = Service.CreateServerRepository(unitOfWork);
            Contract.Assert(serverRepository != null);

            IUpstreamPolicyRepository upstreamPolicyRepository = Service.CreateUpstreamPolicyRepository(unitOfWork);
            Contract.Assert(upstreamPolicyRepository != null);

            IUpdateHierarchy updateHierarchy = this.UpdateHierarchyMonitor.GetUpdateHierarchy();
            Contract.Assert(updateHierarchy != null);

            // Collects the identity tag of each server node under the hierarchy root, in the order
            // FindDescendants returns them.
            List<string> serverTags = updateHierarchy.Tree.Root.FindDescendants(UpdateHierarchySearchCriteria.NodeIsServer).Cast<ITreeNode>().ToList().ConvertAll<string>((node) => (node.Value as UpdateHierarchyServerNode).IdentityTag);

            IServer preferredServer = AuthoritativeServerSelector.GetServer();

            // Moves the preferred server to the front without duplicating it, e.g. tags [A, B, C]
            // with preferred C become [C, A, B]; a preferred server that is not in the hierarchy
            // is still tried first.
            if (preferredServer != null)
            {
                if (serverTags.Contains(preferredServer.IdentityTag))
                {
                    serverTags.Remove(preferredServer.IdentityTag);
                }

                serverTags.Insert(0, preferredServer.IdentityTag);
            }            

            for (int index = 0; index < serverTags.Count; index++)
            {
                string serverTag = serverTags[index];

                // Each tag must resolve to a server and each server to an upstream policy, or the
                // asserts fail.
                IServer server = serverRepository.GetByIdentityTag(serverTag);
                Contract.Assert(server != null);

                IUpstreamPolicy upstreamPolicy = upstreamPolicyRepository.GetByServer(server);
                Contract.Assert(upstreamPolicy != null);

                // Only sources whose proxy has a non-empty address count; a server with none is
                // skipped and the next tag is tried.
                List<ILocationSpecification> intercheckSites = upstreamPolicy.Sources.Cast<ILocationSpecification>().Where((spec) => spec.ProxySpecification != null && !string.IsNullOrEmpty(spec.ProxySpecification.Address)).ToList();
                if (intercheckSites.Count > 0)
                {
                    // Within a server, a source at the default location wins, otherwise the first
                    // qualifying source is used; the loop stops at the first server that yields
                    // one.
                    ILocationSpecification sourceSite = intercheckSites.FirstOrDefault((spec) => spec.Location.IsDefaultSource) ?? intercheckSites[0];
                    GetProxyDetailsFromSourceSite(sourceSite, out proxyServer, out proxyServerPort, out authenticateOnProxy, out proxyServerUserName, out proxyServerPassword);
                    break;
                }
            }

            if (!string.IsNullOrEmpty(proxyServer))
            {
                if (proxyServer.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("http://") || proxyServer.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("https://"))
                {
                    proxyServer = proxyServer.Substring(proxyServer.IndexOf("://") + "://".Length);
                }
            }

            // The configured password is passed to RetrieveSecret; if nothing comes back, the
            // value is returned unchanged and without Base64 encoding.
            if(!string.IsNullOrEmpty(proxyServerPassword))
            {
                Contract.Assert(secretStore != null);

                string storedPassword = secretStore.RetrieveSecret(proxyServerPassword);

                if(!string.IsNullOrEmpty(storedPassword))
                {
                    // We need to de-obfuscate the password that has been passed to us
                    proxyServerPassword = Obfuscator.TryDeobfuscate(storedPassword, proxyServerPassword);

                    // We need to base-64 encode the password that has been passed to us
                    proxyServerPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(proxyServerPassword));
                }
            }
        }

        /// <summary>
        /// Assigned through the internal properties above; each stays null until set.
        /// </summary>
        private ISddmaService service = null;
        private IAuthoritativeServerSelector authoritativeServerSelector = null;
        private IUpdateHierarchyMonitor updateHierarchyMonitor = null;
    }
}
