/*
 * Tells whether a hierarchy node is a server or a location.
 */
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid ( "BF395A28-DBEE-4033-B70F-F7470C260B04" )]
    [ComVisible ( true )]
    public enum UpdateHierarchyNodeType
    {
        Server,
        Location,
    }
}
