using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Groups computers by how the UI should display them, not by what they actually are.
    /// </summary>
    [Guid("13062115-3611-4df4-9F15-9EA75AD736F1")]
    [ComVisible(true)]
    public enum VisualGrouping
    {
        /// <summary>
        /// Values are exposed to COM, so their order must stay stable.
        /// </summary>
        Windows,
        Mac,
        ManagedPosix,
        Unmanaged,
        Other
    }
}
