using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
	/// <summary>This enum determines the type of a rule.</summary>
	[ComVisible(true), Guid("DECD6E8D-4F60-4102-85F9-FD6B65AB226B")]
	public enum RuleType
	{
		/// <summary>File rule.</summary>
		FileRule,

		/// <summary>Content rule.</summary>
		ContentRule
	}
}
