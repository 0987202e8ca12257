/*
 * Parses a subscription data XML document once, in the constructor, into lookup tables, then
 * answers queries about which servers use a subscription, which subscriptions are served from an
 * address, and where a subscription can be fetched. Publishers and subscriptions feed the name,
 * short tag and consumer tables, and distributions build a nested table from publisher to
 * subscription to a list of site id and address pairs. The query methods only read these tables,
 * and address comparisons go through Location.AreSameAddress rather than plain string equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Evtenia.Management.Sddma
{
    using Evtenia.Management.Protocol;
    using Evtenia.Management.Utils;
    using Parser = Evtenia.Management.Protocol.Parser;

    /// <summary>
    /// Encapsulates the subscription data for use within a <see cref="SubscriptionPolicy"/>.
    /// Note: delivered servers are given with asynchronous syncronization as part of
    /// <see cref="SubscriptionPolicy"/> synchronization and cached inside each <see cref="Subscription"/>.
    /// </summary>
    public class SubscriptionData : ISubscriptionData
    {
        /// <summary>
        /// Keyed by subscription identity tag; when a tag appears twice in the document, the last
        /// name read is kept, and the short tag table behaves the same way.
        /// </summary>
        private Dictionary<string, string> subscriptionNames;
        private Dictionary<string, string> subscriptionShortTags;
        private Dictionary<string, string> pushlisherNames;
        /// <summary>
        /// Maps each subscription's consumer to the identity tags of the subscriptions it consumes;
        /// the set drops a tag repeated for the same consumer.
        /// </summary>
        private Dictionary<string, HashSet<string>> pushlisherSubscriptions;
        /// <summary>
        /// Nested by publisher, then subscription, then the (siteId, address) pairs in document
        /// order; repeated pairs are kept, not merged.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>> distributions;

        /// <summary>
        /// Create a sddm specific <see cref="Subscription"/> to <see cref="Publisher"/> relations if any.
        /// </summary>
        /// <param name="subscriptionDataXml">The XML string from which to initialize the object.</param>
        public SubscriptionData(string subscriptionDataXml)
        {
            Contract.Requires(!string.IsNullOrEmpty(subscriptionDataXml), "subscriptionDataXml cannot be null or empty.");

            subscriptionNames = new Dictionary<string, string>();
            subscriptionShortTags = new Dictionary<string, string>();
            pushlisherNames = new Dictionary<string, string>();
            pushlisherSubscriptions = new Dictionary<string, HashSet<string>>();
            distributions = new Dictionary<string, Dictionary<string, List<KeyValuePair<string, string>>>>();

            // Deserializes with UTF-8; each of the three sections and its inner array may be
            // missing, and the null checks below treat that as empty.
            var scribe = new SddmaScribe<Parser.SubscriptionData>(Encoding.UTF8);
            var data = scribe.FromXml(subscriptionDataXml);

            if (data.publishers != null)
            {
                foreach (var publisher in data.publishers.publisher ?? new Parser.SubscriptionDataPublisher[0])
                {
                    pushlisherNames[publisher.identityTag] = publisher.name;
                }
            }

            if (data.subscriptions != null)
            {
                foreach (var subscription in data.subscriptions.subscription ?? new Parser.SubscriptionDataSubscription[0])
                {
                    subscriptionNames[subscription.identityTag] = subscription.name;
                    subscriptionShortTags[subscription.identityTag] = subscription.shortTag;

                    // The set is created by the first subscription that names this consumer and
                    // reused by later ones.
                    if (!pushlisherSubscriptions.ContainsKey(subscription.consumer))
                    {
                        pushlisherSubscriptions[subscription.consumer] = new HashSet<string>();
                    }
                    pushlisherSubscriptions[subscription.consumer].Add(subscription.identityTag);
                }
            }

            if (data.distributions != null)
            {
                foreach (var distribution in data.distributions.distribution ?? new Parser.SubscriptionDataDistribution[0])
                {
                    if (!distributions.ContainsKey(distribution.publisher))
                    {
                        distributions[distribution.publisher] = new Dictionary<string, List<KeyValuePair<string, string>>>();
                    }

                    if (!distributions[distribution.publisher].ContainsKey(distribution.subscription))
                    {
                        distributions[distribution.publisher][distribution.subscription] = new List<KeyValuePair<string, string>>();
                    }

                    // Example: two distribution entries for publisher P and subscription S with
                    // addresses a1 and a2 give distributions[P][S] = [(site1, a1), (site2, a2)].
                    distributions[distribution.publisher][distribution.subscription].Add(new KeyValuePair<string, string>(distribution.siteId, distribution.address));
                }
            }
        }

        /// <inheritdoc cref="ISubscriptionData.GetServersUsingSubscription"/>
        public string[] GetServersUsingSubscription(string subscriptionIdentityTagArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(subscriptionIdentityTagArg), "subscriptionIdentityTagArg cannot be null or empty.");

            // Scans every consumer set; with A holding {s1, s2} and B holding {s1}, a query for s1
            // returns A and B in no guaranteed order, and an unknown tag returns an empty array.
            var result = new HashSet<string>();
            foreach (var pair in pushlisherSubscriptions)
            {
                if (pair.Value.Contains(subscriptionIdentityTagArg))
                {
                    result.Add(pair.Key);
                }
            }

            return result.ToArray();
        }

        /// <inheritdoc cref="ISubscriptionData.GetSubscriptionsByLocation"/>
        public string[] GetSubscriptionsByLocation(string addressArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(addressArg), "addressArg cannot be null or empty.");

            var result = new HashSet<string>();

            // For each publisher, picks every subscription with at least one distribution address
            // matching addressArg; the HashSet merges a subscription found under several
            // publishers into a single entry.
            distributions.Values.ToList().ForEach((Dictionary<string, List<KeyValuePair<string, string>>> dictionary)
                => dictionary.Keys.Where(key => dictionary[key].Exists(keyValuePair => Location.AreSameAddress(keyValuePair.Value, addressArg)))
                    .ToList().ForEach(key => result.Add(key)));

            return result.ToArray();
        }

        /// <inheritdoc cref="ISubscriptionData.GetLocationsForSubscription"/>
        public string[] GetLocationsForSubscription(string subscriptionIdentityTagArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(subscriptionIdentityTagArg), "subscriptionIdentityTagArg cannot be null or empty.");

            List<string> addresses = new List<string>();

            // Collects this subscription's addresses from every publisher that distributes it, in
            // dictionary then list order, duplicates included.
            distributions.Values
                .Where((dictionary) => dictionary.ContainsKey(subscriptionIdentityTagArg))
                .ToList().ForEach((dictionary) => dictionary[subscriptionIdentityTagArg]
                    .ConvertAll<string>(pair => pair.Value)
                    .ForEach(address => addresses.Add(address)));


            var result = new HashSet<string>();
            // Deduplicates by address equivalence rather than by string: an address is kept only
            // when no already kept address is the same per Location.AreSameAddress, so the first
            // spelling of each address wins; the HashSet is copied to a list on each pass to run
            // that search.
            foreach (var address in addresses)
            {
                var list = result.ToList();
                if (!list.Exists(delegate(string collected) { return Location.AreSameAddress(collected, address); }))
                {
                    result.Add(address);
                }
            }

            return result.ToArray();
        }
    }
}
