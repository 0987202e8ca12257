/*
 * Holds the status a remote server last reported and answers questions about it: update results
 * and times for programs and supplements, policy comparison results per policy type, and delivery
 * results and times per distribution. Delivery data is kept as lists of product-release-ID/value
 * pairs, keyed by distribution ID. Subscription-level queries filter a distribution's list by
 * product release ID and fold the matching entries into one answer. Distribution-level queries
 * walk each subscription in the distribution's subscription policy and fold those answers again.
 * Each Get method first calls its matching availability check and returns a sentinel (NotAvailable
 * or DateTime.MinValue) when that check fails, while GetObjectHash feeds every stored value, in a
 * fixed order, into a Hasher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Overrides GetObjectHash from ValueObject, and every stored property contributes to that
    /// hash, so a property added here should also be fed to the hasher there.
    /// </summary>
    public class ServerStatus : ValueObject, IServerStatus
    {
        /// <summary>
        /// Starts with nothing reported: both update results are NotAvailable, every collection is
        /// empty, and strings are empty rather than null. Every DateTime property keeps its default
        /// of DateTime.MinValue, which the availability checks read as missing.
        /// </summary>
        public ServerStatus()
        {
            LastReceivedDefaultShareCredentials = Credentials.CreateDefault();
            ProgramsUpdateOperationResult = UpdateOperationResult.NotAvailable;
            SupplementsUpdateOperationResult = UpdateOperationResult.NotAvailable;
            SoftwareVersion = String.Empty;
            Xml = String.Empty;
            PolicyComplianceData = new Dictionary<PolicyType, PolicyComparisonResult>();
            DataDeliveredTimes = new Dictionary<string, List<KeyValuePair<string, DateTime>>>();
            DeliveryFinishedTimes = new Dictionary<string, List<KeyValuePair<string, DateTime>>>();
            DeliveryResults = new Dictionary<string, List<KeyValuePair<string, DistributionDeliveryResult>>>();
        }

        /// <summary>
        /// Copies each value from other. The four dictionaries are rebuilt with ToDictionary, so
        /// adding or removing keys on the copy leaves other unchanged, but each list value is the
        /// same List instance, so editing a list through either object is seen by both.
        /// </summary>
        public ServerStatus(IServerStatus other)
        {
            ReceivedTime = other.ReceivedTime;
            LastReceivedDefaultShareCredentials = new Credentials(other.LastReceivedDefaultShareCredentials);
            ProgramsUpdateFinishedTime = other.ProgramsUpdateFinishedTime;
            ProgramsDataDeliveredTime = other.ProgramsDataDeliveredTime;
            SupplementsUpdateFinishedTime = other.SupplementsUpdateFinishedTime;
            // Reads other's getter, which may already have been raised to the programs time, so
            // the copy stores that merged value in its own field.
            SupplementsDataDeliveredTime = other.SupplementsDataDeliveredTime;
            ProgramsUpdateOperationResult = other.ProgramsUpdateOperationResult;
            SupplementsUpdateOperationResult = other.SupplementsUpdateOperationResult;
            SoftwareVersion = other.SoftwareVersion;
            RebootRequired = other.RebootRequired;
            Xml = other.Xml;
            PolicyComplianceData = other.PolicyComplianceData.ToDictionary(pair => pair.Key, pair => pair.Value);
            DataDeliveredTimes = other.DataDeliveredTimes.ToDictionary(pair => pair.Key, pair => pair.Value);
            DeliveryFinishedTimes = other.DeliveryFinishedTimes.ToDictionary(pair => pair.Key, pair => pair.Value);
            DeliveryResults = other.DeliveryResults.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// The time the AU3 XML was received from SAU.
        /// </summary>
        public DateTime ReceivedTime { get; set; }

        /// <summary>
        /// The credentials presented by the server when the most recent AU3 XML
        /// was sent. If this was not set, the generic credentials will be returned.
        /// </summary>
        public ICredentials LastReceivedDefaultShareCredentials { get; set; }

        /// <summary>
        /// The time the remote SAU completed its program set operation.
        /// If not available, DateTime.MinValue is returned.
        /// </summary>
        public DateTime ProgramsUpdateFinishedTime { get; set; }

        /// <summary>
        /// Available means set to anything later than DateTime.MinValue, the default left by the
        /// parameterless constructor.
        /// </summary>
        public bool IsProgramsDataDeliveredTimeAvailable
        {
            get { var ignored = ProgramsDataDeliveredTime; Contract.Assert(true); return ProgramsDataDeliveredTime > DateTime.MinValue; }
        }

        public DateTime ProgramsDataDeliveredTime { get; set; }

        /// <summary>
        /// NotAvailable is the only sentinel for a missing result; any other value, including
        /// UnknownResult, counts as available.
        /// </summary>
        public bool IsProgramsUpdateOperationResultAvailable
        {
            get { return ProgramsUpdateOperationResult != UpdateOperationResult.NotAvailable; }
        }

        public UpdateOperationResult ProgramsUpdateOperationResult { get; set; }

        public DateTime SupplementsUpdateFinishedTime { get; set; }

        /// <summary>
        /// True when either the supplements time or the programs time has been set, matching the
        /// getter below, which falls back on the programs time.
        /// </summary>
        public bool IsSupplementsDataDeliveredTimeAvailable
        {
            get { var ignored = SupplementsDataDeliveredTime; Contract.Assert(true); return SupplementsDataDeliveredTime > DateTime.MinValue || IsProgramsDataDeliveredTimeAvailable; }
        }

        /// <summary>
        /// When the programs time is available, the getter returns the later of the stored
        /// supplements time and the programs time, so a read can differ from the value last set:
        /// with 10:00 stored and programs at 11:00 it returns 11:00, and with programs unset it
        /// returns the stored value as is.
        /// </summary>
        public DateTime SupplementsDataDeliveredTime
        {
            get
            {
                Contract.Ensures(true);
                return IsProgramsDataDeliveredTimeAvailable
                           ? (supplementsDataDeliveredTime > ProgramsDataDeliveredTime ? supplementsDataDeliveredTime : ProgramsDataDeliveredTime)
                           : supplementsDataDeliveredTime;
            }
            set
            {
                Contract.Requires(true);
                // Stores the raw value in the backing field; merging with the programs time
                // happens only on read.
                supplementsDataDeliveredTime = value;
            }
        }

        public bool IsSupplementsUpdateOperationResultAvailable
        {
            get { return SupplementsUpdateOperationResult != UpdateOperationResult.NotAvailable; }
        }

        public UpdateOperationResult SupplementsUpdateOperationResult { get; set; }

        /// <summary>
        /// The version of the most recent file in the repository.
        /// </summary>
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// True if the result of the most recent SAU update or most recent
        /// connection to the remote SAU was that a reboot is now required by
        /// the remote SAU or its installed product(s).
        /// </summary>
        public bool RebootRequired { get; set; }

        /// <summary>
        /// The raw XML in the most recent SAU status response.
        /// </summary>
        /// <remarks>
        /// Our caller should not rely upon the format of the XML; it may 
        /// change at any time.
        /// </remarks>
        public string Xml { get; set; }

        /// <summary>
        /// Policy compliance data, recorded by policy type.
        /// </summary>
        public Dictionary<PolicyType, PolicyComparisonResult> PolicyComplianceData
        {
            // The setter is private, so only the constructors replace the dictionary; callers
            // still add and remove entries through the returned reference.
            get;
            private set;
        }

        /// <summary>
        /// Time when an attempt to deliver data for a specific distribution
        /// succeeded for a product with a supplement on the remote SAU.
        /// </summary>
        public Dictionary<string, List<KeyValuePair<string, DateTime>>> DataDeliveredTimes
        {
            // Keyed by distribution ID; each list holds product-release-ID/time pairs and may hold
            // several pairs for the same release, which the subscription queries reduce to the
            // latest time.
            get;
            private set;
        }

        /// <summary>
        /// Time when an attempt to finish delivering data for a specific distribution
        /// succeeded for a product with a supplement on the remote SAU.
        /// </summary>
        public Dictionary<string, List<KeyValuePair<string, DateTime>>> DeliveryFinishedTimes
        {
            // Same shape as DataDeliveredTimes and read the same way by the finished-time queries.
            get;
            private set;
        }

        /// <summary>
        /// Delivery results, recorded by distribution ID and product ID.
        /// </summary>
        public Dictionary<string, List<KeyValuePair<string, DistributionDeliveryResult>>> DeliveryResults
        {
            // Keyed by distribution ID; each list holds product-release-ID/result pairs, and
            // several results for one release are folded into one by
            // GetSubscriptionDeliveryResult.
            get;
            private set;
        }

        #region Methods

        /// <param name="typeArg">The type argument.</param>
        /// <see cref="IServerStatus.IsPolicyCompliant"/>
        public bool IsPolicyCompliant(PolicyType typeArg)
        {
            // Compares against Same only, so any other stored comparison result also makes this
            // false.
            return GetPolicyComparisonResult(typeArg) == PolicyComparisonResult.Same;
        }

        /// <param name="typeArg">The type argument.</param>
        /// <see cref="IServerStatus.IsPolicyComparisonResultAvailable"/>
        public bool IsPolicyComparisonResultAvailable(PolicyType typeArg)
        {
            // Availability means only that the key exists; the stored value itself is not checked.
            return PolicyComplianceData.ContainsKey(typeArg);
        }

        /// <param name="typeArg">The type argument.</param>
        /// <see cref="IServerStatus.GetPolicyComparisonResult"/>
        public PolicyComparisonResult GetPolicyComparisonResult(PolicyType typeArg)
        {
            // A missing policy type is reported as Diff rather than failing, so
            // IsPolicyCompliant returns false for any type the server never reported.
            if (!IsPolicyComparisonResultAvailable(typeArg))
            {
                return PolicyComparisonResult.Diff;
            }

            return PolicyComplianceData[typeArg];
        }

        /// <param name="distributionArg">The distribution argument.</param>
        /// <param name="subscriptionArg">The subscription argument.</param>
        /// <see cref="IServerStatus.IsSubscriptionDeliveryResultAvailable"/>
        public bool IsSubscriptionDeliveryResultAvailable(IDistribution distributionArg, IProductRelease subscriptionArg)
        {
            // Returns false when the distribution ID has no list, or when any entry for this
            // product release is NotAvailable. When the list exists but has no entry for the
            // release, the loop never runs and the result is true, so
            // GetSubscriptionDeliveryResult then reports NullSuccess for that release.
            Contract.Requires(distributionArg != null);
            Contract.Requires(subscriptionArg != null);
            if (!DeliveryResults.ContainsKey(distributionArg.DistributionId))
            {
                return false;
            }

            // The product release IDs are compared with string ==, which is an ordinal,
            // case-sensitive value comparison.
            foreach (KeyValuePair<string, DistributionDeliveryResult> found in DeliveryResults[distributionArg.DistributionId].FindAll(match => match.Key == subscriptionArg.ProductReleaseId))
            {
                if (found.Value == DistributionDeliveryResult.NotAvailable)
                {
                    return false;
                }
            }

            return true;
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <param name="subscriptionArg">The subscription being examined.</param>
        /// <see cref="IServerStatus.GetSubscriptionDeliveryResult"/>
        public DistributionDeliveryResult GetSubscriptionDeliveryResult(IDistribution distributionArg, IProductRelease subscriptionArg)
        {
            Contract.Requires(distributionArg != null);
            Contract.Requires(subscriptionArg != null);
            // Once this check passes, no entry reaching the loop below is NotAvailable.
            if (!IsSubscriptionDeliveryResultAvailable(distributionArg, subscriptionArg))
            {
                return DistributionDeliveryResult.NotAvailable;
            }

            // Starts from NullSuccess, so a release with no entries, or with only NullSuccess
            // entries, reports NullSuccess.
            DistributionDeliveryResult result = DistributionDeliveryResult.NullSuccess;

            foreach (KeyValuePair<string, DistributionDeliveryResult> found in DeliveryResults[distributionArg.DistributionId].FindAll(match => match.Key == subscriptionArg.ProductReleaseId))
            {
                // RULE: an all-null success carries the most precedence.
                if (found.Value == DistributionDeliveryResult.NullSuccess)
                {
                    continue;
                }
                // The first entry that is not NullSuccess replaces the starting value whatever it
                // is, even a failure.
                if (result == DistributionDeliveryResult.NullSuccess)
                {
                    result = found.Value;
                    continue;
                }

                Contract.Assert(result != DistributionDeliveryResult.NullSuccess);

                // RULE: a non-null success carries less precedence than generic,
                // diagnostic errors.
                if (found.Value == DistributionDeliveryResult.NonNullSuccess)
                {
                    continue;
                }

                // Any value other than the two successes ends the scan, including UnknownResult
                // from ParseDistributionDeliveryResult. Example: entries NullSuccess,
                // NonNullSuccess, CannotWriteDstFailure, InvalidDstDataFailure give NonNullSuccess
                // at the second entry; then CannotWriteDstFailure stops the loop and is returned.
                result = found.Value;

                // SHORTCUT: the first such error found is the result.
                break;
            }

            return result;
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <param name="subscriptionArg">The subscription being examined.</param>
        /// <see cref="IServerStatus.IsSubscriptionDeliveryFinishedTimeAvailable"/>
        public bool IsSubscriptionDeliveryFinishedTimeAvailable(IDistribution distributionArg, IProductRelease subscriptionArg)
        {
            // Same rules as IsSubscriptionDeliveryResultAvailable, with DateTime.MinValue as the
            // missing marker: any MinValue entry for the release makes the time unavailable, and a
            // list with no entry for the release counts as available.
            Contract.Requires(distributionArg != null);
            Contract.Requires(subscriptionArg != null);
            if (!DeliveryFinishedTimes.ContainsKey(distributionArg.DistributionId))
            {
                return false;
            }

            foreach (KeyValuePair<string, DateTime> found in DeliveryFinishedTimes[distributionArg.DistributionId].FindAll(match => match.Key == subscriptionArg.ProductReleaseId))
            {
                if (found.Value == DateTime.MinValue)
                {
                    return false;
                }
            }

            return true;
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <param name="subscriptionArg">The subscription being examined.</param>
        /// <see cref="IServerStatus.GetSubscriptionDeliveryFinishedTime"/>
        public DateTime GetSubscriptionDeliveryFinishedTime(IDistribution distributionArg, IProductRelease subscriptionArg)
        {
            Contract.Requires(distributionArg != null);
            Contract.Requires(subscriptionArg != null);
            if (!IsSubscriptionDeliveryFinishedTimeAvailable(distributionArg, subscriptionArg))
            {
                return DateTime.MinValue;
            }

            // Collects every finished time recorded for this release; sorting ascending and then
            // reversing puts the latest first, so times[0] is the maximum. Example: 09:00, 12:00,
            // 10:30 become 12:00, 10:30, 09:00, and 12:00 is returned.
            List<DateTime> times = DeliveryFinishedTimes[distributionArg.DistributionId].FindAll(match => match.Key == subscriptionArg.ProductReleaseId).ConvertAll(found => found.Value);
            times.Sort();
            times.Reverse();

            // Reached when the list has no entry for the release, a case the availability check
            // lets through.
            if (times.Count == 0)
            {
                return DateTime.MinValue;
            }

            return times[0];
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <param name="subscriptionArg">The subscription being examined.</param>
        /// <see cref="IServerStatus.IsSubscriptionDataDeliveredTimeAvailable"/>
        public bool IsSubscriptionDataDeliveredTimeAvailable(IDistribution distributionArg, IProductRelease subscriptionArg)
        {
            // Mirrors IsSubscriptionDeliveryFinishedTimeAvailable over DataDeliveredTimes: a
            // missing list or any MinValue entry for the release means unavailable.
            Contract.Requires(distributionArg != null);
            Contract.Requires(subscriptionArg != null);
            if (!DataDeliveredTimes.ContainsKey(distributionArg.DistributionId))
            {
                return false;
            }

            foreach (KeyValuePair<string, DateTime> found in DataDeliveredTimes[distributionArg.DistributionId].FindAll(match => match.Key == subscriptionArg.ProductReleaseId))
            {
                if (found.Value == DateTime.MinValue)
                {
                    return false;
                }
            }

            return true;
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <param name="subscriptionArg">The subscription being examined.</param>
        /// <see cref="IServerStatus.GetSubscriptionDataDeliveredTime"/>
        public DateTime GetSubscriptionDataDeliveredTime(IDistribution distributionArg, IProductRelease subscriptionArg)
        {
            Contract.Requires(distributionArg != null);
            Contract.Requires(subscriptionArg != null);
            if (!IsSubscriptionDataDeliveredTimeAvailable(distributionArg, subscriptionArg))
            {
                return DateTime.MinValue;
            }

            // Same latest-first selection as GetSubscriptionDeliveryFinishedTime, applied to the
            // data-delivered times.
            List<DateTime> times = DataDeliveredTimes[distributionArg.DistributionId].FindAll(match => match.Key == subscriptionArg.ProductReleaseId).ConvertAll(found => found.Value);
            times.Sort();
            times.Reverse();

            if (times.Count == 0)
            {
                return DateTime.MinValue;
            }

            return times[0];
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <see cref="IServerStatus.IsDistributionDeliveryResultAvailable"/>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "FxCop bug.")]
        public bool IsDistributionDeliveryResultAvailable(IDistribution distributionArg)
        {
            // True only when every subscription in the distribution's policy has an available
            // result; with no subscriptions the loop is skipped and this returns true.
            Contract.Requires(distributionArg != null);
            Contract.Assert(distributionArg.SubscriptionPolicy != null);
            Contract.Assert(distributionArg.SubscriptionPolicy.Subscriptions != null);
            foreach (IProductRelease subscription in distributionArg.SubscriptionPolicy.Subscriptions)
            {
                Contract.Assert(subscription != null);
                if (!IsSubscriptionDeliveryResultAvailable(distributionArg, subscription))
                {
                    return false;
                }
            }

            return true;
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <see cref="IServerStatus.GetDistributionDeliveryResult"/>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "FxCop bug.")]
        public DistributionDeliveryResult GetDistributionDeliveryResult(IDistribution distributionArg)
        {
            Contract.Requires(distributionArg != null);
            if (!IsDistributionDeliveryResultAvailable(distributionArg))
            {
                return DistributionDeliveryResult.NotAvailable;
            }

            // Combines the per-subscription results with the same precedence used for entries
            // inside one subscription. NullSuccess is skipped, the first other value is taken,
            // later NonNullSuccess values are skipped, and the next other value ends the scan.
            // With zero subscriptions the result stays NullSuccess.
            DistributionDeliveryResult result = DistributionDeliveryResult.NullSuccess;
            Contract.Assert(distributionArg.SubscriptionPolicy != null);
            Contract.Assert(distributionArg.SubscriptionPolicy.Subscriptions != null);
            foreach (IProductRelease subscription in distributionArg.SubscriptionPolicy.Subscriptions)
            {
                Contract.Assert(subscription != null);
                // Holds because IsDistributionDeliveryResultAvailable above already checked every
                // subscription.
                Contract.Assert(IsSubscriptionDeliveryResultAvailable(distributionArg, subscription));
                DistributionDeliveryResult subscriptionResult = GetSubscriptionDeliveryResult(distributionArg, subscription);

                // RULE: an all-null success carries the most precedence.
                if (subscriptionResult == DistributionDeliveryResult.NullSuccess)
                {
                    continue;
                }
                if (result == DistributionDeliveryResult.NullSuccess)
                {
                    result = subscriptionResult;
                    continue;
                }

                Contract.Assert(result != DistributionDeliveryResult.NullSuccess);

                // RULE: a non-null success carries less precedence than generic,
                // diagnostic errors.
                if (subscriptionResult == DistributionDeliveryResult.NonNullSuccess)
                {
                    continue;
                }

                result = subscriptionResult;

                // SHORTCUT: the first such error found is the result.
                break;
            }

            return result;
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <see cref="IServerStatus.IsDistributionDeliveryFinishedTimeAvailable"/>
        public bool IsDistributionDeliveryFinishedTimeAvailable(IDistribution distributionArg)
        {
            Contract.Requires(distributionArg != null);
            // Available when the helper returns a time later than DateTime.MinValue. The helper
            // returns MinValue for a missing distribution list, for any subscription without a
            // time, and for a distribution with no subscriptions.
            return GetDistributionDeliveryFinishedTimeWithoutAsserting(distributionArg) > DateTime.MinValue;
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <see cref="IServerStatus.GetDistributionDeliveryFinishedTime"/>
        public DateTime GetDistributionDeliveryFinishedTime(IDistribution distributionArg)
        {
            Contract.Requires(distributionArg != null);
            // The assertion runs the helper once and the return runs it again, so the lists are
            // scanned twice per call.
            Contract.Assert(IsDistributionDeliveryFinishedTimeAvailable(distributionArg));
            return GetDistributionDeliveryFinishedTimeWithoutAsserting(distributionArg);
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <see cref="IServerStatus.IsDistributionDataDeliveredTimeAvailable"/>
        public bool IsDistributionDataDeliveredTimeAvailable(IDistribution distributionArg)
        {
            Contract.Requires(distributionArg != null);
            // Same test as IsDistributionDeliveryFinishedTimeAvailable, applied to the
            // data-delivered times.
            return GetDistributionDataDeliveredTimeWithoutAsserting(distributionArg) > DateTime.MinValue;
        }

        /// <param name="distributionArg">The distribution being examined.</param>
        /// <see cref="IServerStatus.GetDistributionDataDeliveredTime"/>
        public DateTime GetDistributionDataDeliveredTime(IDistribution distributionArg)
        {
            Contract.Requires(distributionArg != null);
            Contract.Assert(IsDistributionDataDeliveredTimeAvailable(distributionArg));
            return GetDistributionDataDeliveredTimeWithoutAsserting(distributionArg);
        }

        /// <see cref="ValueObject.GetObjectHash"/>
        public override Hash GetObjectHash()
        {
            // Feeds values into the hasher in a fixed order, so reordering these calls changes the
            // digest; DateTime values enter as ToBinary longs and enums as ints.
            // SupplementsDataDeliveredTime is read through its getter, so the merged time, not the
            // stored field, is hashed.
            var hasher = Hasher.Create()
                               .With(ReceivedTime.ToBinary())
                               .With(LastReceivedDefaultShareCredentials)
                               .With(ProgramsUpdateFinishedTime.ToBinary())
                               .With(ProgramsDataDeliveredTime.ToBinary())
                               .With(SupplementsUpdateFinishedTime.ToBinary())
                               .With(SupplementsDataDeliveredTime.ToBinary())
                               .With((int)ProgramsUpdateOperationResult)
                               .With((int)SupplementsUpdateOperationResult)
                               .With(SoftwareVersion)
                               .With(RebootRequired)
                               .With(Xml);

            Contract.Assert(PolicyComplianceData != null);
            // Each policy type goes in followed directly by its comparison result.
            foreach (KeyValuePair<PolicyType, PolicyComparisonResult> pair in PolicyComplianceData)
            {
                hasher.With((int)pair.Key);
                hasher.With((int)pair.Value);
            }

            Contract.Assert(DataDeliveredTimes != null);
            // Each distribution ID goes in followed by all of its product-release-ID/time pairs,
            // in list order.
            foreach (var pair in DataDeliveredTimes)
            {
                hasher.With(pair.Key);
                Contract.Assert(pair.Value != null);
                foreach (var sub in pair.Value)
                {
                    hasher.With(sub.Key);
                    hasher.With(sub.Value.ToBinary());
                }
            }

            Contract.Assert(DeliveryFinishedTimes != null);
            foreach (var pair in DeliveryFinishedTimes)
            {
                hasher.With(pair.Key);
                Contract.Assert(pair.Value != null);
                foreach (var sub in pair.Value)
                {
                    hasher.With(sub.Key);
                    hasher.With(sub.Value.ToBinary());
                }
            }

            Contract.Assert(DeliveryResults != null);
            // Results enter as ints after their product release IDs, in the same pattern as the
            // two time dictionaries above.
            foreach (var pair in DeliveryResults)
            {
                hasher.With(pair.Key);
                Contract.Assert(pair.Value != null);
                foreach (var sub in pair.Value)
                {
                    hasher.With(sub.Key);
                    hasher.With((int)sub.Value);
                }
            }

            return hasher.Digest();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// A helper method which parses the given string as an update operation result.
        /// </summary>
        /// <param name="result">The value to be parsed.</param>
        /// <returns>The corresponding enumerated <see cref="UpdateOperationResult"/>.</returns>
        internal static UpdateOperationResult ParseUpdateOperationResult(string result)
        {
            // Matching is exact and case-sensitive, and any other non-empty text maps to
            // UnknownResult rather than throwing. No input string produces NotAvailable.
            Contract.Requires(!String.IsNullOrEmpty(result));
            switch (result)
            {
                case "NonNullSuccess":
                    return UpdateOperationResult.NonNullSuccess;
                case "NullSuccess":
                    return UpdateOperationResult.NullSuccess;
                case "PartialFailure":
                    return UpdateOperationResult.PartialFailure;
                case "TotalFailure":
                    return UpdateOperationResult.TotalFailure;
            }
            return UpdateOperationResult.UnknownResult;
        }

        /// <summary>
        /// A helper method which parses the given string as a distribution result.
        /// </summary>
        /// <param name="result">The value to be parsed.</param>
        /// <returns>The corresponding enumerated <see cref="DistributionDeliveryResult"/>.</returns>
        internal static DistributionDeliveryResult ParseDistributionDeliveryResult(string result)
        {
            // No string maps to NotAvailable, so parsed values never mark a delivery result as
            // missing; unmatched text, including names with different casing, becomes
            // UnknownResult.
            Contract.Requires(!String.IsNullOrEmpty(result));
            switch (result)
            {
                case "NonNullSuccess":
                    return DistributionDeliveryResult.NonNullSuccess;
                case "NullSuccess":
                    return DistributionDeliveryResult.NullSuccess;
                case "InvalidSrcDataFailure":
                    return DistributionDeliveryResult.InvalidSrcDataFailure;
                case "CannotReadSourceFailure":
                    return DistributionDeliveryResult.CannotReadSourceFailure;
                case "CannotReadSrcByProxyFailure":
                    return DistributionDeliveryResult.CannotReadSrcByProxyFailure;
                case "CannotWriteDstFailure":
                    return DistributionDeliveryResult.CannotWriteDstFailure;
                case "InvalidDstDataFailure":
                    return DistributionDeliveryResult.InvalidDstDataFailure;
            }

            return DistributionDeliveryResult.UnknownResult;
        }

        /// <summary>
        /// Returns DateTime.MinValue when the distribution has no finished-time list or any
        /// subscription lacks a time. Otherwise it returns the largest of the per-subscription
        /// latest times, since earliest is only ever raised: subscription times 08:00 and 14:00
        /// give 14:00. With no subscriptions the loop is skipped and MinValue is returned, which
        /// makes the distribution unavailable.
        /// </summary>
        private DateTime GetDistributionDeliveryFinishedTimeWithoutAsserting(IDistribution distribution)
        {
            Contract.Requires(distribution != null);
            if (!DeliveryFinishedTimes.ContainsKey(distribution.DistributionId))
            {
                return DateTime.MinValue;
            }

            DateTime earliest = DateTime.MinValue;
            Contract.Assert(distribution.SubscriptionPolicy != null);
            Contract.Assert(distribution.SubscriptionPolicy.Subscriptions != null);
            foreach (IProductRelease subscription in distribution.SubscriptionPolicy.Subscriptions)
            {
                Contract.Assert(subscription != null);

                // The check must come before the read. GetSubscriptionDeliveryFinishedTime returns
                // MinValue for a missing time, which the comparison below would ignore, so without
                // this return a distribution with one unfinished subscription would still report a
                // time.
                if (!IsSubscriptionDeliveryFinishedTimeAvailable(distribution, subscription))
                {
                    return DateTime.MinValue;
                }

                var subscriptionDeliveredWhen = GetSubscriptionDeliveryFinishedTime(distribution, subscription);
                if (subscriptionDeliveredWhen > earliest)
                {
                    earliest = subscriptionDeliveredWhen;
                }
            }

            return earliest;
        }

        /// <summary>
        /// Same procedure as GetDistributionDeliveryFinishedTimeWithoutAsserting, over
        /// DataDeliveredTimes: MinValue if the list or any subscription's time is missing,
        /// otherwise the latest per-subscription time.
        /// </summary>
        private DateTime GetDistributionDataDeliveredTimeWithoutAsserting(IDistribution distribution)
        {
            Contract.Requires(distribution != null);
            if (!DataDeliveredTimes.ContainsKey(distribution.DistributionId))
            {
                return DateTime.MinValue;
            }

            DateTime earliest = DateTime.MinValue;
            Contract.Assert(distribution.SubscriptionPolicy != null);
            Contract.Assert(distribution.SubscriptionPolicy.Subscriptions != null);
            foreach (IProductRelease subscription in distribution.SubscriptionPolicy.Subscriptions)
            {
                Contract.Assert(subscription != null);

                // The early return keeps a subscription whose data was never delivered from being
                // hidden by the later times of the others.
                if (!IsSubscriptionDataDeliveredTimeAvailable(distribution, subscription))
                {
                    return DateTime.MinValue;
                }

                var subscriptionDeliveredWhen = GetSubscriptionDataDeliveredTime(distribution, subscription);
                if (subscriptionDeliveredWhen > earliest)
                {
                    earliest = subscriptionDeliveredWhen;
                }
            }

            return earliest;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Raw supplements time as last set; read it through SupplementsDataDeliveredTime to get
        /// the value merged with the programs time.
        /// </summary>
        private DateTime supplementsDataDeliveredTime;

        #endregion
    }
}
