using System;

namespace Evtenia.Management.Services.Com
{
	/// <summary>
	/// An object that should be created on the client and set into the Messaging object with the
	///	Messaging::Sink property. This object will, when there are messages to send, be called to
	///	send the messages.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("0903394B-B7D1-4f76-9854-D40BBD07EC0B")]
	public interface IMessagingEvents
	{
		/// <summary>
		/// Sends the provided array of data packets.
		/// </summary>
		/// <param name="rmsAddressesArg">An array of rmsAddresses of the receiver(s)</param>
		/// <param name="applicationsArg">An array of names of the receiving application(s)</param>
		/// <param name="typesArg">An array of packet types</param>
		/// <param name="dataArg">An array of data packets</param>
		void SendDataPackets(string[] rmsAddressesArg, string[] applicationsArg, PacketType[] typesArg, object[] dataArg);
	}
}
