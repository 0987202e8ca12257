using System;
using System.IO;

namespace Evtenia.Management.Services
{
	/// ---------------------------------------------------------------------
	/// <summary>
	/// Provides a mechanism for handling of supplemental data updates to be performed easily.
	/// </summary>
	///
	/// ---------------------------------------------------------------------
	public interface ISupplementalDataHandler
	{
		/// <summary>
		/// Indicates that the caller is interested in file system content changes for file <paramref name="filename"/>.
		/// </summary>
		/// <param name="filename">The path to the file being monitored</param>
		/// <param name="callback">The callback to execute when the file changes</param>
		void RegisterInterestInFile(string filename, SupplementalDataCallback callback);

		/// <summary>
		/// General purpose file-directory update event handler.
		/// </summary>
		/// <param name="path">Path of folder in which a change has occured (various types).</param>
		/// <param name="timestamp">The timestamp associated with the change.</param>    
		void HandleSupplementalDataUpdate(string path, DateTime timestamp);
	}

	/// <summary>
	/// A callback delegate for handling a supplemental data update.
	/// </summary>
	public delegate void SupplementalDataCallback(FileInfo info, System.IO.Stream data);
}
