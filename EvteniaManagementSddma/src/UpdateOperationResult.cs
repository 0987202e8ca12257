using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the UpdateOperationResult enumeration in the back-end code.</summary>
    [Guid("3C926303-BE20-42e3-A428-8765E7A5C5D7")]
    [ComVisible(true)]
    public enum UpdateOperationResult
    {
        /// <summary>
        /// NotAvailable is 0, the default for an unset value. The other numbers follow the back
        /// end.
        /// </summary>
        NotAvailable = 0x0,
        UnknownResult = 0x1,
        NonNullSuccess = 0x2,
        NullSuccess = 0x3,
        PartialFailure = 0x4,
        TotalFailure = 0x5
    }
}
