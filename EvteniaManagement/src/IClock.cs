using System;

namespace Evtenia.Management
{
    /// <summary>
    /// External clock interface.
    /// </summary>
    [System.Runtime.InteropServices.Guid("9AE13AAD-51F4-4e95-B43E-DEE0EE3BF813")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IClock
    {
        /// <summary> Name of clock </summary>
        ClockName Name { get; }

        /// <summary> Current number of ticks in this period.</summary>
        int Ticks { get; }
    }
}
