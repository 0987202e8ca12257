using System;

namespace Evtenia.Management.Services.EventViewer
{
	/// <summary>
	/// This enum is used to specify the configuration of an RMS.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("94DC8442-4271-44ba-A078-D22998F121ED")]
	public enum Configuration
	{
		/// <summary>
		/// The configuration of the RMS is unknown.
		/// </summary>
		UnknownConfiguration,
		/// <summary>
		/// The RMS is the primary.
		/// </summary>
		Primary,
		/// <summary>
		/// The RMS is the secondary.
		/// </summary>
		Secondary
	}

	/// <summary>
	/// This enum is used to specify the type of a message destination.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("93B5B79B-6814-47ff-B9E3-E502B9A7BC50")]
	public enum DestinationType
	{
		/// <summary>
		/// The destination type is unknown.
		/// </summary>
		Unknown,
		/// <summary>
		/// The destination is an endpoint.
		/// </summary>
		Device,
		/// <summary>
		/// The destination is an application.
		/// </summary>
		Application
	}

	/// <summary>
	/// This enum is used to specify the direction of a message.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("23076441-0986-4e7a-B0CA-5F54535DF719")]
	public enum Direction
	{
		/// <summary>
		/// The direction of the message is unknown.
		/// </summary>
		UnknownDirection,
		/// <summary>
		/// The message is inbound.
		/// </summary>
		In,
		/// <summary>
		/// The message is outbound.
		/// </summary>
		Out
	}
}
