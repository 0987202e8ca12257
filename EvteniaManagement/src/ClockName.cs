/*
 * Defines the names of the clocks as an enum that is exposed to COM under a fixed GUID, so COM
 * clients can use the same values as .NET code.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management
{
    /// <summary>
    /// Name of clocks used in SMS version 3.4.
    /// </summary>
    [ComVisible (true)]
    [Guid ("855A8393-8612-4a04-BBBD-5108A53E64CD")]
    public enum ClockName
    {
        /// <summary>
        /// No member sets an explicit value, so values follow declaration order from zero:
        /// GroupTree is 0 and ComputerDetails is 1, and inserting or reordering a member shifts the
        /// number of every member after it.
        /// </summary>
        GroupTree,
        ComputerDetails,
        ComputerLocation,
        ComputerSearch,
        Policy,
        GroupPolicy,
        EMLibraryUpdate,
        Threats,
        Errors,
        SubEstates,
        Subscriptions,
        UpdateManager,
        UpdateManagerCounter,
        UpdateManagerStatusChange,
        UpdateManagerUpstreamPolicyChange,
        UpdateManagerDownstreamPolicyChange,
        UpdateManagerServerSubscriptionPolicyChange,
        Translations,
        ProductReleaseData,
        Exclusions,
        DataControl,
        Patch,
        Alert,
        AuthoritativeServiceSelection,
        SauReport,
        SauReportDay,
        SddmaServerAndSubscriptionPolicyStaleness,
        SddmaServerStaleness,
        SddmaSubscriptionPolicyStaleness,
        ServerDataChanged,
        ServerTreeChanged,
        SddmaPolicyRevision,
        SddmErrorsInserter,
        /// <summary>
        /// As the last member, FailedMigration holds the highest value, 33.
        /// </summary>
        FailedMigration
    };
}
