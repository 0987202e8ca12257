using System;
using Evtenia.Management.Data;

namespace Evtenia.Management.Services.Com
{
	/// <summary>
	/// Interface for the DatabaseAccessConfiguration.
	/// </summary>	
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.GuidAttribute("246FB635-6CB5-440f-8F22-40219AC95FBC")]
	public interface IDatabaseAccessConfiguration
	{
		// These are the Connection and CommandTimeout properties as found in SqlConnection and SqlCommand objects
		/// <summary>
		/// Gets or sets the connection.
		/// </summary>
		/// <value>The connection.</value>
		String Connection
		{ get; set; }
		
		/// <summary>
		/// Sets the logged on user to impersonate.
		/// </summary>
		/// <param name="tokenHandleArg">The token handle arg.</param>
		void SetLoggedOnUserToImpersonate(IntPtr tokenHandleArg);
		
		/// <summary>
		/// Gets or sets the command timeout.
		/// </summary>
		int CommandTimeout
		{ get; set; }

		/// <summary>
		/// Gets or sets the execution retry number.
		/// </summary>
		/// <value>The execution retry number.</value>
		int ExecutionRetryNumber
		{ get; set; }

		/// <summary>
		/// Gets or sets the miliseconds to wait before retry.
		/// </summary>
		/// <value>The miliseconds to wait before retry.</value>
		int MilisecondsToWaitBeforeRetry
		{ get; set; }
	}
}
