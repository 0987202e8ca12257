using System;

using Evtenia.Management.Collections;

namespace Evtenia.Management.Services
{
	/// <summary>
	/// Interface for the EmailAlertSender class.
	/// </summary>	
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("3119AE76-8383-44fc-B4CE-6E3D18414A52")]
	public interface IEmailAlertSender
	{
		/// <summary>
		/// Initializes the e-mail alert sender with settings from the database.
		/// </summary>
		void Initialize();

		// These methods are defined to provide a sensible degree of encapsulation for
		// the EmailAlertSender class. Their function should be evident from their name.
		bool IsServerConnectionAvailable(string serverAddressArg, int serverPortArg, string senderAddressArg);		
		/// <summary>
		/// Inserts fill the placeholders of the alert selected by the subject tag.
		/// </summary>
		void SendAlert(string subjectTagArg, IStringDictionary insertsArg);
	}
}
