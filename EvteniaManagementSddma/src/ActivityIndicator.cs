using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Reports whether an update check is currently running.
    /// </summary>
    [ComVisible(true)]
    [Guid("64F466CF-9EBB-4eb8-B187-D551DE4A4DB7")]
    public enum ActivityIndicator
    {
        /// <summary>
        /// Initialized with 0 as default value to provide safety in case of incorrect initializations.
        /// If this value is ever returned after a Activity query was made, then the querying code knows
        /// that something is wrong with the activity patterns in the source code of the updating
        /// daemon, or any other application that might write one of those indicators. 
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// an Update check process is still running
        /// </summary>
        Updating,

        /// <summary>
        /// no update check process is left running
        /// </summary>
        Idle
    }
}
