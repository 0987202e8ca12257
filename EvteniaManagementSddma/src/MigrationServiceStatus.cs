/*
 * Steps of the migration service: check request and reply, delete-data request and reply,
 * processing, policy migration, subscription propagation, then an update-now request and waiting
 * for completion.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the MigrationServiceStatus enumeration in the back-end code.</summary>
    [Guid("D837CFE2-F4C0-4dc6-BD0A-24CFAD0D26AC")]
    [ComVisible(true)]
    public enum MigrationServiceStatus
    {
        Idle = 0x0,
        CheckRequestSent = 0x1,
        /// <summary>
        /// Each failure value sits right after the step it fails, e.g. 0x2 follows the check
        /// request sent at 0x1.
        /// </summary>
        FailedToSendCheckRequest = 0x2,
        AwaitingCheckReply = 0x3,
        FailedToReceiveCheckReply = 0x4,
        DeleteDataRequestSent = 0x5,
        FailedToSendDeleteDataRequest = 0x6,
        AwaitingDeleteDataReply = 0x7,
        FailedToReceiveDeleteDataReply = 0x8,
        ProcessingData = 0x9,
        MigratingPolicies = 0xa,
        PropagatingSubscriptions = 0xb,
        UpdateNowRequestSent = 0xc,
        AwaitingUpdateCompletion = 0xd
    }
}
