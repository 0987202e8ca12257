/*
 * Converts subscription settings in both directions between a server's ServerSubscriptionPolicy
 * domain object and a parsed SubscriptionConfiguration. Reading data into the object sorts the
 * parsed subscription groups into four kinds. The group "EvteniaSUM" supplies the update manager
 * release, "EvteniaDownstreamSUM" supplies the downstream releases, a group with a provider-known
 * id is skipped, and any other group is a user group resolved by identity tag against the
 * repository. Distribution groups are then joined to the downstream policy's targets by site id
 * and rebuilt into distributions. Writing the object back emits subscriptions, groups and
 * distribution groups for distributions, predefined releases and both update manager kinds. Both
 * directions set QueryMode.ShowAll on the releases data returned by GetCurrent before querying it.
 */
using System.Collections.Generic;
using System.Linq;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;
using Parser = Evtenia.Management.Protocol.Parser;
using log4net;
using System;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Policy object updater that handles conversion between ServerSubscriptionPolicy and SubscriptionConfiguration data.
    /// </summary>
    [System.CLSCompliant(false)]
    public class ServerSubscriptionPolicyObjectUpdater : IObjectUpdater<ServerSubscriptionPolicy, SubscriptionConfiguration>
    {
        /// <summary>
        /// One logger shared by all instances; it records groups and distribution groups that are
        /// dropped or skipped during conversion.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ServerSubscriptionPolicyObjectUpdater));
        private readonly ISubscriptionPolicyRepository subscriptionPolicyRepository;
        private readonly IDownstreamPolicyRepository downstreamPolicyRepository;
        private readonly IProductReleasesDataRepository productReleasesDataRepository;
        /// <summary>
        /// UpdateObjectFromData reads this provider once per call, while UpdateDataFromObject reads
        /// it again for each predefined release.
        /// </summary>
        private IPredefinedSubscriptionsProvider predefinedSubscriptionsProvider;

        /// <summary>
        /// Creates and initializes a new instance of the ServerSubscriptionPolicyObjectUpdater class.
        /// </summary>
        /// <param name="subscriptionPolicyRepository">The repository to ask for subscription policies if neccessary</param>
        /// <param name="downstreamPolicyRepository">The repository to ask for downstream policies</param>
        /// <param name="productReleasesDataRepository">The repository to ask for product versions</param>
        /// <param name="predefinedSubscriptionsProvider">The provider of pre-defined subscriptions</param>
        /// <requires>subscriptionPolicyRepository != null</requires>
        /// <requires>downstreamPolicyRepository != null</requires>
        /// <requires>productReleasesDataRepository != null</requires>
        /// <requires>predefinedSubscriptionsProvider != null</requires>
        public ServerSubscriptionPolicyObjectUpdater(
            ISubscriptionPolicyRepository subscriptionPolicyRepository,
            IDownstreamPolicyRepository downstreamPolicyRepository,
            IProductReleasesDataRepository productReleasesDataRepository,
            IPredefinedSubscriptionsProvider predefinedSubscriptionsProvider
        )
        {
            // Each of the four dependencies must be non-null, because the conversion methods
            // dereference them without further checks.
            Contract.Requires(subscriptionPolicyRepository != null);
            Contract.Requires(downstreamPolicyRepository != null);
            Contract.Requires(productReleasesDataRepository != null);
            Contract.Requires(predefinedSubscriptionsProvider != null);
            this.subscriptionPolicyRepository = subscriptionPolicyRepository;
            this.downstreamPolicyRepository = downstreamPolicyRepository;
            this.productReleasesDataRepository = productReleasesDataRepository;
            this.predefinedSubscriptionsProvider = predefinedSubscriptionsProvider;
        }

        /// <summary>
        /// Maps every selector of a parsed subscription group to product releases known to the
        /// current releases data for vendor "Evtenia". A selector whose id has no parsed
        /// subscription is skipped silently; a selector can yield several releases when more than
        /// one release of its product line is equivalent, and each match carries the selector id as
        /// its ProductReleaseId.
        /// </summary>
        private static List<IProductRelease> FindSubscriptions(Parser.SubscriptionGroup parsedSubscriptionGroup, Dictionary<string, Parser.Subscription> parsedSubscriptions, IProductReleasesData productReleasesData)
        {
            // The list is created fresh on each call, so a group with no selectors, or none that
            // resolve, yields an empty list rather than null.
            List<IProductRelease> subscriptions = new List<IProductRelease>();
            Contract.Requires(parsedSubscriptions != null);
            Contract.Requires(parsedSubscriptionGroup != null);

            // A null selector array is treated as empty, so the loop simply does nothing.
            foreach (SubscriptionSelector selector in (parsedSubscriptionGroup.subscription ?? new SubscriptionSelector[0]))
            {
                Contract.Assert(selector != null);
                string id = selector.id;
                Contract.Assert(!string.IsNullOrEmpty(id));
                // A selector whose id is not among the parsed subscriptions adds nothing and logs
                // nothing.
                if (parsedSubscriptions.ContainsKey(selector.id))
                {
                    Parser.Subscription subscription = parsedSubscriptions[selector.id];
                    Contract.Assert(subscription != null);

                    // Which releases are returned depends on the releases data's QueryMode; the
                    // callers in this class set it to ShowAll first.
                    foreach (IProductRelease productRelease in productReleasesData.GetProductReleases("Evtenia", subscription.productLine))
                    {
                        // The repository release only confirms that an equivalent release exists;
                        // the added entry is built from the parsed subscription. If two releases
                        // of the line are equivalent, two identical entries are added.
                        if (ProductRelease.AreEquivalentSubscriptions(productRelease, subscription))
                        {
                            ProductRelease match = ProductRelease.FromParsedSubscription(subscription);
                            // Reusing the selector id as ProductReleaseId keeps the key stable
                            // when UpdateDataFromObject writes the release back.
                            match.ProductReleaseId = id;
                            subscriptions.Add(match);
                        }
                    }
                }
            }
            return subscriptions;
        }
        
        /// <summary>
        /// Updates the ServerSubscriptionPolicy object with data from the SubscriptionConfiguration. 
        /// </summary>
        /// <param name="domainObject">an existing ServerSubscriptionPolicy object to be updated</param>
        /// <param name="data">SubscriptionConfiguration data to be used when updating the ServerSubscriptionPolicy object</param>
        /// <requires>domainObject != null</requires>
        /// <requires>data != null</requires>
        /// <ensures>domainObject.{Distributions,PredefinedSubscriptions,UpdateManagerSubscription} have been appropriately updated</ensures>
        public void UpdateObjectFromData(ServerSubscriptionPolicy domainObject, SubscriptionConfiguration data)
        {
            // Both arguments must be non-null; data's arrays may still be null, and each one is
            // treated as empty.
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);


            // The current releases data is shared with FindSubscriptions and with the update
            // manager fallback at the end of the method.
            var productReleasesData = productReleasesDataRepository.GetCurrent();
            Contract.Assert(productReleasesData != null);

            // select all product releases, we want all products and versions to find any predefined subscriptions.
            productReleasesData.QueryMode = QueryMode.ShowAll;


            // Subscriptions are keyed by id for selector lookup. A duplicate id makes
            // Dictionary.Add throw ArgumentException, and a null id makes it throw
            // ArgumentNullException.
            Dictionary<string, Parser.Subscription> allParsedSubscriptions = new Dictionary<string, Parser.Subscription>();
            foreach (Parser.Subscription subscription in (data.subscription ?? new Parser.Subscription[0]))
            {
                allParsedSubscriptions.Add(subscription.id, subscription);
            }

            // Repository policies keyed by IdentityTag, so user groups can be resolved by the
            // identity tag they carry.
            Dictionary<string, ISubscriptionPolicy> allSubscriptionPolicies = GetAllSubscriptionPolicies();
            Dictionary<string, ISubscriptionPolicy> newUserSubscriptions = new Dictionary<string, ISubscriptionPolicy>();
            // Stays null unless an "EvteniaSUM" group yields a match, which selects the fallback
            // branch further down.
            IProductRelease releaseToInstall = null;
            // Null means no "EvteniaDownstreamSUM" group was seen, which is different from a group
            // that resolved to an empty list; the final step relies on this.
            List<IProductRelease> psaList = null;

            // Keyed by subscription group id, with the predefined product releases as values.
            var predefinedSubscriptions = predefinedSubscriptionsProvider.ReadPredefinedSubscriptions();

            foreach (Parser.SubscriptionGroup parsedGroup in (data.subscriptionGroup ?? new Parser.SubscriptionGroup[0]))
            {
                // The two special ids are tested before the predefined lookup, so they are handled
                // here even if the provider also lists them.
                if (parsedGroup.id == "EvteniaSUM")
                {
                    List<IProductRelease> subs = FindSubscriptions(parsedGroup, allParsedSubscriptions, productReleasesData);
                    // Only the first match is used. A later "EvteniaSUM" group with matches
                    // replaces an earlier choice, but one with no matches leaves it in place.
                    if(subs.Count > 0)
                        releaseToInstall = subs[0];
                }
                else if (parsedGroup.id == "EvteniaDownstreamSUM")
                {
                    // Plain assignment, so if several downstream groups appear, the last one wins,
                    // even when it resolves to an empty list.
                    psaList = FindSubscriptions(parsedGroup, allParsedSubscriptions, productReleasesData);
               }
                else if (!predefinedSubscriptions.ContainsKey(parsedGroup.id))
                {
                    // User groups are resolved by identityTag, not by id. A group that is dropped
                    // here also causes its distribution groups to be skipped later with a warning.
                    if (parsedGroup.identityTag == null || !allSubscriptionPolicies.ContainsKey(parsedGroup.identityTag))
                    {
                        log.WarnFormat("Found invalid subscription policy (identity tag = {0}) while updating a ServerSubscriptionPolicy object from a SubscriptionConfiguration data structure.", parsedGroup.identityTag ?? "(null)");
                    }
                    else
                    {
                        var subscriptionPolicy = allSubscriptionPolicies[parsedGroup.identityTag];
                        Contract.Assert(subscriptionPolicy != null);
                        Contract.Assert(!newUserSubscriptions.ContainsKey(parsedGroup.id));
                        // Several group ids may map to the same policy; each id becomes a separate
                        // tag later. A repeated group id makes Add throw.
                        newUserSubscriptions.Add(parsedGroup.id, subscriptionPolicy);
                    }
                }
                else
                {
                    // Predefined groups are not read from the data; PredefinedSubscriptions is
                    // rebuilt from the provider further down.
                    log.DebugFormat("Skipping pre-defined subscription group named {0} while updating a ServerSubscriptionPolicy object from a SubscriptionConfiguration data structure.",
                        parsedGroup.id ?? "(null)"
                        );
                }
            }

            // The server's downstream policy supplies the only sites a distribution may target.
            IDownstreamPolicy downstreamPolicy = downstreamPolicyRepository.GetByServer(domainObject.Server);
            Contract.Assert(downstreamPolicy != null);
            Dictionary<string, ILocationSpecification> downstreamTargets = new Dictionary<string, ILocationSpecification>();

            Contract.Assert(downstreamPolicy.Targets != null);
            foreach (ILocationSpecification target in downstreamPolicy.Targets)
            {
                Contract.Assert(target != null);
                // Targets are keyed by SiteId; two targets with the same SiteId make Add throw
                // ArgumentException.
                downstreamTargets.Add(target.SiteId, target);
            }
            List<Distribution> newDistributions = new List<Distribution>();
            // A null distributionGroup array means every existing distribution is removed further
            // down, with none added.
            foreach (DistributionGroup group in (data.distributionGroup ?? new DistributionGroup[0]))
            {
                Contract.Assert(!string.IsNullOrEmpty(group.subscriptionGroupId));
                // Distribution groups of predefined and special groups are skipped, because
                // UpdateDataFromObject regenerates them from the object itself.
                if (predefinedSubscriptions.ContainsKey(group.subscriptionGroupId) || group.subscriptionGroupId == "EvteniaSUM" || group.subscriptionGroupId == "EvteniaDownstreamSUM")
                {
                    // this is a predefined subscription, nothing to do here
                    continue;
                }

                Contract.Assert(!string.IsNullOrEmpty(group.siteId));
                Contract.Assert(!string.IsNullOrEmpty(group.subscriptionGroupId));

                // The subscription group id must have resolved to a user policy in the loop above;
                // otherwise the entry is dropped.
                if (!newUserSubscriptions.ContainsKey(group.subscriptionGroupId))
                {
                    log.WarnFormat("Found distributionGroup {0} refers to missing invalid subscriptionGroupId {1}.", group.id, group.subscriptionGroupId);
                    continue;
                }
                // The site must be one of the downstream policy's targets; otherwise the entry is
                // dropped.
                if (!downstreamTargets.ContainsKey(group.siteId))
                {
                    log.WarnFormat("Found distributionGroup {0} that refers to missing downstream policy siteId {1}.", group.id, group.siteId);
                    continue;
                }

                var subscriptionGroup = newUserSubscriptions[group.subscriptionGroupId];
                var downstreamTarget = downstreamTargets[group.siteId];
                // Groups are merged by the pair of policy identity tag and target site. For
                // example, groups "A" and "B" that share tag T and site S give one Distribution.
                // Its DistributionId comes from the first group read, and it carries both ids as
                // tags.
                var distribution = newDistributions.Find(
                    delegate(Distribution match)
                    {
                        return match.SubscriptionPolicy.IdentityTag == subscriptionGroup.IdentityTag
                            && match.TargetSite.SiteId == downstreamTarget.SiteId;
                    }
                    );
                if (null == distribution)
                {
                    distribution = new Distribution(subscriptionGroup, downstreamTarget);
                    distribution.DistributionId = group.id;
                    newDistributions.Add(distribution);
                }
                // Tags record each group id, so UpdateDataFromObject can emit one distribution
                // group per id.
                distribution.AddTag(group.subscriptionGroupId);
            }

            // Distributions are replaced wholesale; any distribution not rebuilt from the data is
            // lost.
            domainObject.RemoveAllDistributions();
            Contract.Assert(newDistributions != null);
            foreach (IDistribution newDistribution in newDistributions)
            {
                Contract.Assert(newDistribution != null);
                domainObject.AddDistribution(newDistribution);
            }

            // The provider's full set, sorted by the string form of ProductReleaseId, replaces the
            // existing list whatever groups the data contained.
            domainObject.PredefinedSubscriptions = new List<IProductRelease>(predefinedSubscriptions.Values.OrderBy(release => release.ProductReleaseId.ToString()));

            // With no EvteniaSUM match, the update manager falls back to a clone of the default
            // subscription, but only when the releases data knows that product; otherwise it
            // becomes null.
            domainObject.UpdateManagerSubscription = releaseToInstall ?? ((productReleasesData.GetProductInstance(domainObject.DefaultUpdateManagerSubscription) != null) 
                ? domainObject.DefaultUpdateManagerSubscription.Clone() 
                : null);

            // A missing EvteniaDownstreamSUM group leaves the existing downstream list untouched.
            // A group that is present but empty clears the list.
            if (psaList != null)
            {
                // The list built by FindSubscriptions is assigned as is.
                domainObject.DownstreamUpdateManagerSubscriptions = psaList;
            }
        }

        /// <summary>
        /// Builds a fresh map of every repository policy keyed by IdentityTag on each call. Two
        /// policies with the same tag make Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, ISubscriptionPolicy> GetAllSubscriptionPolicies()
        {
            Dictionary<string, ISubscriptionPolicy> allSubscriptionPolicies = new Dictionary<string, ISubscriptionPolicy>();
            foreach (var subscriptionPolicy in this.subscriptionPolicyRepository.GetAll())
            {
                allSubscriptionPolicies.Add(subscriptionPolicy.IdentityTag, subscriptionPolicy);
            }
            return allSubscriptionPolicies;
        }

        /// <summary>
        /// Updates the SubscriptionConfiguration data structure with data from the ServerSubscriptionPolicy object. 
        /// </summary>
        /// <param name="data">SubscriptionConfiguration data structure to be updated</param>
        /// <param name="domainObject">an existing ServerSubscriptionPolicy object to be used when updating the SubscriptionConfiguration data</param>
        /// <requires>domainObject != null</requires>
        /// <requires>data != null</requires>
        /// <ensures>data.{subscription,subscriptionGroup,distributionGroup} have been appropriately updated</ensures>
        public void UpdateDataFromObject(SubscriptionConfiguration data, ServerSubscriptionPolicy domainObject)
        {
            // Unlike UpdateObjectFromData, this method uses the releases data only for the update
            // manager check further down.
            var productReleasesData = productReleasesDataRepository.GetCurrent();
            Contract.Assert(productReleasesData  != null);

            // select all product releases, we want all products and versions to find any predefined subscriptions.
            productReleasesData.QueryMode = QueryMode.ShowAll;


            // These collections accumulate the whole output and are written to data only at the
            // end. Keyed Add calls throw if the same key is added twice.
            Dictionary<string, Parser.Subscription> allSubscriptions = new Dictionary<string, Parser.Subscription>();
            Dictionary<string, Parser.SubscriptionGroup> allSubscriptionGroups = new Dictionary<string, Parser.SubscriptionGroup>();
            List<DistributionGroup> allDistributionGroups = new List<DistributionGroup>();

            //
            // Iterate over distributions, adding data to allSubscriptionGroups, allSubscriptions and allDistributionGroups, including predefined products
            //
            Contract.Assert(domainObject.Distributions != null);
            // Each distribution contributes one selector per release of its policy, then one
            // subscription group and one distribution group per tag.
            foreach (IDistribution distribution in domainObject.Distributions)
            {
                Contract.Assert(distribution != null);

                List<SubscriptionSelector> selectors = new List<SubscriptionSelector>();

                Contract.Assert(distribution.SubscriptionPolicy != null);
                Contract.Assert(distribution.SubscriptionPolicy.Subscriptions != null);

                foreach (IProductRelease release in distribution.SubscriptionPolicy.Subscriptions)
                {
                    Contract.Assert(release != null);
                    Parser.Subscription subscription = null;
                    string parsedSubscriptionKey = release.ProductReleaseId;
                    // Releases shared between distributions reuse the first parsed subscription
                    // built for their ProductReleaseId; the assert requires the two to be
                    // identical.
                    if (allSubscriptions.ContainsKey(parsedSubscriptionKey))
                    {
                        subscription = allSubscriptions[parsedSubscriptionKey];
                        Contract.Assert(ProductRelease.AreIdenticalSubscriptions(release, subscription));
                    }
                    else
                    {
                        subscription = ProductRelease.ToParsedSubscription(release);
                        allSubscriptions.Add(parsedSubscriptionKey, subscription);
                    }

                    Contract.Assert(subscription != null);

                    //
                    // Create or append to subscription selector
                    //
                    Contract.Assert(selectors.Exists(delegate(SubscriptionSelector match) { return match.id == parsedSubscriptionKey; }) == false);
                    // One selector per release. The assert above requires that no two releases of
                    // one policy share a ProductReleaseId.
                    var selector = new SubscriptionSelector();
                    selector.id = parsedSubscriptionKey;
                    selectors.Add(selector);
                }

                // Tags are the group ids recorded when the distribution was read. A tag already
                // seen on an earlier distribution reuses that group and its selectors.
                foreach (string subscriptionGroupId in distribution.EnumerateTags())
                {
                    Contract.Assert(!string.IsNullOrEmpty(subscriptionGroupId));
                    Parser.SubscriptionGroup group = null;
                    if (allSubscriptionGroups.ContainsKey(subscriptionGroupId))
                    {
                        group = allSubscriptionGroups[subscriptionGroupId];
                        Contract.Assert(group.id == subscriptionGroupId);
                    }
                    else
                    {
                        group = new Parser.SubscriptionGroup();
                        group.id = subscriptionGroupId;
                        group.identityTag = distribution.SubscriptionPolicy.IdentityTag;
                        // A snapshot of this distribution's selectors; the group's identityTag
                        // also comes from whichever distribution first used the id.
                        group.subscription = selectors.ToArray();
                        allSubscriptionGroups.Add(group.id, group);
                    }

                    Contract.Assert(group != null);

                    //
                    // Create distribution group
                    //
                    DistributionGroup distribGroup = new DistributionGroup();
                    // Every tag of a distribution gives a distribution group with the same
                    // DistributionId. For tags "A" and "B" this yields two entries sharing one id
                    // and one site.
                    distribGroup.id = distribution.DistributionId;
                    distribGroup.subscriptionGroupId = group.id;
                    distribGroup.siteId = distribution.TargetSite.SiteId;
                    distribGroup.format = DistributionFormat.CID;
                    allDistributionGroups.Add(distribGroup);
                }
            }

            //
            // Iterate over pre-defined subscriptions, adding data to allSubscriptionGroups and allSubscriptions 
            //
            foreach(var productRelease in domainObject.PredefinedSubscriptions)
            {
                // FirstOrDefault over the dictionary returns a default KeyValuePair when nothing
                // is equivalent, so a null Value means no match.
                var entry = predefinedSubscriptionsProvider.ReadPredefinedSubscriptions().FirstOrDefault(release => ProductRelease.AreEquivalentSubscriptions(release.Value, productRelease));
                if (entry.Value == null)
                {
                    log.WarnFormat("Not a valid pre-defined subscription: {0}.", productRelease.ToString());
                    continue;
                }

                // The provider key is the predefined group id, which UpdateObjectFromData
                // recognises and skips.
                string id = entry.Key;
                Contract.Assert(id != string.Empty);
                Parser.Subscription parsedSubscription = ProductRelease.ToParsedSubscription(productRelease);
                Contract.Assert(parsedSubscription != null);
                // The parsed id must not already be present, for example from a distribution
                // release, or Add throws.
                allSubscriptions.Add(parsedSubscription.id, parsedSubscription);

                // add sub group
                var subscriptionGroup = new Parser.SubscriptionGroup();
                subscriptionGroup.id = id;
                subscriptionGroup.subscription = new[] {new SubscriptionSelector()};
                subscriptionGroup.subscription[0].id = parsedSubscription.id;
                // The group's id is the provider key, while its dictionary key is the parsed
                // subscription id.
                allSubscriptionGroups.Add(parsedSubscription.id, subscriptionGroup);

                // add distribution, but only if running on local server
                if(domainObject.Server.IsLocal)
                {
                    var downstreamPolicy = downstreamPolicyRepository.GetByServer(domainObject.Server);
                    Contract.Assert(downstreamPolicy != null);
                    // add selected source site to new distribution
                    var distibution = new DistributionGroup
                                          {
                                              id = Guid.NewGuid().ToString(),
                                              format = DistributionFormat.SDF,
                                              siteId = downstreamPolicy.SelfUpdateTarget.SiteId,
                                              subscriptionGroupId = id
                                          };
                    allDistributionGroups.Add(distibution);
                }
            }

            // The update manager release is written only when it is set and the releases data
            // knows the product, matching the fallback check in UpdateObjectFromData.
            if(domainObject.UpdateManagerSubscription != null && productReleasesData.GetProductInstance(domainObject.UpdateManagerSubscription) != null)
            {
                var parsedSubscription = ProductRelease.ToParsedSubscription(domainObject.UpdateManagerSubscription);
                Contract.Assert(parsedSubscription != null);
                // Like the predefined case, this Add throws if a distribution or predefined
                // release already used the same parsed id.
                allSubscriptions.Add(parsedSubscription.id, parsedSubscription);

                // add sub group
                var subscriptionGroup = new Parser.SubscriptionGroup();
                subscriptionGroup.id = "EvteniaSUM";
                subscriptionGroup.subscription = new[] {new SubscriptionSelector()};
                subscriptionGroup.subscription[0].id = parsedSubscription.id;
                allSubscriptionGroups.Add(subscriptionGroup.id, subscriptionGroup);
            }

            // With an empty downstream list no group is emitted, so reading the data back leaves
            // the object's downstream list unchanged.
            if (domainObject.DownstreamUpdateManagerSubscriptions.Count > 0)
            {
                var subscriptionGroup = new Parser.SubscriptionGroup();
                subscriptionGroup.id = "EvteniaDownstreamSUM";

                var selectors = new List<SubscriptionSelector>();
                foreach (var downstreamSubscription in domainObject.DownstreamUpdateManagerSubscriptions)
                {
                    var parsedSubscription = ProductRelease.ToParsedSubscription(downstreamSubscription);
                    Contract.Assert(parsedSubscription != null);
                    // Downstream releases may share ids with releases already added; the existing
                    // entry is kept and only a selector is added.
                    if (!allSubscriptions.ContainsKey(parsedSubscription.id))
                        allSubscriptions.Add(parsedSubscription.id, parsedSubscription);

                    var selector = new SubscriptionSelector();
                    selector.id = parsedSubscription.id;
                    selectors.Add(selector);
                }

                subscriptionGroup.subscription = selectors.ToArray();
                allSubscriptionGroups.Add(subscriptionGroup.id, subscriptionGroup);
            }


            //
            // Update data
            //
            data.subscription = new List<Parser.Subscription>(allSubscriptions.Values).ToArray();
            // The three arrays replace whatever data held before the call rather than being merged
            // with it.
            data.subscriptionGroup = new List<Parser.SubscriptionGroup>(allSubscriptionGroups.Values).ToArray();
            // Distribution groups appear in creation order: those of the distributions first, then
            // the SDF entries for predefined releases.
            data.distributionGroup = allDistributionGroups.ToArray();
        }
    }
}
