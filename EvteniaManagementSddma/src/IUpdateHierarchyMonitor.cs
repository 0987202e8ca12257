using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Provides updates on updating hierarches.
    /// </summary>
    [Guid ( "DF0AFEE4-D220-44bb-8707-FE1416A0B343" )]
    [ComVisible ( true )]
    public interface IUpdateHierarchyMonitor
    {
        /// <summary>
        /// The latest updating hierarchy.
        /// </summary>
        [SuppressMessage ( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate" )]
        IUpdateHierarchy GetUpdateHierarchy ( );

        /// <summary>
        /// Gets the problems the specified server and policies would cause in the updating hierarchy.
        /// </summary>
        /// <param name="serverArg">The server being checked.</param>
        /// <param name="upstreamPolicyArg">The upstream policy of the server.</param>
        /// <param name="downstreamPolicyArg">The downstream policy of the server.</param>
        /// <returns>Zero or more updating hierarchy problems.</returns>
        IEnumerable GetPotentialUpdateHierarchyProblems ( IServer serverArg, IUpstreamPolicy upstreamPolicyArg, IDownstreamPolicy downstreamPolicyArg );
    }
}
