using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>Corresponds to the NetworkConnectionVerificationResult enumeration in the back-end code.</summary>
    [Guid("DAE62F91-F6D7-4361-B6EF-8186033770CD")]
    [ComVisible(true)]
    public enum NetworkConnectionVerificationResult
    {
        /// <summary>
        /// Implicit values 0 to 2, with VerificationSuccess as 0 and therefore the default value.
        /// </summary>
        VerificationSuccess,
        TimeoutError,
        VerificationFailure
    }
}
