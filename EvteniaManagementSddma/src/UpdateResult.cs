/*
 * Result of an update attempt: 1 succeeded, 0 failed, negative values for no result, a failed
 * request or non-compliant update manager policies.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the UpdateResult enumeration in the back-end code.</summary>
    [Guid("BF16C8C1-F744-4033-B5AD-0F6DE02E68DF")]
    [ComVisible(true)]
    public enum UpdateResult
    {
        NotAvailable = -1,
        RequestFailed = -2,
        /// <summary>
        /// These two policy cases are the ones IUpdateMonitor.FailureInfo details.
        /// </summary>
        UpdateManagerSubscriptionPolicyNotCompliant = -3,
        UpdateManagerDownstreamPolicyNotCompliant = -4,
        Failed = 0,
        Succeeded = 1
    }
}
