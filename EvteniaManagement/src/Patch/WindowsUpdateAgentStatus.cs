using Evtenia.Management.Dali;

namespace Evtenia.Management.Patch
{
    /// <summary>
    /// Windows Update Agent Status
    /// </summary>
    /// <remarks>
    /// <para>
    /// </para>
    /// </remarks>
    /// <history>
    /// </history>
    public class WindowsUpdateAgentStatus
	{
        /// <summary>
        /// Gets or sets the current version of the WUA agent installed on the managed computer.
        /// </summary>
        public string CurrentVersion { get; set; }

        /// <summary>
        /// Gets or sets the version of the WUA agent installed in the estate.
        /// </summary>
        /// <remarks>The version number specifies what WUA version the endpoint will attempt to install.
        /// This is the latest version found in the estate.</remarks>
        public string RequiredVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the endpoint is installed.
        /// </summary>
        public bool IsInstalled { get; set; }
		
        /// <summary>
        /// Gets or sets a value indicating whether the endpoint meets the compatibility requirements.
        /// </summary>
        public bool IsCompatible { get; set; }
	}
}
