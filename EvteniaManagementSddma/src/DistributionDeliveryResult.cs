/*
 * COM-visible set of delivery outcomes: two kinds of success, five read, write or data failures,
 * and two values for no usable result.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true)]
    [Guid("76002BA5-C769-4313-9390-CCEF4A04C6D5")]
    public enum DistributionDeliveryResult
    {
        /// <summary>
        /// As the first member this is value zero, so an uninitialized field of this type reads as
        /// NotAvailable.
        /// </summary>
        NotAvailable,
        UnknownResult,
        NonNullSuccess,
        NullSuccess,
        InvalidSrcDataFailure,
        CannotReadSourceFailure,
        CannotReadSrcByProxyFailure,
        CannotWriteDstFailure,
        InvalidDstDataFailure
    }
}
