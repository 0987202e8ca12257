using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
	/// <summary>This enum determines how to treat tags during an export.</summary>
	internal enum TagsExport
	{
		/// Exclude tags from export.
		[ComVisible(false)]
		Exclude,

		/// Include tags in export.
		[ComVisible(false)]
		Include
	}
}
