/*
 * Declares a COM-visible, enumerable collection of application categories with add, clear, remove,
 * membership, count and read-only queries; it has no index method, so items are reached only by
 * enumeration.
 */
using System.Collections;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// A collection of application category definitions
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("ED127CB3-A2BB-45f7-980B-C5F65B64B5FF")]
    public interface IApplicationCategoryCollection : IEnumerable
    {
        void Add(IApplicationCategory itemArg);

        void Clear();

        bool Contains(IApplicationCategory itemArg);

        int Count { get; }

        bool IsReadOnly { get; }

        bool Remove(IApplicationCategory itemArg);
    }
}
