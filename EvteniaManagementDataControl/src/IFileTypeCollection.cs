/*
 * Declares a COM-visible, enumerable collection of file types with add, clear, remove, membership,
 * count and read-only queries, and ItemAt for positional access.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// File type collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("EA2272D0-F25D-494f-9504-53B7023F0471")]
    public interface IFileTypeCollection : IEnumerable
    {
        void Add(IFileType itemArg);

        void Clear();

        bool Contains(IFileType itemArg);

        int Count { get; }

        bool IsReadOnly { get; }

        bool Remove(IFileType itemArg);

        IFileType ItemAt(int indexArg);
    }
}
