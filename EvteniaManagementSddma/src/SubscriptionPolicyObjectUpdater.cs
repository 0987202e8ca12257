using System.Collections.Generic;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;
using System;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Policy object updater that handles conversion between SubscriptionPolicy objects and parsed SubscriptionPolicy data.
    /// </summary>
    [System.CLSCompliant(false)]
    public class SubscriptionPolicyObjectUpdater : IObjectUpdater<SubscriptionPolicy, Evtenia.Management.Protocol.Parser.SubscriptionPolicy>
    {
        /// <summary>
        /// Creates and initializes a new instance of the SubscriptionPolicyObjectUpdater class.
        /// </summary>
        public SubscriptionPolicyObjectUpdater()
        {
        }

        /// <summary>
        /// Updates the SubscriptionPolicy object with data from the other data. 
        /// </summary>
        /// <param name="domainObject">an existing SubscriptionPolicy object to be updated</param>
        /// <param name="data">data to be used when updating the SubscriptionPolicy object</param>
        /// <requires>domainObject != null</requires>
        /// <requires>data != null</requires>
        public void UpdateObjectFromData(SubscriptionPolicy domainObject, Evtenia.Management.Protocol.Parser.SubscriptionPolicy data)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(data != null);

			// All releases are built before the policy is cleared, so a failing assert leaves the
			// existing subscriptions untouched.
			List<ProductRelease> updatedReleases = new List<ProductRelease>();
			foreach (Evtenia.Management.Protocol.Parser.Subscription subscription in (data.subscription ?? new Evtenia.Management.Protocol.Parser.Subscription[0]))
			{
				Contract.Assert(subscription != null);
                Contract.Assert(!string.IsNullOrEmpty(subscription.productLine));
                Contract.Assert(!string.IsNullOrEmpty(subscription.version));
				// The ProductReleaseId is set from the parsed id so that later writes and lookups
				// keep the same id.
				ProductReleaseType type = (ProductReleaseType)subscription.type;
                var productRelease = new ProductRelease(subscription.productLine, subscription.baseVersion, subscription.version, type);
                productRelease.ProductReleaseId = subscription.id;
				updatedReleases.Add(productRelease);
			}

			domainObject.RemoveAllSubscriptions();
            Contract.Assert(updatedReleases != null);
            foreach (ProductRelease release in updatedReleases)
            {
                ProductRelease productRelease = release;
                Contract.Assert(productRelease != null);
                domainObject.AddSubscription(productRelease);
            }
            

			// ShortTag's setter requires a non-empty value, so data with an empty shortTag fails
			// only after the subscriptions have already been replaced.
			domainObject.ShortTag = data.shortTag;
			domainObject.PerformFixedVersionRollover = data.fixedVersionRollover;
        }

        /// <summary>
        /// Updates the parsed SubscriptionPolicy data structure with data from the other object. 
        /// </summary>
        /// <param name="data">parsed SubscriptionPolicy data structure to be updated</param>
        /// <param name="domainObject">an existing other object to be used when updating the parsed SubscriptionPolicy data</param>
        /// <requires>domainObject != null</requires>
        /// <requires>data != null</requires>
        public void UpdateDataFromObject(Evtenia.Management.Protocol.Parser.SubscriptionPolicy data, SubscriptionPolicy domainObject)
        {
            Contract.Requires(data != null);
            Contract.Requires(domainObject != null);
            Contract.Requires(!string.IsNullOrEmpty(domainObject.Name));
            
			List<Evtenia.Management.Protocol.Parser.Subscription> updatedSubscriptions = new List<Evtenia.Management.Protocol.Parser.Subscription>();
            Contract.Assert(domainObject.Subscriptions != null);
            foreach (IProductRelease release in domainObject.Subscriptions)
			{
				Contract.Assert(release != null);
                Contract.Assert(!string.IsNullOrEmpty(release.Line));
                Contract.Assert(!string.IsNullOrEmpty(release.Version));
				Evtenia.Management.Protocol.Parser.Subscription subscription = ProductRelease.ToParsedSubscription(release);
				updatedSubscriptions.Add(subscription);
			}

			data.shortTag = domainObject.ShortTag;
			data.fixedVersionRollover = domainObject.PerformFixedVersionRollover;
			// Subscriptions are written in the policy's order, and the parsed id comes from
			// ToParsedSubscription.
			data.subscription = updatedSubscriptions.ToArray();
        }
    }
}
