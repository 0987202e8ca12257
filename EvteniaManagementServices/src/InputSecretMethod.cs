namespace Evtenia.Management.Services
{
	/// <summary>
	/// This enum defines the possible methods for inputting a Secret.
	/// </summary>
	/// 
	/// <remarks>
	///		<para>
	///		The actual secret translation is done by a separate configuration-specific process that
	///		can be updated independently of the applications that use secrets. The translations
	///		are performed in the <i>Secret Provider Service</i> process.
	///		</para>
	/// </remarks>
	public enum InputSecretMethod
	{
		/// <summary> Create a new secret. </summary>
		Write,
		/// <summary> Translate an existing secret for import. </summary>
		Import
	};
}
