/*
 * Exposes general and predefined version rollover, plus a write-only PolicyActions property taking
 * an IPolicies object.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid ( "9B9F5681-1BAC-4591-B11D-71052593B9BB" )]
    [ComVisible(true)]
    public interface IVersionRolloverService
    {
        void PerformVersionRollover();
        void PerformPredefinedVersionRollover();
        IPolicies PolicyActions { set; }
    }
}
