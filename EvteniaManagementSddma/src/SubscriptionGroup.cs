using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the SubscriptionGroup enumeration in the back-end code.</summary>
    [Guid("05bfd756-bea8-4832-90da-99489a47d90f")]
    [ComVisible(true)]
    public enum SubscriptionGroup
    {
        /// <summary>
        /// Other is 0, the default for a value never set. The numbers mirror the back end.
        /// </summary>
        Other = 0x0,
        Falcon = 0x1,
        SAVNT = 0x2,
        SAV95 = 0x3,
        MacOSX = 0x4,
        Linux = 0x5,
        Unix = 0x6,
        Ips = 0x7
    }
}
