using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Collections
{
    /// <summary>
    /// Non-cryptographically strong collection class.
    /// Supports all IList functions and events (used to handle add and remove calls).
    /// It also generically supports generation of a hashcode for the encompassing collection
    /// as well as a hashed indexer that is based on a caculated hashcode. Note that
    /// this is NOT cryptographically strong.
    /// </summary>
    [Guid("7011ddc9-32eb-4220-ac9c-e6632922b485")]
    [ComVisible(true)]
    public interface IStringCollection : ICollection, IHashableObject
    {
        #region ICollection overrides
        
        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>The count.</value>
        int Count { get; }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="valueArg">The item to add.</param>
        /// <returns>The index of the added item.</returns>
        int Add(string valueArg);

        /// <summary>
        /// Adds a range of objects to the list copying them by
        /// reference.
        /// </summary>
        /// <param name="valueArg">The value arg.</param>
		[ComVisible(false)]
        void AddRange(IEnumerable<string> valueArg);

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="valueArg">The value arg.</param>
        void AddRange(string[] valueArg);

        /// <summary>
        /// Clears this instance.
        /// </summary>
        void Clear();

        /// <summary>
        /// Determines whether this instance contains the specified value.
        /// </summary>
        /// <param name="valueArg">The value arg.</param>
        /// <returns>
        /// 	<c>true</c> if this instance contains the specified value; otherwise, <c>false</c>.
        /// </returns>
        bool Contains(string valueArg);

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="arrayArg">The array arg.</param>
        /// <param name="indexArg">The index arg.</param>
        void CopyTo(String[] arrayArg, Int32 indexArg);

        /// <summary>
        /// Gets the index of the item.
        /// </summary>
        /// <param name="valueArg">The value arg.</param>
        /// <returns>The index of the index.</returns>
        int IndexOf(string valueArg);

        /// <summary>
        /// Inserts the specified index arg.
        /// </summary>
        /// <param name="indexArg">The index arg.</param>
        /// <param name="valueArg">The value arg.</param>
        void Insert(int indexArg, string valueArg);

        /// <summary>
        /// Removes the specified value arg.
        /// </summary>
        /// <param name="valueArg">The value arg.</param>
        void Remove(string valueArg);

        /// <summary>
        /// Removes at.
        /// </summary>
        /// <param name="indexArg">The index arg.</param>
        void RemoveAt(int indexArg);
        #endregion

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        /// <param name="indexArg">The index arg.</param>
        /// <returns>The element at the specified index.</returns>
        string ItemAt(int indexArg);

        /// <summary>
        /// Sets the string to the value at the 
        /// given index.
        /// </summary>
        /// <param name="indexArg">The index arg.</param>
        /// <param name="valueArg">The value arg.</param>
        void SetAt(int indexArg, string valueArg);
    }
}
