/*
 * Outcome of a migration, from not available or not required through success levels and failures;
 * values 7 and 8 split success by the first update's outcome.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the MigrationResult enumeration in the back-end code.</summary>
    [Guid("50E96B7A-5591-4344-BAD0-6E869A72300F")]
    [ComVisible(true)]
    public enum MigrationResult
    {
        NotAvailable = 0x0,
        NotRequired = 0x1,
        Abandoned = 0x2,
        Success = 0x3,
        PartialSuccess = 0x4,
        RecoverableFailure = 0x5,
        Failure = 0x6,
        SuccessWithSuccessfulFirstUpdate = 0x7,
        SuccessWithFailedFirstUpdate = 0x8
    }
}
