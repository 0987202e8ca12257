using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the ScheduleCategory enumeration in the back-end code.</summary>
    [Guid("59BDED46-87B8-4671-A1E1-6C90FA577943")]
    [ComVisible(true)]
    public enum ScheduleCategory
    {
        /// <summary>
        /// Supplements is 0 and Programs is 1, the reverse of their order in IServerStatus.
        /// </summary>
        Supplements,
        Programs
    }
}
