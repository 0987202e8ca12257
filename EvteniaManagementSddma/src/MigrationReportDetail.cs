/*
 * Names the items a migration report can hold, from migrated or failed legacy policies to
 * schedule, upstream source, groups and completion time.
 */
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the MigrationReportDetail enumeration in the back-end code.</summary>
    [Guid("0920DD20-D830-4aae-889F-37E35D3E31F8")]
    [ComVisible(true)]
    public enum MigrationReportDetail
    {
        /// <summary>
        /// Values are implicit, counting from zero in declaration order, so reordering changes the
        /// numbers.
        /// </summary>
        MigratedLegacyUpdatingPolicies,
        LegacyUpdatingPoliciesWhichFailedMigration,
        MigratedCids,
        MigratedSchedule,
        MigratedUpstreamSource,
        MigrationCompletedTime,
        MigratedGroups,
        GroupsNotMigrated,
        PublishedPackagesWithoutCids
    }
}
