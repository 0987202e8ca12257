using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the VisualGroup enumeration in the back-end code.</summary>
    [Guid("5978bc1d-7bd6-462d-bec4-1754be594e0e")]
    [ComVisible(true)]
    public enum VisualGroup
    {
        /// <summary>
        /// Other is 0, the default. The values are fixed to match the back end.
        /// </summary>
        Other = 0x0,
        Windows = 0x1,
        Mac = 0x2,
        ManagedPosix = 0x3,
        Unmanaged = 0x4,
        WindowsEncryption = 0x5
    }
}
