/*
 * Imports threat data whenever the MSDC/vvf.xml supplemental file changes. Spring injects the
 * importer and the supplemental data handler, then calls AfterPropertiesSet, which registers
 * FileChangedHandler for that file. On each change, the handler reads the whole stream into a byte
 * array and passes it to the importer.
 */
using System.IO;

using log4net;
using Spring.Objects.Factory;

using Evtenia.Management;
using Evtenia.Management.ThreatData;

namespace Evtenia.Management.Services.ThreatData
{
	/// ---------------------------------------------------------------------
	/// <summary>
	/// Service class
	/// </summary>
	/// 
	/// <remarks>
	///		<para>
	///		This a service class provided for consumption via COM+. The interface
	///		is defined in the Evtenia.Management.Services.Com.IThreatDataService interface.
	///		</para>
	/// </remarks>
	/// 
	/// ---------------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.GuidAttribute("3E033D84-C558-41e9-81D7-E980407B0D6C")]
	public sealed class Service : Evtenia.Management.Services.Com.IThreatDataService
							      , Spring.Objects.Factory.IInitializingObject
	{
		/// <summary>
		/// An instance of the logger.
		/// </summary>
		static ILog log = LogManager.GetLogger(typeof(Service));

		Evtenia.Management.ThreatData.IThreatDataImporter threatDataImporter = null;

		public Evtenia.Management.ThreatData.IThreatDataImporter ThreatDataImporter
		{
			get
			{
				return threatDataImporter;
			}
			set
			{
				threatDataImporter = value;
			}
		}

		ISupplementalDataHandler supplementalDataHandler = null;
		internal ISupplementalDataHandler SupplementalDataHandler
		{
			get { return supplementalDataHandler; }
			set { supplementalDataHandler = value; }
		}

		public void AfterPropertiesSet()
		{
			Contract.Assert(SupplementalDataHandler != null);

			// Both properties must be set before this runs. Only the handler is checked here; the
			// importer is checked each time the file changes.
			SupplementalDataHandler.RegisterInterestInFile("MSDC/vvf.xml", FileChangedHandler);
		}

		void FileChangedHandler(FileInfo fileInfo, Stream fileStream)
		{
			log.InfoFormat("Received event indicating that the MSDC\\vvf.xml file has changed.");
			Contract.Assert(ThreatDataImporter != null);
			// Rewinds the stream first so the buffer, sized to the stream's full Length, is filled
			// from the start of the file.
			fileStream.Position = 0;
			byte[] fileContents = new byte[fileStream.Length];
			fileStream.Read(fileContents, 0, fileContents.GetLength(0));
			ThreatDataImporter.Import(fileContents);
		}
	}
}
