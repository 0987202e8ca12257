using System;

namespace Evtenia.Management.Services.Com
{
	/// <summary>
	/// Interface for the threat data service.
	/// </summary>	
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("5AFA9720-FBE6-445a-9763-7B3934A2A506")]
	public interface IThreatDataService
	{
		/// <summary>
		/// Gets or sets the importer used to import threat data.
		/// </summary>
		Evtenia.Management.ThreatData.IThreatDataImporter ThreatDataImporter
		{ get; set; }
	}
}
