namespace Evtenia.Management.Services
{
	/// <summary>
	/// This enum defines the possible methods for retreiving a secret.
	/// </summary>
	/// 
	/// <remarks>
	///		<para>
	///		The actual secret translation is done by a separate configuration-specific process that
	///		can be updated independently of the applications that use secrets. The translations
	///		are performed in the <i>Secret Provider Service</i> process.
	///		</para>
	/// </remarks>
	public enum OutputSecretMethod
	{
		/// <summary> Read a secret for use. </summary>
		Read,
		/// <summary> Translate a secret for export. </summary>
		Export
	};
}
