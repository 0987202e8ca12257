using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using log4net;
using Evtenia.Management.Data.Sddma;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    ///     Automatically adds subscriptions to downstream update managers to satisfy upstream products.
    /// </summary>
    internal sealed class AutomaticSubscriptionsAgent : IAutomaticSubscriptionsAgent
    {
        /// <summary>
        ///     Creates and initializes an instance of AutomaticSubscriptionsAgent.
        /// </summary>
        public AutomaticSubscriptionsAgent()
        {
        }

        #region IAutomaticSubscriptionsAgent Members

        /// <summary>
        ///     Adds upwards subscriptions for the specified server and propagates the upwards subscriptions.
        /// </summary>
        /// <param name="serverIdentityTagArg">The identity tag of the server to propagate subscriptions for.</param>
        /// <param name="requestUpdateArg">
        ///     Whether updating should be requested to start updating new content from upstream if any
        ///     updates were made.
        /// </param>
        public void PropagateSubscriptionsForServer(String serverIdentityTagArg, Boolean requestUpdateArg)
        {
            Contract.Requires(!String.IsNullOrEmpty(serverIdentityTagArg), "serverIdentityTagArg cannot be null or empty.");

            log.InfoFormat(
                "Propagating subscriptions upwards for server with the identity tag {1}. {0} send policies and update afterwards.",
                requestUpdateArg ? "Will" : "Won't",
                serverIdentityTagArg);

            // Temporarily limit to 1 at a time.
            lock (locker)
            {
                IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null);

                IServerRepository serverRepository = Service.CreateServerRepository(unitOfWork);
                Contract.Assert(serverRepository != null);

                IDownstreamPolicyRepository downstreamPolicyRepository = Service.CreateDownstreamPolicyRepository(
                    unitOfWork);
                Contract.Assert(downstreamPolicyRepository != null);

                IServerSubscriptionPolicyRepository serverSubscriptionPolicyRepository
                    = Service.CreateServerSubscriptionPolicyRepository(unitOfWork);
                Contract.Assert(serverSubscriptionPolicyRepository != null);

                // All getters read through the same unit of work, so the changes made below are
                // committed or discarded together.
                ServerGetter serverGetter
                    = identityTag => serverRepository.GetByIdentityTag(identityTag);

                DownstreamPolicyGetter downstreamPolicyGetter
                    = server => downstreamPolicyRepository.GetByServer(server);

                ServerSubscriptionPolicyGetter serverSubscriptionPolicyGetter
                    = server => serverSubscriptionPolicyRepository.GetByServer(server);

                // get hierachy
                IUpdateHierarchy updateHierarchy
                    = UpdateHierarchyMonitor.GetUpdateHierarchy();
                Contract.Assert(updateHierarchy != null);

                // get list of servers in the updating chain for this server
                List<IServer> updatingChain
                    = UpdatingChainFor(updateHierarchy, serverRepository.GetByIdentityTag(serverIdentityTagArg), serverGetter);

                // list of servers changed
                List<IServer> serversWithChanges = new List<IServer>();

                // resolves any missing subscriptions required to satisfy newly added supplementary products
                serversWithChanges.AddRange(
                    AddUnsatisfiedSubscriptions(
                        GetUnsatisfiedSubscriptions(updatingChain, serverSubscriptionPolicyGetter),
                        downstreamPolicyGetter,
                        serverSubscriptionPolicyGetter));

                // propagates new downstream update manager subscriptions up the chain of updating servers
                serversWithChanges.AddRange(
                    PropagateDownstreamUpdateManagerSubscriptions(
                        updatingChain,
                        updateHierarchy,
                        serverGetter,
                        downstreamPolicyGetter,
                        serverSubscriptionPolicyGetter));

                // finally, push the policies to the servers and request an update if
                // changes were made, otherwise discard in case database changes
                if (serversWithChanges.Count > 0)
                {
                    // Changes are committed before the policies are sent, so the applied policies
                    // reflect the saved state.
                    unitOfWork.Commit();

                    if (requestUpdateArg)
                    {
                        SendPoliciesAndRequestUpdate(serversWithChanges);
                    }
                }
                else
                {
                    // With no server changed, anything the getters may have touched in the unit of
                    // work is thrown away rather than saved.
                    unitOfWork.Discard();
                }
            }
        }

        /// <summary>
        ///     Updates all policies that reference the specified subscription policy to ensure that the subscription
        ///     policy's distributions are up to date.
        /// </summary>
        /// <param name="subscriptionPolicy">The subscription policy whose distributions are to be updated.</param>
        /// <param name="requestUpdate">Whether updating should be requested to start updating new content from upstream.</param>
        public void UpdatePoliciesReferencingSubscriptionPolicy(ISubscriptionPolicy subscriptionPolicy, Boolean requestUpdate)
        {
            Contract.Requires(subscriptionPolicy != null);

            lock (locker)
            {
                IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null);

                IServerRepository serverRepository = Service.CreateServerRepository(unitOfWork);
                Contract.Assert(serverRepository != null);

                IServerSubscriptionPolicyRepository serverSubscriptionPolicyRepository
                    = Service.CreateServerSubscriptionPolicyRepository(unitOfWork);
                Contract.Assert(serverSubscriptionPolicyRepository != null);

                ISubscriptionData subscriptionData
                    = SubscriptionDataProvider.GetSubscriptionData();

                // gather servers that use the specified policy
                List<IServer> serversToUpdate = new List<IServer>();
                foreach (String serverIdentityTag in subscriptionData.GetServersUsingSubscription(subscriptionPolicy.IdentityTag))
                {
                    Contract.Assert(!String.IsNullOrEmpty(serverIdentityTag));

                    IServer server = serverRepository.GetByIdentityTag(serverIdentityTag);
                    IServerSubscriptionPolicy serverSubscriptionPolicy = serverSubscriptionPolicyRepository.GetByServer(server);
                    Contract.Assert(serverSubscriptionPolicy != null);

                    // Find the distribution that references the policy
                    List<IDistribution> distributionsReferencingPolicy = new List<IDistribution>();
                    Contract.Assert(serverSubscriptionPolicy.Distributions != null);
                    foreach (IDistribution distribution in serverSubscriptionPolicy.Distributions)
                    {
                        Contract.Assert(distribution != null);
                        Contract.Assert(distribution.SubscriptionPolicy != null);
                        Contract.Assert(!String.IsNullOrEmpty(distribution.SubscriptionPolicy.IdentityTag));
                        if (distribution.SubscriptionPolicy.IdentityTag == subscriptionPolicy.IdentityTag)
                        {
                            distributionsReferencingPolicy.Add(distribution);
                        }
                    }

                    // Reassign distribution policy to newly protected policy
                    Contract.Assert(distributionsReferencingPolicy != null);
                    foreach (IDistribution distribution in distributionsReferencingPolicy)
                    {
                        Contract.Assert(distribution != null);
                        Contract.Assert(distribution.TargetSite != null);
                        // The old distribution is removed and a new one is built for the same
                        // target site, so the site keeps the same delivery and gains the current
                        // policy.
                        serverSubscriptionPolicy.RemoveDistribution(distribution);
                        serverSubscriptionPolicy.AddDistribution(new Distribution(subscriptionPolicy, distribution.TargetSite));

                        // A server with several matching distributions is listed only once.
                        if (!serversToUpdate.Exists(MatchServerByIdentityTag(server)))
                        {
                            serversToUpdate.Add(server);
                        }
                    }
                }

                // Servers with changes must be saved and updated
                if (serversToUpdate.Count > 0)
                {
                    // With nothing changed, the unit of work is discarded rather than saved.
                    unitOfWork.Commit();
                }
                else
                {
                    unitOfWork.Discard();
                }

                // Request to update
                if (requestUpdate)
                {
                    // With an empty list, nothing is sent and no update is requested.
                    SendPoliciesAndRequestUpdate(serversToUpdate);
                }
            }
        }

        internal IUpdateHierarchyMonitor UpdateHierarchyMonitor { get; set; }

        internal ISddmaService Service { get; set; }

        internal IAuthoritativeServerSelector AuthoritativeServerSelector { get; set; }

        internal ISubscriptionDataProvider SubscriptionDataProvider { get; set; }

        #endregion

        /// <summary>
        ///     Gets the subscriptions that servers up the updating chain of the specified server subscription
        ///     policy's server are missing.
        /// </summary>
        /// <param name="serverSubscriptionPolicy">The server subscription policy to check from.</param>
        /// <returns>The unsatisfied subscriptions.</returns>
        internal IEnumerable GetUnsatisfiedSubscriptions(IServerSubscriptionPolicy serverSubscriptionPolicy)
        {
            Contract.Requires(serverSubscriptionPolicy != null);

            log.InfoFormat(
                "Checking for unsatisfied subscriptions up the chain from {0}.",
                serverSubscriptionPolicy.Server.Name);

            // The body of this iterator runs only when the result is enumerated, so the lock is
            // taken and the unit of work created at enumeration time, not at the call. Enumerating
            // the result fully reaches the discard; nothing here is ever committed.
            lock (locker)
            {
                IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null);

                IServerRepository serverRepository = Service.CreateServerRepository(unitOfWork);
                Contract.Assert(serverRepository != null);

                IServerSubscriptionPolicyRepository serverSubscriptionPolicyRepository
                    = Service.CreateServerSubscriptionPolicyRepository(unitOfWork);
                Contract.Assert(serverSubscriptionPolicyRepository != null);

                IUpdateHierarchy updateHierarchy
                    = UpdateHierarchyMonitor.GetUpdateHierarchy();
                Contract.Assert(updateHierarchy != null);

                // the specified policy's server and policy are used in place of the stored ones
                ServerGetter serverGetter
                    = identityTag => identityTag == serverSubscriptionPolicy.Server.IdentityTag
                                         ? serverSubscriptionPolicy.Server
                                         : serverRepository.GetByIdentityTag(identityTag);

                // This matches by identity tag rather than by reference, so a server loaded from
                // the repository with the same tag still resolves to the supplied policy.
                ServerSubscriptionPolicyGetter serverSubscriptionPolicyGetter
                    = server => server.IdentityTag == serverSubscriptionPolicy.Server.IdentityTag
                                    ? serverSubscriptionPolicy
                                    : serverSubscriptionPolicyRepository.GetByServer(server);

                foreach (IUnsatisfiedSubscription unsatisfiedSubscription in GetUnsatisfiedSubscriptions(
                    UpdatingChainFor(updateHierarchy, serverSubscriptionPolicy.Server, serverGetter),
                    serverSubscriptionPolicyGetter))
                {
                    Contract.Ensures(unsatisfiedSubscription != null);
                    yield return unsatisfiedSubscription;
                }

                unitOfWork.Discard();
            }
        }

        // Gets subscription policies published by a server but not by its ancestor
        private static ReadOnlyCollection<ISubscriptionPolicy> FindSubscriptionsPublishedByServerButNotByAncestor(
            IServer server, IServer ancestorServer, ServerSubscriptionPolicyGetter serverSubscriptionPolicyGetter)
        {
            Contract.Requires(ancestorServer != null);
            Contract.Requires(!String.IsNullOrEmpty(ancestorServer.IdentityTag));
            Contract.Requires(server != null);
            Contract.Requires(!String.IsNullOrEmpty(server.IdentityTag));
            Contract.Requires(serverSubscriptionPolicyGetter != null);

            IServerSubscriptionPolicy ancestorServerSubscriptionPolicy = serverSubscriptionPolicyGetter.Invoke(ancestorServer);
            IServerSubscriptionPolicy serverSubscriptionPolicy = serverSubscriptionPolicyGetter.Invoke(server);
            Contract.Assert(ancestorServerSubscriptionPolicy != null);
            Contract.Assert(serverSubscriptionPolicy != null);

            List<ISubscriptionPolicy> missingPolicies = new List<ISubscriptionPolicy>();

            Contract.Assert(serverSubscriptionPolicy.Distributions != null);
            foreach (IDistribution distribution in serverSubscriptionPolicy.Distributions)
            {
                Contract.Assert(distribution != null);
                Contract.Assert(distribution.SubscriptionPolicy != null);

                Contract.Assert(ancestorServerSubscriptionPolicy.Distributions != null);
                // A policy counts as missing only when no ancestor distribution has the same
                // policy identity tag. Matching is by tag, so distinct policy objects with equal
                // tags count as present.
                Boolean isPolicyMissing = true;
                foreach (IDistribution ancestorDistribution in ancestorServerSubscriptionPolicy.Distributions)
                {
                    Contract.Assert(ancestorDistribution != null);
                    Contract.Assert(ancestorDistribution.SubscriptionPolicy != null);
                    if (ancestorDistribution.SubscriptionPolicy.IdentityTag == distribution.SubscriptionPolicy.IdentityTag)
                    {
                        isPolicyMissing = false;
                    }
                }

                if (isPolicyMissing)
                {
                    missingPolicies.Add(distribution.SubscriptionPolicy);
                }
            }

            return missingPolicies.AsReadOnly();
        }

        // Sends updated downstream policies to servers and requests an update
        private void SendPoliciesAndRequestUpdate(List<IServer> servers)
        {
            Contract.Requires(servers != null);

            // Servers are tracked by identity tag, so duplicate entries for one server apply its
            // policies only once.
            List<String> sentToIdentityTags = new List<String>();
            foreach (IServer server in servers)
            {
                Contract.Assert(server != null);

                // make sure it hasn't already been updated
                if (sentToIdentityTags.Contains(server.IdentityTag))
                {
                    continue;
                }

                log.InfoFormat("Sending policy to {0}", server.Name);
                Service.ApplyAllPolicies(server);

                sentToIdentityTags.Add(server.IdentityTag);
            }

            // An update is requested only after at least one policy was sent. When the selector
            // returns null, the sent policies stay in place without an update.
            if (sentToIdentityTags.Count > 0)
            {
                // request an update to start new content updating up the chain
                IServer updateServer = AuthoritativeServerSelector.GetServer();
                if (updateServer != null)
                {
                    log.InfoFormat("Requesting authoritative server {0} to update itself", updateServer.Name);
                    Service.UpdateNow(updateServer);
                }
            }
        }

        // Finds unsatisfied subscriptions that will be required to install new supplementary products pushed upwards
        private IEnumerable GetUnsatisfiedSubscriptions(List<IServer> updatingChain,
                                                        ServerSubscriptionPolicyGetter serverSubscriptionPolicyGetter)
        {
            Contract.Requires(updatingChain != null);
            Contract.Requires(serverSubscriptionPolicyGetter != null);

            // Maps a server identity tag to the policy identity tags already yielded for it. This
            // keeps one result per server and policy even when several descendants need the same
            // policy.
            Dictionary<String, List<String>> unsatsifiedMap = new Dictionary<String, List<String>>();

            // for each descendent server
            for (Int32 descendentServerIndex = 0;
                 descendentServerIndex < (updatingChain.Count - 1);
                 descendentServerIndex++)
            {
                IServer descendentServer = updatingChain[descendentServerIndex];
                Contract.Assert(descendentServer != null);
                // Each server is compared with every server above it, not only its direct parent.
                // For a chain [A, B, C] the pairs checked are (A,B), (A,C) and (B,C).
                for (Int32 ancestorServerIndex = (descendentServerIndex + 1);
                     ancestorServerIndex < updatingChain.Count;
                     ancestorServerIndex++)
                {
                    IServer ancestorServer = updatingChain[ancestorServerIndex];
                    Contract.Assert(ancestorServer != null);

                    ReadOnlyCollection<ISubscriptionPolicy> missingSubscriptions
                        = FindSubscriptionsPublishedByServerButNotByAncestor(
                            descendentServer, ancestorServer, serverSubscriptionPolicyGetter);
                    foreach (ISubscriptionPolicy missingSubscriptionPolicy in missingSubscriptions)
                    {
                        Contract.Assert(missingSubscriptionPolicy != null);
                        String descendentIdentityTag = ancestorServer.IdentityTag;
                        String missingSubscriptionPolicyIdentityTag = missingSubscriptionPolicy.IdentityTag;

                        // It is possible that more than one descendent will require a specific missing
                        // subscription. This block of code (make sure identity tag descendent exists, check
                        // to see if it's already in the list of missing subscription policies for that identity tag,
                        // create unsatisified subscription, add identity tag and subscription to missing list)
                        // protects against returning more than one of the same missing subscriptions
                        // for a descendent.
                        if (!unsatsifiedMap.ContainsKey(descendentIdentityTag))
                        {
                            unsatsifiedMap[descendentIdentityTag] = new List<String>();
                        }

                        if (unsatsifiedMap[descendentIdentityTag].Contains(missingSubscriptionPolicyIdentityTag))
                        {
                            continue;
                        }

                        // The unsatisfied subscription is recorded against the ancestor, because
                        // the ancestor is the server that must gain the policy.
                        IUnsatisfiedSubscription unsatisfiedSubscription
                            = new UnsatisfiedSubscription(ancestorServer, missingSubscriptionPolicy);

                        unsatsifiedMap[descendentIdentityTag].Add(missingSubscriptionPolicyIdentityTag);

                        yield return unsatisfiedSubscription;
                    }
                }
            }
        }

        // Gets a new collection containing the passed-in server and its update server ancestors
        private List<IServer> UpdatingChainFor(
            IUpdateHierarchy updateHierarchy, IServer leafServer, ServerGetter serverGetter)
        {
            List<IServer> updatingChain = new List<IServer>();
            updatingChain.Add(leafServer);

            // Index 0 is always the leaf, followed by the tags in the order the hierarchy returns
            // them. Later steps depend on index 0 being the server whose subscriptions changed.
            foreach (String identityTag in updateHierarchy.GetIdentityTagsOfServersInUpdatingChain(leafServer.IdentityTag))
            {
                updatingChain.Add(serverGetter(identityTag));
            }

            return updatingChain;
        }

        // Gets a list of servers that are updating from the specified server
        private static List<IServer> ServersUpdatingFrom(
            IUpdateHierarchy updateHierarchy, IServer parentServer, ServerGetter serverGetter,
            DownstreamPolicyGetter downstreamPolicyGetter)
        {
            Contract.Requires(updateHierarchy != null, "updateHierarchy cannot be null.");
            Contract.Requires(parentServer != null, "parentServer cannot be null.");
            Contract.Requires(serverGetter != null, "serverGetter cannot be null.");
            Contract.Requires(downstreamPolicyGetter != null, "downstreamPolicyGetter cannot be null.");

            // Children are found by matching each target address in the parent's downstream policy
            // against the servers that update from that location. A server reached through two
            // targets appears twice.
            return downstreamPolicyGetter.Invoke(parentServer).Targets.Cast<ILocationSpecification>()
                .SelectMany(
                    target => updateHierarchy.GetIdentityTagsOfServersUpdatingFromLocation(target.Location.Address))
                .Select(identityTag => serverGetter(identityTag)).ToList();
        }

        // Adds subscriptions to servers that will be required by new products upstream as a result of a subscription
        // being added
        private static List<IServer> AddUnsatisfiedSubscriptions(
            IEnumerable unsatifiedSubscriptions, DownstreamPolicyGetter downstreamPolicyGetter,
            ServerSubscriptionPolicyGetter serverSubscriptionPolicyGetter)
        {
            List<IServer> changedServers = new List<IServer>();

            foreach (IUnsatisfiedSubscription unsatisfiedSubscription in unsatifiedSubscriptions)
            {
                Contract.Assert(unsatisfiedSubscription != null);
                Contract.Assert(unsatisfiedSubscription.Server != null);
                Contract.Assert(!String.IsNullOrEmpty(unsatisfiedSubscription.Server.IdentityTag));
                Contract.Assert(unsatisfiedSubscription.SubcriptionPolicy != null);

                IServerSubscriptionPolicy serverSubscriptionPolicy
                    = serverSubscriptionPolicyGetter.Invoke(unsatisfiedSubscription.Server);
                Contract.Assert(serverSubscriptionPolicy != null);

                // Check if the subscription is already available
                Boolean subscriptionAlreadyAvailable = false;
                foreach (IDistribution distribution in serverSubscriptionPolicy.Distributions)
                {
                    // Only a distribution on the default target counts as already available. The
                    // same policy delivered to some other site is still added again to the default
                    // target.
                    if (distribution.TargetSite.Location.IsDefaultTarget &&
                        (distribution.SubscriptionPolicy.IdentityTag == unsatisfiedSubscription.SubcriptionPolicy.IdentityTag))
                    {
                        subscriptionAlreadyAvailable = true;
                        break;
                    }
                }

                if (subscriptionAlreadyAvailable)
                {
                    continue;
                }

                // If the subscription is missing, add the missing policy
                IDownstreamPolicy downstreamPolicy = downstreamPolicyGetter.Invoke(unsatisfiedSubscription.Server);
                Contract.Assert(downstreamPolicy != null);

                // The missing policy is always added against the downstream policy's default
                // target, which matches the check above.
                IDistribution newDistribution
                    = new Distribution(unsatisfiedSubscription.SubcriptionPolicy, downstreamPolicy.DefaultTarget);
                serverSubscriptionPolicy.AddDistribution(newDistribution);

                // The same server can be added once per added policy. Senders de-duplicate by
                // identity tag.
                changedServers.Add(unsatisfiedSubscription.Server);
            }

            return changedServers;
        }

        /// <summary>
        /// Builds a predicate that matches servers by identity tag, for use with List.Exists.
        /// </summary>
        private static Predicate<IServer> MatchServerByIdentityTag(IServer other)
        {
            return match => match.IdentityTag == other.IdentityTag;
        }

        // Pushes any new subscribed downstream update managers for each server from the specified updating chain
        private static List<IServer> PropagateDownstreamUpdateManagerSubscriptions(
            List<IServer> updatingChain, IUpdateHierarchy updateHierarchy, ServerGetter serverGetter,
            DownstreamPolicyGetter downstreamPolicyGetter, ServerSubscriptionPolicyGetter serverSubscriptionPolicyGetter)
        {
            Contract.Requires(updatingChain != null, "updatingChain cannot be null.");
            Contract.Requires(updatingChain.Count > 0, "updatingChain must have at least one element.");
            Contract.Requires(updateHierarchy != null, "updateHierarchy cannot be null.");
            Contract.Requires(serverGetter != null, "serverGetter cannot be null.");
            Contract.Requires(downstreamPolicyGetter != null, "downstreamPolicyGetter cannot be null.");
            Contract.Requires(serverSubscriptionPolicyGetter != null, "serverSubscriptionPolicyGetter cannot be null.");

            List<IServer> changedServers = new List<IServer>();

            IEqualityComparer<IProductRelease> productReleaseComparer
                = Compare.UsingLambda<IProductRelease>(
                    (x, y) => ProductRelease.AreEquivalentSubscriptions(x, y));

            // only need to push downstream subscriptions into the updating chain after the first
            // index because the first index corresponds to the server that has the user subscription
            // change already made and doesn't need to traverse upwards
            for (Int32 parentServerIndex = 1; parentServerIndex < updatingChain.Count; parentServerIndex++)
            {
                IServer parentServer = updatingChain[parentServerIndex];
                IServerSubscriptionPolicy parentServerSubscriptionPolicy
                    = serverSubscriptionPolicyGetter.Invoke(parentServer);

                List<IServer> childrenServers = ServersUpdatingFrom(
                    updateHierarchy, parentServer, serverGetter, downstreamPolicyGetter);

                // Builds the set the parent must carry: each child's downstream update-manager
                // releases, plus the child's own update-manager release when one is available.
                // Duplicates are merged with AreEquivalentSubscriptions.
                IProductRelease[] upstreamUpdateManagerSubscriptions
                    = childrenServers
                        .Select(serverSubscriptionPolicyGetter.Invoke)
                        .SelectMany(
                            policy =>
                            policy.DownstreamUpdateManagerSubscriptions.Union(
                                policy.IsUpdateManagerSubscriptionAvailable
                                    ? new[]
                                      {
                                          new ProductRelease(
                                              policy.UpdateManagerSubscription.Line,
                                              policy.UpdateManagerSubscription.BaseVersion,
                                              policy.UpdateManagerSubscription.Version,
                                              policy.UpdateManagerSubscription.Type)
                                      }
                                    : new ProductRelease[0])).Distinct(productReleaseComparer).ToArray();

                // performs an Except to make sure the parent has the same subscriptions as the child
                IProductRelease[] downstreamUpdateManagerSubscriptions
                    = parentServerSubscriptionPolicy.DownstreamUpdateManagerSubscriptions.ToArray();
                // The array above is already distinct, so equal lengths and no extra entries mean
                // both sides hold the same releases. For example, if the parent holds {X, Y} and
                // the children need {X}, the lengths differ and the parent is reset to {X}.
                // Removals therefore propagate too.
                if (upstreamUpdateManagerSubscriptions.Length != downstreamUpdateManagerSubscriptions.Length
                    ||
                    upstreamUpdateManagerSubscriptions.Except(downstreamUpdateManagerSubscriptions, productReleaseComparer).ToArray().
                        Length > 0)
                {
                    // This replaces the parent's list instead of merging into it, so the parent
                    // ends up with exactly what its children need.
                    parentServerSubscriptionPolicy.DownstreamUpdateManagerSubscriptions
                        = upstreamUpdateManagerSubscriptions;

                    changedServers.Add(parentServer);
                }
            }

            return changedServers;
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(AutomaticSubscriptionsAgent));
        /// <summary>
        /// The lock is static, so these operations run one at a time across every instance of the
        /// agent.
        /// </summary>
        private static readonly Object locker = new Object();

        #region Nested type: DownstreamPolicyGetter

        private delegate IDownstreamPolicy DownstreamPolicyGetter(IServer server);

        #endregion

        #region Nested type: ServerGetter

        private delegate IServer ServerGetter(String identityTag);

        #endregion

        #region Nested type: ServerSubscriptionPolicyGetter

        private delegate IServerSubscriptionPolicy ServerSubscriptionPolicyGetter(IServer server);

        #endregion
    }
}
