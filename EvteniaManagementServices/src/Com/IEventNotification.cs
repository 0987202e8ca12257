using System;

namespace Evtenia.Management.Services.Com
{
	/// <summary>
	/// Interface for the EventNotification.
	/// </summary>	
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("3816FCEF-5249-4199-ABCA-BA35CB2FF097")]
	public interface IEventNotification
	{
		/// <summary>
		/// Saves the controlled application event.
		/// </summary>
		/// <param name="computerIdArg">The computer Id</param>
		/// <param name="eventTimeArg">The event time.</param>
		/// <param name="userNameArg">Name of the user.</param>
		/// <param name="threatNameArg">Name of the threat.</param>
		/// <param name="eventIdArg">The event id.</param>
		/// <param name="eventIdSourceArg">The event Id source.</param>
		/// <param name="scanTypeArg">Type of the scan.</param>
		/// <param name="subTypeArg">The sub type.</param>
		/// <param name="actionArg">The action.</param>
		void SaveControlledApplicationEvent(int computerIdArg, DateTime eventTimeArg, string userNameArg, string threatNameArg,
						                    string eventIdArg, string eventIdSourceArg, int scanTypeArg, int subTypeArg, int actionArg);

		/// <summary>
		/// Recorded per computer with the event source and the file details.
		/// </summary>
		void SaveFirewallEvent(int computerIdArg, DateTime eventTimeArg, string userNameArg, 
		                       string eventIdArg, string eventIdSourceArg,
					           string fileNameArg, string filePathArg, string fileVersionArg, string fileChecksumArg,
					           int subTypeArg);
	}
}
