using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
	/// <summary>This interface declares a collection for tag values.</summary>
	[ComVisible(true), Guid("BB8A1ACC-1C51-4d04-B2E5-79E2B999A897")]
	public interface ITagValueCollection : IEnumerable
	{
		/// <summary>This property allows to get the number of tag values in this collection.</summary>
		int Count { get; }

		/// <summary>This property gets a collection of all identities in this tag value collection.</summary>
		ICollection Identities { get; }

		/// <summary>This method adds a new tag value to this tag value collection.</summary>
		/// <param name="tagValueIdentityArg">Tag value identity.</param>
		/// <param name="tagValueArg">Tag value.</param>
		void Add(int tagValueIdentityArg, ITagValue tagValueArg);

		/// <summary>This method determines whether this tag value collection contains a specific tag value identity.</summary>
		/// <param name="tagValueIdentityArg">Tag value identity.</param>
		/// <returns>Returns true of this tag value collection contains this tag value identity.</returns>
		bool Contains(int tagValueIdentityArg);

		/// <summary>Removes the tag value with the specified identity from this tag value collection.</summary>
		/// <param name="tagValueIdentityArg">Tag value identity.</param>
		/// <returns>Returns true if the tag value is successfully removed; otherwise, false. If the tag value identity does not exist, this also returns false.</returns>
		bool Remove(int tagValueIdentityArg);

		/// <summary>This method determines whether this tag value collection contains a specific tag value identity and if so, returns this tag value.</summary>
		/// <param name="tagValueIdentityArg">Tag value identity.</param>
		/// <param name="tagValueArg">Tag value.</param>
		/// <returns>Returns true of this tag value collection contains this tag value identity.</returns>
		bool TryGetTagValue(int tagValueIdentityArg, out ITagValue tagValueArg);

		/// <summary>This method is used to clear all entries from this tag value collection.</summary>
		void Clear();
	}
}
