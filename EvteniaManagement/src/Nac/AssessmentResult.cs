using System;
 using System.Runtime.InteropServices;

namespace Evtenia.Management.Nac
{
    /// <summary>
    /// Result of a network access control assessment.
    /// </summary>
    [Guid("2856329B-559A-48B8-B682-8ADC189BEC80")]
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
