/*
 * Lists four COM-visible comparison outcomes, numbered 0 to 3 in declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid("8338E7ED-89E7-4ead-BDF1-9EC36020A333")]
    [ComVisible(true)]
    public enum PolicyComparisonResult
    {
        Same,
        Diff,
        NoRef,
        Failure
    }
}
