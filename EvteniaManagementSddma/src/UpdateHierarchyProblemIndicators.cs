/*
 * Bit flags for update hierarchy problems, combined with bitwise OR so one result can carry
 * several causes.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Flags]
    [ComVisible ( true )]
    [Guid ( "AB215259-9713-4f2e-8E00-9E950E4144B0" )]
    public enum UpdateHierarchyProblemIndicators : int
    {
        /// <summary>
        /// Flags start at 1 &lt;&lt; 1 = 2, leaving bit value 1 undefined; an empty set is just 0.
        /// </summary>
        TargetLocationIsAlreadyOwned = 1 << 1,
        SourceLocationWillCauseUpdatingLoop = 1 << 2,
        SourceLocationIsUnmanaged = 1 << 3,
        UpdatingChainContainsAnUnmanagedLocation = 1 << 4,
        CannotDeduceProtocolOfSourceLocation = 1 << 5,
        CannotDeduceProtocolOfTargetLocation = 1 << 6,
        /// <summary>
        /// All ORs the six flags: 2+4+8+16+32+64 = 126.
        /// </summary>
        All = TargetLocationIsAlreadyOwned | SourceLocationWillCauseUpdatingLoop | SourceLocationIsUnmanaged | UpdatingChainContainsAnUnmanagedLocation | CannotDeduceProtocolOfSourceLocation | CannotDeduceProtocolOfTargetLocation
    }
}
