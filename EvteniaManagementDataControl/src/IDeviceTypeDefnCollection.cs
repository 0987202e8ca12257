/*
 * Declares a COM-visible, enumerable collection of device type definitions offering add, clear,
 * remove, membership and count; there is no positional access, only enumeration.
 */
using System.Collections;

namespace Evtenia.Management.DataControl
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("AF9681B7-08BC-4856-A27B-E78BF71F38D5")]
    public interface IDeviceTypeDefnCollection : IEnumerable
    {
        void Add(IDeviceTypeDefn itemArg);

        void Clear();

        bool Contains(IDeviceTypeDefn itemArg);

        int Count { get; }

        bool IsReadOnly { get; }

        bool Remove(IDeviceTypeDefn itemArg);
    }
}
