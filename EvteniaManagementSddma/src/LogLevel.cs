using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the LogLevel enumeration in the back-end code.</summary>
    [Guid("A64F8ADD-ACD7-4da8-8E1F-DD69C24C4795")]
    [ComVisible(true)]
    public enum LogLevel
    {
        /// <summary>
        /// Implicit values 0 and 1, so reordering the members changes them for the back end.
        /// </summary>
        Normal,
        Verbose,
        Debug
    }
}
