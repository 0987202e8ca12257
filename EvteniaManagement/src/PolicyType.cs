using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management {
	/// <summary>
	/// Enumeration providing a list of valid/supported policy types.
	/// </summary>
	[Guid("3de7823d-3092-460c-9ffb-a39426d4685b")]
	[ComVisible(true)]
	public enum PolicyType {
	    /// <summary>
	    /// Unknown value
	    /// </summary>
	    Unknown = 0,

		/// <summary>
		/// Inferred value.
		/// </summary>
		Inferred = -1,

		/// <summary>
		/// Auto-update policy
		/// </summary>
		AutoUpdate = 1,
		
		/// <summary>
		/// Anti-Virus policy
		/// </summary>
		AntiVirus = 2,
		
		/// <summary>
		/// Potentially unwanted applications policy
		/// </summary>
		PotentiallyUnwantedApplications = 3 ,

        /// <summary>
		/// Client-Firewall policy
		/// </summary>
		ClientFirewall = 4,

		/// <summary>
		/// Remote messaging system policy
		/// </summary>
		RemoteMessagingSystem = 5,
		
		/// <summary>
		/// Embedded message (EM) library policy
		/// </summary>
		EmLibrary = 6,

		/// <summary>
		/// Application Control policy
		/// </summary>
		ApplicationControl = 7,

		/// <summary>
		/// Network access control policy
		/// </summary>
		NetworkAccessControl = 8,

        /// <summary>
		/// Update Manager upstream settings policy
		/// </summary>
		UpdateManagerUpstream = 9,

        /// <summary>
		/// Update Manager downstream settings policy
		/// </summary>
		UpdateManagerDownstream = 10,

        /// <summary>
		/// Update Manager general settings policy
		/// </summary>
		UpdateManagerGeneral = 11,

        /// <summary>
		/// Update Manager subscription settings policy
		/// </summary>
		UpdateManagerSubscription = 12,

        /// <summary>
		/// Update Manager schedule settings policy
		/// </summary>
		UpdateManagerSchedule = 13,

        /// <summary>
		/// Auto-Update parent addresses policy
		/// </summary>
		AutoUpdateParents = 14,

        /// <summary>
		/// DataControl policy
		/// </summary>
		DataControl = 15,

        /// <summary>
		/// DeviceControl policy
		/// </summary>
		DeviceControl = 16,

        /// <summary>
		/// Subscription policy
		/// </summary>
		ComputerSubscription = 17,

        /// <summary>
		/// Computer updating policy
		/// </summary>
		ComputerUpdating = 18,

        /// <summary>
        /// TamperProtection policy
        /// </summary>
        TamperProtection = 19,

		/// <summary>
		/// Value 20 lies between TamperProtection and GlobalEncryption; numbers here are stored and
		/// compared, so existing values must never be renumbered, only new ones appended.
		/// </summary>
		PatchManagement = 20,

        /// <summary>
        /// Encryption policy
        /// </summary>
        GlobalEncryption = 21,

        /// <summary>
        /// Web policy
        /// </summary>
        Web = 22,

        /// <summary>
        /// Encryption policy
        /// </summary>
        FullDiskEncryption = 23,
        /// <summary>
        /// Exclusions policy
        /// </summary>
        Exclusions = 24,
	}
}
