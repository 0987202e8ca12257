using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
	/// <summary>This interface declares a tag category as used in PDL identities and their tags.</summary>
	[ComVisible(true), Guid("F5A9AA58-C9C3-46d7-9AFB-D5029C3D3B99")]
	public interface ITagCategory
	{
		/// <summary>This property allows to get the tag category id.</summary>
		int Id { get; }

		/// <summary>This property allows to get the localised name of the category.</summary>
		string LocalisedName { get; }

		/// <summary>This property allows the get the tag values in this tag category.</summary>
		ITagValueCollection TagValues { get; }
	}
}
