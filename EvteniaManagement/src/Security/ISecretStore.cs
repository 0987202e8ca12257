using System;


namespace Evtenia.Management.Security
{
	/// <summary>
	/// Interface describing the contract of the secret store.
	/// 
	/// Name/password pairs will be stored forming a 'ticket' which can
	/// be used during later retrieval. This keeps the access to sensitive
	/// information out of band of the DAL/database.
	/// </summary>
	public interface ISecretStore
	{
		/// <summary>
		/// Adds a new secret to the store.
		/// </summary>
		/// <param name="secret">The secret.</param>
		/// <param name="encode">if set to <c>true</c> [encode].</param>
		/// <returns></returns>
		String AddSecret( String secret, bool encode );

		/// <summary>
		/// Updates an existing secret in the store
		/// </summary>
		/// <param name="ticket">The ticket.</param>
		/// <param name="secret">The secret.</param>
		/// <param name="encode">if set to <c>true</c> [encode].</param>
		void UpdateSecret( string ticket, string secret, bool encode );

		/// <summary>
		/// Removes the specified ticket from the store.
		/// </summary>
		/// <param name="ticket">The ticket.</param>
		void  RemoveSecret( string ticket );
		
		/// <summary>
		/// Retrieves the specified secret from the store using a ticket.
		/// </summary>
		/// <param name="ticket">The ticket.</param>
		/// <returns></returns>
		String RetrieveSecret( string ticket );

		/// <summary>
		/// Exports this instance.
		/// </summary>
        void Export( string fileName );

		/// <summary>
		/// Imports secrets.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		void Import(string fileName);
	}
}
