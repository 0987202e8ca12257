using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the LocationProtocol enumeration in the back-end code.</summary>
    [Guid("09f3bdbc-e468-466f-bbc4-c63a6451ccec")]
    [ComVisible(true)]
    public enum LocationProtocol
    {
        /// <summary>
        /// Numbers must match the back-end enum. ILocationDto stores the protocol as an int.
        /// </summary>
        Unknown = 0x0,
        Unc = 0x1,
        Http = 0x2,
        Https = 0x3,
        File = 0x4,
    }
}
