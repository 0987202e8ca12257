/*
 * Declares a COM-visible, enumerable collection of rules with add, clear, remove, membership,
 * count and read-only queries, and ItemAt for reaching a rule by position.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Rule collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("B6AF1629-9E65-4c2b-981A-166CC9506C9E")]
    public interface IRuleCollection : IEnumerable
    {
        void Add(IRule itemArg);

        void Clear();

        bool Contains(IRule itemArg);

        int Count { get; }

        bool IsReadOnly { get; }

        bool Remove(IRule itemArg);

        IRule ItemAt(int indexArg);
    }
}
