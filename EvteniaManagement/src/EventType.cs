using System;

namespace Evtenia.Management
{    
	/// <summary>
	/// Enum for event types
	/// </summary>
	[System.Runtime.InteropServices.Guid("3205E7DE-18CF-46ca-B560-806057B78941")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public enum EventType
    {
		/// <summary>
		/// No type
		/// </summary>
		Unknown = 0x0,

		/// <summary>
		/// Common Data Control
		/// </summary>
		DataControl = 0x1,

        /// <summary>
        /// Common Device Control
        /// </summary>
        DeviceControl = 0x2,

        /// <summary>
        /// Appilication Control
        /// </summary>
        ApplicationControl = 0x3,

        /// <summary>
        /// Common Firewall
        /// </summary>
        Firewall = 0x4,

        /// <summary>
        /// Tamper Protetion
        /// </summary>
        TamperProtection = 0x5,

        /// <summary>
        /// Web Filtering
        /// </summary>
        WebFiltering = 0x6,

        /// <summary>
        /// Web Control
        /// </summary>
        WebControl = 0x6,

        /// <summary>
        /// Common Encryption
        /// </summary>
        Encryption = 0x7
    }

	/// <summary>
	/// Values are not bit flags: 0x5 equals 0x4|0x1, and 0x3 is skipped.
	/// </summary>
	public enum FilterType
	{
		UserName = 0x1,
		ComputerName = 0x2,
		DeviceTypeID = 0x4,
		RuleGUID = 0x5,
		FileType = 0x6,
		FileName = 0x7,
		Location = 0x8,
		AlertType = 0x9,
		ApplicationName = 0xA,
		ComputerID = 0xB
	}
}
