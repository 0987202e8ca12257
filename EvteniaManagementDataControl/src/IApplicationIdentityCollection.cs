/*
 * Declares a COM-visible, enumerable collection of application identities supporting add, clear,
 * remove, membership and count; items have no positional access and are reached by enumeration.
 */
using System.Collections;

namespace Evtenia.Management.DataControl
{
    [System.Runtime.InteropServices.Guid("E9F87ADC-F5B1-4461-99A7-E7E02DAAC100")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IApplicationIdentityCollection : IEnumerable
    {
        void Add(IApplicationIdentity itemArg);

        void Clear();

        bool Contains(IApplicationIdentity itemArg);

        int Count { get; }

        bool IsReadOnly { get; }

        bool Remove(IApplicationIdentity itemArg);
    }
}
