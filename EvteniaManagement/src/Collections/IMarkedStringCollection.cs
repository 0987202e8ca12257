using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Collections
{
    /// <summary>
    /// Interface describing a Evtenia-proprietary collection
    /// of strings which supports storage of 'marked' items i.e.
    /// those decorated with an '!' or both '^' and '!'.
    /// </summary>
    [Guid("4D0F03D2-343D-463e-857E-5FD26FD99576")]
    [ComVisible(true)]
    public interface IMarkedStringCollection : IEnumerable
    {
        /// <summary>
        /// Adds an item to the collection's encapsulated list.
        /// </summary>
        /// <param name="itemArg">The item argument.</param>
        void Add(string itemArg);

        /// <summary>
        /// Clears the collection of all items.
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets a value indicating whether the collection contains a specified item.
        /// It accepts items containing the prefix markers '!' and '^!' but
        /// will be truncated before the search is performed. Matching is case-insensitive.
        /// </summary>
        /// <param name="itemArg">The item argument.</param>
        /// <returns>
        /// A boolean indicating whether the collection contains a specified item.
        /// </returns>
        bool Contains(string itemArg);

        /// <summary>
        /// Gets the number of items contained within the resource.
        /// </summary>
        /// <value>The count.</value>
        int Count { get; }

        /// <summary>
        /// Gets a value indicating whether the collection is read only.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        bool IsReadOnly { get; }

        /// <summary>
        /// Removes the specified item. It accepts items containing the prefix 
        /// markers '!' and '^!' but will be truncated before the removal is performed.
        /// The matching of the item to remove is case-insensitive.
        /// </summary>
        /// <param name="itemArg">The item argument.</param>
        /// <returns>A boolean indicating whether the removal was successful.</returns>
        bool Remove(string itemArg);

        /// <summary>
        /// Gets the item at. NOTES: returns the exact raw item
        ///                          against the given position.
        /// </summary>
        /// <param name="indexArg">The index arg.</param>
        /// <returns>The element at the specifed index.</returns>
        string ItemAt(int indexArg);
    }
}
