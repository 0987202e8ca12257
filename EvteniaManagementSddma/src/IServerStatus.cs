/*
 * Declares a COM-visible value object holding a managed server's reported status: when it was
 * received, the outcome and timing of program and supplement updates, software version, reboot
 * need and raw XML. It also holds policy compliance per policy type, and delivery times and
 * results in string-keyed tables. Several values come paired with an Is...Available flag, so a
 * caller checks the flag before reading the value. The four dictionaries are hidden from COM, so
 * COM clients reach that data only through the query methods, which take a policy type, a
 * distribution, or a distribution plus a product release.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Contains the status information related to the updating services running on a managed server.
    /// </summary>
    [Guid ( "c96e8cca-2dac-432b-b0f9-79271b1fd4eb" )]
    [ComVisible ( true )]
    public interface IServerStatus : IValueObject
    {
        /// <summary>
        /// ReceivedTime and Xml are the only settable members; everything else is read-only.
        /// </summary>
        DateTime ReceivedTime { get; set; }
        ICredentials LastReceivedDefaultShareCredentials { get; }

        DateTime ProgramsUpdateFinishedTime { get; }
        /// <summary>
        /// Check this before reading ProgramsDataDeliveredTime; the result flag below and the
        /// supplements group follow the same pairing.
        /// </summary>
        bool IsProgramsDataDeliveredTimeAvailable { get; }
        DateTime ProgramsDataDeliveredTime { get; }
        bool IsProgramsUpdateOperationResultAvailable { get; }
        UpdateOperationResult ProgramsUpdateOperationResult { get; }

        DateTime SupplementsUpdateFinishedTime { get; }
        bool IsSupplementsDataDeliveredTimeAvailable { get; }
        DateTime SupplementsDataDeliveredTime { get; }
        bool IsSupplementsUpdateOperationResultAvailable { get; }
        UpdateOperationResult SupplementsUpdateOperationResult { get; }

        string SoftwareVersion { get; }
        bool RebootRequired { get; }

        string Xml { get; set; }

        [ComVisible ( false )]
        Dictionary<PolicyType, PolicyComparisonResult> PolicyComplianceData { get; }

        /// <summary>
        /// Each entry maps a string key to a list of string and time pairs; the generic type is
        /// kept out of COM.
        /// </summary>
        [ComVisible ( false )]
        Dictionary<string, List<KeyValuePair<string, DateTime>>> DataDeliveredTimes { get; }

        [ComVisible ( false )]
        Dictionary<string, List<KeyValuePair<string, DateTime>>> DeliveryFinishedTimes { get; }

        [ComVisible ( false )]
        Dictionary<string, List<KeyValuePair<string, DistributionDeliveryResult>>> DeliveryResults { get; }

        bool IsPolicyCompliant ( PolicyType typeArg );
        bool IsPolicyComparisonResultAvailable ( PolicyType typeArg );
        PolicyComparisonResult GetPolicyComparisonResult ( PolicyType typeArg );

        /// <summary>
        /// Subscription-level queries need both a distribution and a product release, and each Get
        /// has a matching Is...Available check.
        /// </summary>
        bool IsSubscriptionDeliveryResultAvailable ( IDistribution distributionArg, IProductRelease subscriptionArg );
        DistributionDeliveryResult GetSubscriptionDeliveryResult ( IDistribution distributionArg, IProductRelease subscriptionArg );
        bool IsSubscriptionDeliveryFinishedTimeAvailable ( IDistribution distributionArg, IProductRelease subscriptionArg );
        DateTime GetSubscriptionDeliveryFinishedTime ( IDistribution distributionArg, IProductRelease subscriptionArg );
        bool IsSubscriptionDataDeliveredTimeAvailable ( IDistribution distributionArg, IProductRelease subscriptionArg );
        DateTime GetSubscriptionDataDeliveredTime ( IDistribution distributionArg, IProductRelease subscriptionArg );

        /// <summary>
        /// Distribution-level counterparts of the subscription queries, taking only the
        /// distribution.
        /// </summary>
        bool IsDistributionDeliveryResultAvailable ( IDistribution distributionArg );
        DistributionDeliveryResult GetDistributionDeliveryResult ( IDistribution distributionArg );
        bool IsDistributionDeliveryFinishedTimeAvailable ( IDistribution distributionArg );
        DateTime GetDistributionDeliveryFinishedTime ( IDistribution distributionArg );
        bool IsDistributionDataDeliveredTimeAvailable ( IDistribution distributionArg );
        DateTime GetDistributionDataDeliveredTime ( IDistribution distributionArg );
    }
}
