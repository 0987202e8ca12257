namespace Evtenia.Management.Encryption
{
    /// <summary>
    /// The status of the encryption agent on a client.
    /// </summary>
    public class EncryptionStatus
    {
        /// <summary>
        /// Gets or sets the agent version.
        /// </summary>
        /// <value>The agent version.</value>
        public string AgentVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ready.
        /// </summary>
        /// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
        public bool Ready { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [power-on authentication enabled].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [power-on authentication enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool PowerOnAuthenticationEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [hardware encryption enabled].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [hardware encryption enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool HardwareEncryptionEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [wake on lan enabled].
        /// </summary>
        /// <value><c>true</c> if [wake on lan enabled]; otherwise, <c>false</c>.</value>
        public bool WakeOnLanEnabled { get; set; }

        /// <summary>
        /// Gets or sets the state of the encryption.
        /// </summary>
        /// <value>The state of the encryption.</value>
        public int EncryptionState { get; set; }

        /// <summary>
        /// Gets or sets the encrypted volumes.
        /// </summary>
        /// <value>The encrypted volumes.</value>
        public string EncryptedVolumes { get; set; }

        /// <summary>
        /// Gets or sets the unencrypted volumes.
        /// </summary>
        /// <value>The unencrypted volumes.</value>
        public string UnencryptedVolumes { get; set; }

        /// <summary>
        /// Gets or sets the user machine assignments.
        /// </summary>
        /// <value>The user machine assignments.</value>
        public string UserMachineAssignments { get; set; }
    }
}
