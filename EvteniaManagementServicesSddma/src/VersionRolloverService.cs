using Evtenia.Management.Common;
using Evtenia.Management.Sddma;
using Evtenia.Management.Notifications;
using System.Collections.Generic;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Collections;
using System.Linq;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class VersionRolloverService : IVersionRolloverService
    {
        /// <summary>
        /// These dependencies and PolicyActions are set from outside, and each must be set before
        /// either rollover method runs.
        /// </summary>
        internal ISddmaService Service { get; set; }
        internal INotificationsService NotificationsService { get; set; }
        internal ITranslationService TranslationService { get; set; }
        internal IEmailAlertSender EmailAlertSender { get; set; }
        internal IAutomaticSubscriptionsAgent AutomaticSubscriptionsAgent { get; set; }
        internal ISubscriptionDataProvider SubscriptionDataProvider { get; set; }
        internal IPredefinedSubscriptionsProvider PredefinedSubscriptionsProvider { get; set; }

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(VersionRolloverService));
        private static object locker = new object();

        public VersionRolloverService()
        {
            // ReleaseComparer makes lookups match releases by value rather than by reference, so a
            // release from the new catalogue finds the key added for the same release from a
            // policy or an older read.
            relevantResubscriptions = new Dictionary<IProductRelease, List<IProductRelease>>(new ReleaseComparer());
            retiredReleases = new Dictionary<IProductRelease, bool>(new ReleaseComparer());
            previousPredefinedSubscriptions = new Dictionary<string, IProductRelease>();
        }

        public void PerformVersionRollover()
        {
            // The lock object is static, so every instance shares it and the two rollover methods
            // never run at the same time, even across instances.
            lock (locker)
            {
                log.Info("Version rollover service invoked");

                // Except in a shutdown situation, this condition shouldn't happen.
                if (newData != null)
                {
                    log.Warn("New data was dirty.");
                    // newData is kept in a field only for the length of one run, because
                    // RaiseNotifications reads it to find presentable versions. It is cleared at
                    // the end of the run, so a non-null value here means the last run did not
                    // finish.
                    newData = null;
                }

                // New and old data...
                IProductReleasesData oldData = null;
                // Both catalogues come from one repository read. The current one becomes the field
                // newData and the previous one stays local.
                FetchCurrentAndPreviousProductData(out newData, out oldData);
                Contract.Assert(newData != null, "Failed to retrieve new data.");
                Contract.Assert(oldData != null, "Failed to retrieve old data.");

                // Analyze the new and old data.
                if (relevantResubscriptions.Count != 0)
                {
                    log.Warn("relevantResubscriptions was dirty.");
                    relevantResubscriptions.Clear();
                }

                if (retiredReleases.Count != 0)
                {
                    log.Warn("retiredReleases was dirty.");
                    retiredReleases.Clear();
                }

                // These two collections are rebuilt on every run, unlike the two above, which are
                // cleared and reused. ScanProducts fills transitionedReleases and
                // ForceResubscriptions fills transitionedSubscriptionPolicies.
                transitionedReleases = new Dictionary<IProductRelease, bool>(new ReleaseComparer());
                transitionedSubscriptionPolicies = new List<ISubscriptionPolicy>();
                // ScanProducts must finish before any policy is touched, because every later step
                // reads relevantResubscriptions, retiredReleases and transitionedReleases.
                ScanProducts(newData, oldData);

                // If there are changes in the data, apply the changes to the subscription policies.
                if (relevantResubscriptions.Count > 0 || retiredReleases.Count > 0)
                {
                    // Translations are set up before policies are handled, because the
                    // notifications raised there render version and line names.
                    TranslationService.InitializeDefault();
                    // Policies are changed and committed first. DealWithAffectedServers then works
                    // out which servers use the changed policies, and DealWithTransitionedPolicies
                    // sends out only the policies that ForceResubscriptions recorded.
                    List<ISubscriptionPolicy> affectedSubscriptionPolicies = DealWithAffectedSubscriptionPolicies();
                    DealWithAffectedServers(affectedSubscriptionPolicies);
                    if (transitionedSubscriptionPolicies.Count > 0)
                    {
                        DealWithTransitionedPolicies();
                    }

                    // The maps are cleared only after the servers and transitioned policies are
                    // dealt with, since both steps still read them.
                    relevantResubscriptions.Clear();
                    retiredReleases.Clear();
                }

                newData = null;
                log.Info("Version rollover service finished");
            }
        }

        public void PerformPredefinedVersionRollover()
        {
            lock (locker)
            {
                log.Info("Predefined subscription Version rollover service invoked");

                // Read the predefined subscriptions.
                var newPredefinedSubscriptions = this.PredefinedSubscriptionsProvider.ReadPredefinedSubscriptions();
                // The subscriptions count as unchanged only when both sets have the same size and
                // every previous key is still present with an identical release. On the first call
                // the previous set is empty, so an empty provider result returns here and any
                // non-empty result pushes to every server.
                if (previousPredefinedSubscriptions.Count == newPredefinedSubscriptions.Count &&
                    previousPredefinedSubscriptions.All(pair => newPredefinedSubscriptions.ContainsKey(pair.Key) &&
                        ProductRelease.AreIdenticalSubscriptions(newPredefinedSubscriptions[pair.Key], pair.Value)))
                {
                    log.Info("Predefined subscriptions have not changed.");
                    return;
                }
                log.Info("Updating subscription configuration for all servers.");

                // Mark all the server subscription policies as dirty, so that the MS will be told to store the new predefined subscriptions for each server, if 
                // the server does not have fixed version roll over policy.
                var unitOfWork = Service.CreateUnitOfWork();
                var serverRepository = Service.CreateServerRepository(unitOfWork);
                var sspRepository = Service.CreateServerSubscriptionPolicyRepository(unitOfWork);
                var servers = new List<IServer>();
                servers.AddRange(serverRepository.GetAll());
                // Each server's subscription policy is registered dirty without being modified, so
                // the commit stores it again and the new predefined subscriptions are applied to
                // it.
                servers.ForEach(server => unitOfWork.RegisterDirty(sspRepository.GetByServer(server)));
                unitOfWork.Commit();

                // Tell the MS to send the new predefined subscriptions to all relevant servers.
                log.InfoFormat("Sending subscription configuration to {0} server(s).", servers.Count);
                // Policies are applied only after the commit, so each server receives the stored
                // configuration.
                servers.ForEach(server => Service.ApplyPolicy(server, PolicyType.UpdateManagerSubscription));

                // Save the latest predefined subscriptions.
                previousPredefinedSubscriptions = newPredefinedSubscriptions.ToDictionary(pair => pair.Key, pair => pair.Value);

                log.Info("Predefined subscription Version rollover service finished");
            }
        }

        public IPolicies PolicyActions
        {
            set
            {
                policyActions = value;
            }
        }

        private void FetchCurrentAndPreviousProductData(out IProductReleasesData current, out IProductReleasesData previous)
        {
            Contract.Assert(Service != null);
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            IProductReleasesDataRepository productDataRepository = Service.CreateProductReleasesDataRepository(unitOfWork);
            Contract.Assert(productDataRepository != null);
            current = productDataRepository.GetCurrent();
            previous = productDataRepository.GetPrevious();
            log.Info("Got current & previous data.");

            // We don't want to manipulate this data in any way, so discard it.
            unitOfWork.Discard();

            // Just in case...
            current.QueryMode = QueryMode.ShowAll;
            previous.QueryMode = QueryMode.ShowAll;

            Contract.Ensures(current != null);
            Contract.Ensures(previous != null);
        }

        private void ScanProducts(IProductReleasesData newData, IProductReleasesData oldData)
        {
            // Tell me which were the previous instances for easy access.
            Dictionary<IProductInstance, IProductInstance> oldProductInstances = new Dictionary<IProductInstance, IProductInstance>(
                new ProductInstanceComparer());
            foreach (IProductInstance oldInstance in oldData.ProductInstances)
            {
                IProductInstance instance = oldInstance;
                oldProductInstances[instance] = instance;
            }

            // Look at the new product instances one at a time, to discover what changes were applied to them.
            Dictionary<IProductInstance, IProductInstance> productInstancesSeen = new Dictionary<IProductInstance, IProductInstance>(
                new ProductInstanceComparer());
            foreach (IProductInstance newInstance in newData.ProductInstances)
            {
                productInstancesSeen[newInstance] = newInstance;
                // A null old instance means the product is new in this catalogue. All of its
                // resubscriptions then count as new, and a RETIRING life stage counts as a new
                // retirement.
                IProductInstance oldInstance = (oldProductInstances.ContainsKey(newInstance) ? oldProductInstances[newInstance] : null);

                // Find out which releases are "new" and will have to be deployed.
                CollectNewResubscriptions(newInstance, oldInstance);

                // Find out which releases are being retired and will have to be removed.
                CollectProductRetirements(newInstance, oldInstance);

                // Find out if any of the new product instances are major upgrades from the old ones.
                CheckForProductTransition(newData, newInstance);
            }
            // This loop handles products that exist only in the old catalogue. They count as
            // retirements only if the old instance itself is RETIRING, because it is passed in as
            // the new product with no previous instance.
            foreach (IProductInstance oldInstance in oldData.ProductInstances)
            {
                IProductInstance instance = oldInstance;
                if (!productInstancesSeen.ContainsKey(instance))
                {
                    CollectProductRetirements(instance, null);
                }
            }
        }

        private void CollectNewResubscriptions(IProductInstance newProduct, IProductInstance oldProduct)
        {
            // For each release potentially in need of a resubscription...
            foreach (IProductRelease release in newProduct.Releases)
            {
                Contract.Assert(release != null);
                // Every release of the product gets every new resubscription of that product. The
                // enumerator rebuilds its lookup on each pass, once per release.
                foreach (IProductRelease resubscription in EnumerateNewResubscriptions(newProduct, oldProduct))
                {
                    // Initialize this release's resubscription list as necessary.
                    if (!relevantResubscriptions.ContainsKey(release))
                    {
                        relevantResubscriptions.Add(release, new List<IProductRelease>());
                    }

                    // Save the recommended mapping.
                    relevantResubscriptions[release].Add(resubscription);
                    log.InfoFormat("Found new resubscription {0}->{1}", release.ToString(), resubscription.ToString());
                }
            }
        }

        /// <summary>
        /// This yields the new product's resubscriptions that the old product did not have. With no
        /// old product, every resubscription is yielded.
        /// </summary>
        private IEnumerable<IProductRelease> EnumerateNewResubscriptions(IProductInstance newProduct, IProductInstance oldProduct)
        {
            // Create a dictionary with existing resubscriptions for easy look up.
            Dictionary<IProductRelease, bool> oldResubscription = new Dictionary<IProductRelease, bool>(new ReleaseComparer());
            if (oldProduct != null)
            {
                foreach (IProductRelease resubscription in oldProduct.Resubscriptions)
                {
                    oldResubscription[resubscription] = true;
                }
            }

            // Enumerate new resubscriptions.
            foreach (IProductRelease resubscription in newProduct.Resubscriptions)
            {
                // Skip any old resubscriptions.
                if (!oldResubscription.ContainsKey(resubscription))
                {
                    yield return resubscription;
                }
            }
        }

        private void CheckForProductTransition(IProductReleasesData newData,
            IProductInstance newProduct)
        {
            // This relies on CollectNewResubscriptions having already run for this product. Only a
            // release that gained a resubscription can mark the product as transitioned.
            IProductRelease resubscription = RetrieveFirstResubscription(newProduct);
            if (resubscription != null)
            {
                string sourceLine = newProduct.Line;
                string targetLine = resubscription.Line;
                // A resubscription onto another line marks every release of the product as
                // transitioned. Later, only policies whose retired release is marked are sent out
                // again.
                if (sourceLine != targetLine)
                {
                    log.InfoFormat("Found new product transition {0}->{1}", sourceLine, targetLine);
                    foreach (IProductRelease releaseBeingTransitioned in newProduct.Releases)
                    {
                        transitionedReleases[releaseBeingTransitioned] = true;
                    }
                }
            }
        }

        private IProductRelease RetrieveFirstResubscription(IProductInstance newProduct)
        {
            IProductRelease firstResubscription = null;
            // This takes the first key the product matches, in dictionary enumeration order. Only
            // that key's first resubscription decides whether the product changes line.
            IProductRelease matchingRelease = new List<IProductRelease>(relevantResubscriptions.Keys).Find(
                    match => newProduct.MatchesRelease(match));
            if (matchingRelease != null)
            {
                // Only pick one resubscription.
                if (relevantResubscriptions[matchingRelease].Count > 0)
                {
                    firstResubscription = relevantResubscriptions[matchingRelease][0];
                }
            }
            return firstResubscription;
        }

        private void CollectProductRetirements(IProductInstance newProduct, IProductInstance oldProduct)
        {
            // Only a move into RETIRING counts. A product that was already RETIRING in the old
            // catalogue is ignored, so the same retirement is not processed again on every run.
            if (newProduct.LifeStage == "RETIRING" &&
                (oldProduct == null || oldProduct.LifeStage != "RETIRING"))
            {
                foreach (IProductRelease release in newProduct.Releases)
                {
                    retiredReleases[release] = true;
                    log.InfoFormat("Found new retirement {0}", release.ToString());

                    // If this release of the product is being retired, scan its resubscriptions, 
                    // so we know where to migrate it.
                    foreach (IProductRelease resubscription in newProduct.Resubscriptions)
                    {
                        if (!relevantResubscriptions.ContainsKey(release)) relevantResubscriptions.Add(release, new List<IProductRelease>());
                        // A retiring release gets all of its product's resubscriptions, not only
                        // the new ones. The Contains check skips a resubscription that is already
                        // in the list, including one added by CollectNewResubscriptions.
                        if (!relevantResubscriptions[release].Contains(resubscription)) relevantResubscriptions[release].Add(resubscription);
                    }
                }
            }
        }

        private List<ISubscriptionPolicy> DealWithAffectedSubscriptionPolicies()
        {
            // Update affected subscription policies.
            Contract.Assert(Service != null);
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            ISubscriptionPolicyRepository policyRepository = Service.CreateSubscriptionPolicyRepository(unitOfWork);
            Contract.Assert(policyRepository != null);
            // The default policy's tag is kept for the whole run. It selects the translated
            // default name in alerts and emails, and it decides the send mode in
            // DealWithTransitionedPolicies.
            defaultSubscriptionIdentityTag = policyRepository.GetDefault().IdentityTag;

            // Go through the subscription policies and figure out which ones are affected by any of the pending changes,
            // so they can be dealt with appropriately.
            List<ISubscriptionPolicy> affectedSubscriptionPolicies = new List<ISubscriptionPolicy>();
            foreach (ISubscriptionPolicy policy in policyRepository.GetAll())
            {
                log.InfoFormat("Checking subscription policy {0}", policy.Name);

                // Figure out which subscriptions are actually concerned by the policy.
                Dictionary<IProductRelease, List<IProductRelease>> automaticResubscriptions = null;
                Dictionary<IProductRelease, List<IProductRelease>> automaticRetirements = null;
                Dictionary<IProductRelease, List<IProductRelease>> manualResubscriptions = null;
                Dictionary<IProductRelease, List<IProductRelease>> manualRetirements = null;
                FindResubscriptionsAndRetirementsRelevantToPolicy(policy, out automaticResubscriptions, out automaticRetirements,
                    out manualResubscriptions, out manualRetirements);

                Contract.Assert(automaticResubscriptions != null, "Failed to find automatic resubscriptions.");
                Contract.Assert(automaticRetirements != null, "Failed to find automatic retirements.");
                Contract.Assert(manualResubscriptions != null, "Failed to find manual resubscriptions.");
                Contract.Assert(manualRetirements != null, "Failed to find manual retirements.");

                // Notifications are applicable to all affected subscriptions (automatic or not), when they are about to be retired:
                if (automaticResubscriptions.Count > 0) RaiseNotifications(RolloverMessage.WillBeDoneAutomatically, policy, automaticResubscriptions);

                // Go through the automatic transitions for this policy.
                if (automaticRetirements.Count > 0)
                {
                    // Do the transitions.
                    if (ForceResubscriptions(policy, automaticRetirements))
                    {
                        affectedSubscriptionPolicies.Add(policy);
                    }

                    // Send a notification.
                    RaiseNotifications(RolloverMessage.HasBeenDoneAutomatically, policy, automaticRetirements);
                }

                // Automatic policies only result in notifications (above), while non-automatic policies are only notifications as well.
                if (manualResubscriptions.Count > 0) RaiseNotifications(RolloverMessage.ShouldBeDoneManually, policy, manualResubscriptions);
                if (manualRetirements.Count > 0) RaiseNotifications(RolloverMessage.ShouldHaveBeenDoneManually, policy, manualRetirements);
            }

            // If some subscription policies have been modified, commit the changes;
            // otherwise discard the unit of work.
            if (affectedSubscriptionPolicies.Count > 0) unitOfWork.Commit(); else unitOfWork.Discard();

            return affectedSubscriptionPolicies;
        }

        private void FindResubscriptionsAndRetirementsRelevantToPolicy(ISubscriptionPolicy policy,
            out Dictionary<IProductRelease, List<IProductRelease>> automaticResubscriptions,
            out Dictionary<IProductRelease, List<IProductRelease>> automaticRetirements,
            out Dictionary<IProductRelease, List<IProductRelease>> manualResubscriptions,
            out Dictionary<IProductRelease, List<IProductRelease>> manualRetirements)
        {
            // Initialize dictionaries.
            automaticResubscriptions = new Dictionary<IProductRelease, List<IProductRelease>>(new ReleaseComparer());
            automaticRetirements = new Dictionary<IProductRelease, List<IProductRelease>>(new ReleaseComparer());
            manualResubscriptions = new Dictionary<IProductRelease, List<IProductRelease>>(new ReleaseComparer());
            manualRetirements = new Dictionary<IProductRelease, List<IProductRelease>>(new ReleaseComparer());

            // Go through this subscription policy's subscriptions and find out
            // which subscriptions are not in need of any updates.  Remove from
            // the resubscription list any potential recommandations 
            foreach (IProductRelease subscription in policy.Subscriptions)
            {
                if (relevantResubscriptions.ContainsKey(subscription))
                {
                    // The candidate list is copied, so the filtering below and the trimming in
                    // ForceResubscriptions do not change the shared relevantResubscriptions entry.
                    List<IProductRelease> relevantResubscriptionsForThisSubscription = new List<IProductRelease>(relevantResubscriptions[subscription]);

                    // Only recommend resubscriptions of the same type.
                    relevantResubscriptionsForThisSubscription.RemoveAll(
                        release => release.Type != subscription.Type);
                    if (subscription.Type == ProductReleaseType.Generic)
                    {
                        // Don't recommend resubscriptions to the same version.
                        relevantResubscriptionsForThisSubscription.RemoveAll(
                            release => release.Line == subscription.Line && release.BaseVersion == subscription.BaseVersion);
                        // Generic subscriptions keep their own Version and take only the target's
                        // line and base version. For example, a subscription with Line A, base 2
                        // and Version Recommended and a target with Line B, base 3 give a release
                        // with Line B, base 3 and Version Recommended. A fixed version is
                        // resubscribed to the target's own full version.
                        relevantResubscriptionsForThisSubscription = relevantResubscriptionsForThisSubscription.ConvertAll<IProductRelease>(
                            resubscription => new ProductRelease(resubscription.Line, resubscription.BaseVersion, subscription.Version));
                    }

                    // If nothing is left after filtering, the subscription is not affected, and it
                    // is neither notified nor changed.
                    if (relevantResubscriptionsForThisSubscription.Count == 0)
                    {
                        continue;
                    }

                    // Figure out how to handle this resubscription based on the type
                    // of the policy and whether the product is being retired (otherwise
                    // the resubscriptions are irrelevant).
                    if (retiredReleases.ContainsKey(subscription))
                    {
                        // A subscription is handled automatically when the policy allows
                        // fixed-version rollover or when the subscription is Generic. A fixed
                        // (Absolute) version is otherwise only reported for manual action.
                        if (policy.PerformFixedVersionRollover || subscription.Type == ProductReleaseType.Generic)
                            automaticRetirements.Add(subscription, relevantResubscriptionsForThisSubscription);
                        else
                            manualRetirements.Add(subscription, relevantResubscriptionsForThisSubscription);
                    }
                    else
                    {
                        if (policy.PerformFixedVersionRollover || subscription.Type == ProductReleaseType.Generic)
                            automaticResubscriptions.Add(subscription, relevantResubscriptionsForThisSubscription);
                        else
                            manualResubscriptions.Add(subscription, relevantResubscriptionsForThisSubscription);
                    }
                }
            }
        }

        private void DealWithTransitionedPolicies()
        {
            // Ask MS to apply policies.
            log.InfoFormat("Asking MS to apply {0} policies (first one = '{1}')",
                transitionedSubscriptionPolicies.Count,
                transitionedSubscriptionPolicies[0].Name);

            // Take the default policy out of the collection.  It gets sent separately.
            int numberOfPoliciesToBeSent = transitionedSubscriptionPolicies.RemoveAll(
                policy => policy.IdentityTag == defaultSubscriptionIdentityTag
                );

            StringCollection identityTags = new StringCollection(
                transitionedSubscriptionPolicies.ConvertAll<string>(
                    policy => policy.Name));

            policyActions.SendOutPolicies(PolicyType.ComputerSubscription, identityTags,
                numberOfPoliciesToBeSent > 0 ? SendMode.DoNotIncludeDefaultPolicy : SendMode.IncludeDefaultPolicy);
        }

        private void DealWithAffectedServers(List<ISubscriptionPolicy> affectedSubscriptionPolicies)
        {
            Contract.Assert(Service != null, "Service should not be null.");
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null, "Could not make unit of work.");

            // The Union uses ServerComparer, so a server found both ways is applied once.
            // RolloverUpdateManagerRelease is lazy and changes each policy only while it is being
            // enumerated.
            var dedupedServerList = FindServersWithChangedSubscriptions(unitOfWork, affectedSubscriptionPolicies)
                .Union(RolloverUpdateManagerRelease(unitOfWork), new ServerComparer());

            // ToArray forces the enumeration, and with it the Update Manager subscription changes,
            // before Commit. Without it the changes would happen after the commit and would not be
            // stored.
            var serverArray = dedupedServerList.ToArray();
            if (serverArray.Length > 0)
            {
                unitOfWork.Commit();
            }
            foreach (IServer server in serverArray)
            {
                Service.ApplyPolicy(server, PolicyType.UpdateManagerSubscription);
            }
        }

        private IEnumerable<IServer> FindServersWithChangedSubscriptions(IUnitOfWork unitOfWork, List<ISubscriptionPolicy> affectedSubscriptionPolicies)
        {
            IServerRepository serverRepository = Service.CreateServerRepository(unitOfWork);
            Contract.Assert(serverRepository != null);

            // Policies that reference a changed subscription policy are updated first. The false
            // argument is passed as it stands.
            affectedSubscriptionPolicies.ForEach(policy => AutomaticSubscriptionsAgent.UpdatePoliciesReferencingSubscriptionPolicy(policy, false));

            ISubscriptionData subscriptionData = SubscriptionDataProvider.GetSubscriptionData();
            Contract.Assert(subscriptionData != null);
            HashSet<string> affectedServers = new HashSet<string>();
            affectedSubscriptionPolicies.ForEach(policy =>
                affectedServers.UnionWith(subscriptionData.GetServersUsingSubscription(policy.IdentityTag)));

            // Each tag appears only once because the HashSet removes duplicates. Servers are then
            // looked up in the same unit of work that the caller commits.
            return affectedServers.ToList().ConvertAll<IServer>
                (identityTag => serverRepository.GetByIdentityTag(identityTag));
        }

        private IEnumerable<IServer> RolloverUpdateManagerRelease(IUnitOfWork unitOfWork)
        {
            // Fetch all UM self-subscriptions.
            IServerRepository serverRepository = Service.CreateServerRepository(unitOfWork);
            Contract.Assert(serverRepository != null);
            IServerSubscriptionPolicyRepository serverSubscriptionRepository = Service.CreateServerSubscriptionPolicyRepository(unitOfWork);
            Contract.Assert(serverSubscriptionRepository != null);

            // A server's self-subscription is moved only when it has one, its release is retiring,
            // has at least one resubscription, and is not already equivalent to the first one. This
            // keeps servers that are already on the target from being sent their policy again.
            return serverRepository.GetAll().Select(server => serverSubscriptionRepository.GetByServer(server)).Where(
                policy => policy.IsUpdateManagerSubscriptionAvailable &&
                retiredReleases.ContainsKey(policy.UpdateManagerSubscription) &&
                relevantResubscriptions.ContainsKey(policy.UpdateManagerSubscription) &&
                relevantResubscriptions[policy.UpdateManagerSubscription].Count > 0 &&
                !ProductRelease.AreEquivalentSubscriptions(policy.UpdateManagerSubscription, relevantResubscriptions[policy.UpdateManagerSubscription][0])
            ).Select(policy => {
                // The self-subscription keeps its own Version, as a policy's subscription does.
                IProductRelease resubscription = relevantResubscriptions[policy.UpdateManagerSubscription][0];
                IProductRelease subscription = new ProductRelease(resubscription.Line, resubscription.BaseVersion, policy.UpdateManagerSubscription.Version);
                log.InfoFormat("SUM self subscription for server {0} changed from {1} to {2}", policy.Server.IdentityTag,
                    policy.UpdateManagerSubscription.ToString(), subscription.ToString());
                policy.UpdateManagerSubscription = subscription;
                return policy.Server;
            });
        }

        /// <summary>
        /// Each retired subscription is removed and replaced by its first candidate. A retirement
        /// with an empty list is removed without a replacement and does not count as a change.
        /// </summary>
        private bool ForceResubscriptions(ISubscriptionPolicy policy, Dictionary<IProductRelease, List<IProductRelease>> retirementsRelevantToThisPolicy)
        {
            bool subscriptionChanged = false;
            foreach (IProductRelease retirement in retirementsRelevantToThisPolicy.Keys)
            {
                policy.RemoveSubscription(retirement);
                foreach (IProductRelease resubscription in retirementsRelevantToThisPolicy[retirement])
                {
                    log.InfoFormat("Resubscribing {0} to {1}",
                        retirement.ToString(), resubscription.ToString());
                    policy.AddSubscription(resubscription);

                    // Save just one recommendation per this retirement,
                    // so that the notification below is not confusing.
                    retirementsRelevantToThisPolicy[retirement].Clear(); 
                    retirementsRelevantToThisPolicy[retirement].Add(resubscription);

                    subscriptionChanged = true;
                    if (transitionedReleases.ContainsKey(retirement)
                        && !transitionedSubscriptionPolicies.Contains(policy))
                    {
                        log.InfoFormat("Added policy '{0}' to transition list due to release {1}",
                            policy.Name, retirement.ToString());
                        transitionedSubscriptionPolicies.Add(policy);
                    }

                    // Only pick one resubscription.
                    break;
                }
            }
            return subscriptionChanged;
        }

        private void RaiseNotifications(RolloverMessage message,
            ISubscriptionPolicy policy, Dictionary<IProductRelease, List<IProductRelease>> upgradePaths)
        {
            // Announce this rollover via email.
            log.Info("About to raise notifications");
            // Any failure is logged and swallowed, so one policy's notifications cannot abort the
            // rollover. Emails or alerts already sent for it are not undone.
            try
            {
                SendEmail(message, policy);

                foreach (IProductRelease recommendedResubscription in upgradePaths.Keys)
                {
                    ITranslatable newFormatMessage = new TranslatableEntity(message.ToString(), "VersionRollover");
                    if (policy.IdentityTag == defaultSubscriptionIdentityTag)
                    {
                        newFormatMessage.Inserts.Add("SubscriptionPolicy",
                           new TranslatableEntity("DefaultSubscriptionPolicyName", "Other").ToString());
                    }
                    else
                    {
                        newFormatMessage.Inserts.Add("SubscriptionPolicy", policy.Name);
                    }

                    ITranslatable translatableVersion = newData.LookupPresentableVersion(recommendedResubscription);
                    // If the catalogue has no presentable version, the release's own string is
                    // used instead.
                    newFormatMessage.Inserts.Add("Version", translatableVersion == null ?
                        recommendedResubscription.ToString() :
                        TranslationService.Render(translatableVersion, "short"));

                    string platform = TranslationService.Translate(
                        recommendedResubscription.Line, "Line", "short");
                    newFormatMessage.Inserts.Add("Platform",
                        string.IsNullOrEmpty(platform) ? recommendedResubscription.Line : platform);

                    Contract.Assert(this.SubscriptionDataProvider != null, "Service should not be null.");
                    // Alert all servers using this subscription.
                    foreach (IServer server in this.SubscriptionDataProvider.GetServersUsingSubscriptionPolicy(policy))
                    {
                        RaiseAlert(server, (int)message, newFormatMessage);
                    }
                }
            }
            catch (System.Exception error)
            {
                // Since this is a potentially expensive operation, swallow the exception.
                log.Error("Caught exception while raising notifications. Suppressing.", error);
            }
        }

        private void SendEmail(RolloverMessage message, ISubscriptionPolicy policy)
        {
            IStringDictionary emailDictionary = new StringDictionary();
            emailDictionary.Add("1", (policy.IdentityTag == defaultSubscriptionIdentityTag) ?
                Translate("DefaultSubscriptionPolicyName", "Other") : policy.Name);

            // These are defensive. If we ever add a new notification, we must be sure
            // we get email alerts translated in all languages.
            string emailSubject = EmailSubjectTokenFromMessage(message);
            // An unmapped RolloverMessage yields a null subject. Every new message value needs a
            // case in EmailSubjectTokenFromMessage.
            Contract.Assert(emailSubject != null);

            EmailAlertSender.Initialize();
            EmailAlertSender.SendAlert(emailSubject, emailDictionary);
            log.InfoFormat("Sent email: {0} {1}", emailSubject, emailDictionary.ItemAt("1"));
        }

        /// <summary>
        /// The "will be done" and "should be done" messages share the nearing-retirement subject.
        /// The "has been done" and "should have been done" messages share the retired subject.
        /// </summary>
        private static string EmailSubjectTokenFromMessage(RolloverMessage message)
        {
            switch (message)
            {
                case RolloverMessage.WillBeDoneAutomatically:
                case RolloverMessage.ShouldBeDoneManually:
                    return "IsNearingRetirement";
                case RolloverMessage.HasBeenDoneAutomatically:
                case RolloverMessage.ShouldHaveBeenDoneManually:
                    return "IsRetired";
                default:
                    return null;
            }
        }

        private void RaiseAlert(IServer server, int errorNumber, ITranslatable errorMessage)
        {
            Contract.Requires(server != null, "Server should not be null.");
            Contract.Assert(NotificationsService != null, "No notifications service.");
            IUnitOfWork unitOfWork = NotificationsService.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null, "Could not make unit of work.");
            IErrorRepository errorRepository = NotificationsService.CreateErrorRepository(unitOfWork);
            Contract.Assert(errorRepository != null, "Could not make error repository");
            // The message number is the RolloverMessage value cast to int. The alert is stamped
            // with the current UTC time.
            IError error = new Evtenia.Management.Notifications.Error(
                server.EndpointId, "SDDMALERT",
                errorMessage.Group, System.DateTime.UtcNow, string.Empty,
                errorNumber, errorMessage, true);
            errorRepository.Add(error);
            unitOfWork.Commit();
            log.InfoFormat("Raised alert: {0} {1}", errorMessage.Token, errorMessage.Inserts.ItemAt("body"));
        }

        private string Translate(string token, string group)
        {
            return TranslationService.Translate(token, group, null);
        }

        // Members used during parsing.
        private Dictionary<IProductRelease, List<IProductRelease>> relevantResubscriptions;
        private Dictionary<IProductRelease, bool> retiredReleases;
        private Dictionary<string, IProductRelease> previousPredefinedSubscriptions;
        private IProductReleasesData newData;

        // Releases whose product moves to a different line.
        private Dictionary<IProductRelease, bool> transitionedReleases;

        // Policies that were transitioned ("cleaned out").
        private List<ISubscriptionPolicy> transitionedSubscriptionPolicies;

        // Method members
        private string defaultSubscriptionIdentityTag;
        private IPolicies policyActions;
    }
}
