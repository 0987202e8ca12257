/*
 * Keys for fields of server data, from identity tag and ID through update times, worst error and
 * alert, hierarchy figures and migration state.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the ServerDataKey enumeration in the back-end code.</summary>
    [Guid("C9E461CB-1A1F-4aa9-87AE-2B4BAEDE8D29")]
    [ComVisible(true)]
    public enum ServerDataKey
    {
        /// <summary>
        /// Numbers are fixed from 0x0 to 0xf, so each key stays in step with the back-end
        /// enumeration.
        /// </summary>
        IdentityTag = 0x0,
        Id = 0x1,
        EndpointId = 0x2,
        Name = 0x3,
        EndpointAddress = 0x4,
        SoftwareVersion = 0x5,
        LastUpdateCheckTime = 0x6,
        LastUpdateReceivedTime = 0x7,
        WorstError = 0x8,
        WorstAlert = 0x9,
        ActivityIndicator = 0xa,
        MatchesConfiguration = 0xb,
        NumberOfDownstreamTargets = 0xc,
        IsPrimaryUpstreamSourceConfigured = 0xd,
        MigrationStatus = 0xe,
        MigrationResult = 0xf
    }
}
