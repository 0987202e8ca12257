using System;
using System.Runtime.InteropServices;


namespace Evtenia.Management.Security
{
	/// <summary>
	/// ISecretCollector is an interface that describes the
	/// contract for collecting secrets during a transaction 
	/// to permit them to be stored against a record upon 
	/// creation or to update a record.
	/// 
	/// Secrets in this context refer to usernames and passwords.
	/// </summary>
	[Guid("328F7265-B0EB-442f-B85B-780D403D09F6")]
    [ComVisible(true)]
	public interface ISecretCollector
	{
		/// <summary>
		/// Stores the secret for retrieval after the transaction
		/// is committed.
		/// </summary>
		/// <param name="secretArg">The secret arg.</param>
		/// <param name="encodeArg">The encode arg.</param>
		/// <returns></returns>
		String AddSecret( String secretArg, bool encodeArg );

		/// <summary>
		/// Stores the secret for retrieval during the transaction
		/// but which will be removed upon commit.
		/// </summary>
		/// <param name="secretArg">The secret arg.</param>
		/// <param name="encodeArg">The encode arg.</param>
		/// <returns></returns>
		String AddTemporarySecret( String secretArg, bool encodeArg );
	}
}
