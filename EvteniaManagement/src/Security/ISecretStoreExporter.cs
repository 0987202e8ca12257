using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Security
{
	/// <summary>
	/// An interface that describes secret store exporting.
	/// </summary>
	[Guid("C7FFB600-167E-43d8-BF6F-8945D4A9C7D2")]
    [ComVisible(true)]
	public interface ISecretStoreExporter
	{
		/// <summary>
		/// Exports this instance.
		/// </summary>
		void Export(string fileNameArg);

		/// <summary>
		/// Imports this instance.
		/// </summary>
        void Import(string fileNameArg);
	}
}
