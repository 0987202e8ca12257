/*
 * Reports a hierarchy problem for a server and location, with flag indicators that may combine
 * several causes.
 */
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid ( "1ECCB821-D833-4327-B438-3E28A6F8A30B" )]
    [ComVisible ( true )]
    public interface IUpdateHierarchyProblem
    {
        IServer Server { get; }
        ILocation Location { get; }
        UpdateHierarchyProblemIndicators Indicators { get; }
    }
}
