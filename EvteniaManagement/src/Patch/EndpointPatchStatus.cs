using Evtenia.Management.Dali;

namespace Evtenia.Management.Patch
{
    /// <summary>
    /// Class <c>EndpointPatchStatus</c> holds the status information sent from the endpoint.
    /// </summary>
    /// <remarks>
    /// <para>
    /// </para>
    /// </remarks>
    /// <history>
    /// </history>
    public class EndpointPatchStatus
    {
        /// <summary>
        /// Gets or sets the version of software installed on the endpoint.
        /// </summary>
        public string AgentVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Patch service is running on the endpoint.
        /// </summary>
        public bool IsServiceRunning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Patch assessment job is configured to run at least once a day.
        /// </summary>
        public bool IsAssessmentEnabled { get; set; }

        /// <summary>
        /// Gets or sets an instance of <see cref="WindowsUpdateAgentStatus"/>.
        /// </summary>
        public WindowsUpdateAgentStatus WindowsUpdateAgentStatus { get; set; }

    }
}
