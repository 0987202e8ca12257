using System;
 using System.Runtime.InteropServices;

namespace Evtenia.Management.Nac
{
    /// <summary>
    /// Result of a network access control assessment.
    /// </summary>
    [Guid("165997A7-215D-4311-AB6F-B2C92A908C18")]
    [ComVisible(true)]
    public enum AssessmentResult
    {
        /// <summary>
        /// Not connected is 0, so a field left unset reads as AgentNotConnected rather than
        /// Unknown.
        /// </summary>
        AgentNotConnected = 0,
        Unknown = 1,
        AssessmentFailure = 2,
        Compliant = 3,
        PartiallyCompliant = 4,
        NonCompliant = 5,
        /// <summary>
        /// The endpoint reports no NAC status: assessment is turned off.
        /// </summary>
        Disabled = 6
    }
}
