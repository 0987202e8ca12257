/*
 * Declares a COM-visible, enumerable collection of expressions with add, clear, remove,
 * membership, count and read-only queries, plus ItemAt for reaching an expression by its position.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Expression collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("134758EA-0FEB-4c67-891C-42D23B11BF42")]
    public interface IExpressionCollection : IEnumerable
    {
        void Add(IExpression itemArg);

        void Clear();

        bool Contains(IExpression itemArg);

        int Count { get; }

        bool IsReadOnly { get; }

        bool Remove(IExpression itemArg);

        IExpression ItemAt(int indexArg);
    }
}
