using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the MigrationStatus enumeration in the back-end code.</summary>
    [Guid("664AD92A-0E04-4de8-BB00-275E7DA57117")]
    [ComVisible(true)]
    public enum MigrationStatus
    {
        /// <summary>
        /// Implicit values 0 to 2, so NotStarted is the default.
        /// </summary>
        NotStarted,
        InProgress,
        Completed
    }
}
