using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
	/// <summary>This interface declares a collection for tag categories.</summary>
	[ComVisible(true), Guid("74066908-3436-4e43-B996-44E6952CA6B7")]
	public interface ITagCategoryCollection : IEnumerable
	{
		/// <summary>This property allows to get the number of tag categories in this collection.</summary>
		int Count { get; }

		/// <summary>This method adds a new tag category to this tag category collection.</summary>
		/// <param name="tagCategoryIdentityArg">Tag category identity.</param>
		/// <param name="tagCategoryArg">Tag category.</param>
		void Add(int tagCategoryIdentityArg, ITagCategory tagCategoryArg);

		/// <summary>This method determines whether this tag category collection contains a specific tag category identity.</summary>
		/// <param name="tagCategoryIdentityArg">Tag category identity.</param>
		/// <returns>Returns true of this tag category collection contains this tag category identity.</returns>
		bool Contains(int tagCategoryIdentityArg);

		/// <summary>Removes the tag category with the specified identity from this tag category collection.</summary>
		/// <param name="tagCategoryIdentityArg">Tag category identity.</param>
		/// <returns>Returns true if the tag category is successfully removed; otherwise, false. If the tag category identity does not exist, this also returns false.</returns>
		bool Remove(int tagCategoryIdentityArg);

		/// <summary>This method determines whether this tag category collection contains a specific tag category identity and if so, returns this tag category.</summary>
		/// <param name="tagCategoryIdentityArg">Tag category identity.</param>
		/// <param name="tagCategoryArg">Tag category.</param>
		/// <returns>Returns true of this tag category collection contains this tag category identity.</returns>
		bool TryGetTagCategory(int tagCategoryIdentityArg, out ITagCategory tagCategoryArg);

		/// <summary>This method will remove all entries from this tag category collection.</summary>
		void Clear();
	}
}
