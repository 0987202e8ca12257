/*
 * Declares a COM-visible, enumerable view of rule descriptions that only answers membership, count
 * and read-only queries; it has no add or remove members.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Rule description collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("A2D8A7E7-F026-487a-9CE8-D4F93F2B0729")]
    public interface IRuleDescriptionCollection : IEnumerable
    {
        bool Contains(IRuleDescription itemArg);

        int Count { get; }

        bool IsReadOnly { get; }
    }
}
