/*
 * Hierarchy node typed as server or location, carrying a string payload.
 */
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid ( "CCA5C2C2-3325-45e3-AFD0-06B2F6CFBC5C" )]
    [ComVisible ( true )]
    public interface IUpdateHierarchyNode
    {
        UpdateHierarchyNodeType Type { get; }
        string Data { get; }
    }
}
