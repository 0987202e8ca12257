using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the MacProtocol enumeration in the back-end code.</summary>
    [Guid("843EDA0D-6209-4c79-A560-9C8B7DCD5120")]
    [ComVisible(true)]
    public enum MacProtocol
    {
        /// <summary>
        /// Values are fixed: Smb is 2 and Afp is 1, listed out of numeric order.
        /// </summary>
        UseDefault = 0x0,
        Smb = 0x2,
        Afp = 0x1
    }
}
