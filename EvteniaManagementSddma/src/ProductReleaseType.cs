using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the ProductReleaseType enumeration in the back-end code.</summary>
    [Guid("24159eb4-8e37-413c-ae6d-0185e02424f9")]
    [ComVisible(true)]
    public enum ProductReleaseType
    {
        /// <summary>
        /// Used as typeArg of ISubscriptionPolicyFactory.CreateSubscription, and the values are
        /// fixed for the back end.
        /// </summary>
        Absolute = 0x0,
        Generic = 0x1,
    }
}
