/*
 * Declares a COM-visible, enumerable collection of custom content conditions with add, clear,
 * remove, membership, count and read-only queries, plus ItemAt for positional access by clients
 * without an index operator.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Custom content condition collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("0950CD23-A336-4698-93AC-59DCBCCDC0F4")]
    public interface ICustomContentConditionCollection : IEnumerable
    {
        void Add(ICustomContentCondition itemArg);

        void Clear();

        bool Contains(ICustomContentCondition itemArg);

        int Count { get; }

        bool IsReadOnly { get; }

        bool Remove(ICustomContentCondition itemArg);

        ICustomContentCondition ItemAt(int indexArg);
    }
}
