using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl 
{
	/// <summary>This enum determines how to treat conflicts during an import.</summary>
	[ComVisible(true), Guid("21CC5544-5101-461b-9228-37199BB11AD9")]	
	public enum ImportOption 
	{
		/// <summary>Overwrite existing objects.</summary>
		Overwrite,

		/// <summary>Don't overwrite existing objects.</summary>
		DoNotOverwrite,
	}
}  
