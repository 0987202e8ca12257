using System;

using Evtenia.Management.Protocol;

namespace Evtenia.Management.Services.Com
{
	/// <summary>
	/// A COM object that provides methods for:
	///  - registering COM objects to handle messages.
	///  - sending messages.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("98bc06b3-a828-4edf-b078-243521eca1c8")]
	public interface IMessaging
	{
		/// <summary>
		/// Retrieves a list of the registered applications.
		/// </summary>
		/// <returns>The registered applications</returns>
		string[] GetRegisteredApplications();

		/// <summary>
		/// Processes an array of data packets.
		/// </summary>
		/// <param name="rmsAddressesArg">An array of rmsAddresses of the sender(s)</param>
		/// <param name="applicationsArg">An array of names of the sending application(s)</param>
		/// <param name="typesArg">An array of packet types</param>
		/// <param name="dataArg">An array of data packets</param>
		void SyncronouslyProcessDataPackets(string[] rmsAddressesArg, string[] applicationsArg, PacketType[] typesArg, object[] dataArg);		

		/// <summary>
		/// Sets the IMessagingEvents object to be used when the Messaging object has messages to send.
		/// </summary>
		IMessagingEvents Sink { [System.Runtime.InteropServices.ComVisible(false)] get; set; }
	}

	/// <summary>
	/// Defines the packet types to be used by the Messaging object.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("5A7355F5-432D-45a5-B89F-39073CAB1861")]
	public enum PacketType
	{
		/// <summary>
		/// Event packet.
		/// </summary>
		Event,

		/// <summary>
		/// Status packet.
		/// </summary>
		Status,

		/// <summary>
		/// Action packet.
		/// </summary>
		DoAction,

		/// <summary>
		/// Policy packet.
		/// </summary>
		ApplyPolicy,
	}
}
