using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
	/// <summary>This interface declares a tag value as used in PDL identities and their tags.</summary>
	[ComVisible(true), Guid("AE6A4ED6-B409-4e91-8014-3E85F8FAF134")]
	public interface ITagValue
	{
		/// <summary>This property allows to get the tag value id.</summary>
		int Id { get; }

		/// <summary>This property allows to get the localised name of the tag value.</summary>
		string LocalisedName { get; }
	}
}
