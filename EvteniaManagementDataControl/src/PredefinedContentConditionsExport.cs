using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
	/// <summary>This enum determines how to treat predefined content conditions during an export.</summary>
	internal enum PredefinedContentConditionsExport
	{
		/// Exclude predefined content conditions from export.
		[ComVisible(false)]
		Exclude,

		/// Include predefined content conditions in export.
		[ComVisible(false)]
		Include
	}
}
