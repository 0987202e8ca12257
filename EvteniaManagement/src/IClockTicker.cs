using System;

namespace Evtenia.Management
{
    /// <summary>
    /// Handles a list of IClocks and contains methods to get tick counter
    /// and increment ticks.
    /// </summary>
    [System.Runtime.InteropServices.Guid("A0872341-4533-4e2c-9648-0C0E701357FF")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IClockTicker
    {
        /// <summary>
        /// Tick one clock, but not the relay clock
        /// </summary>
        /// <param name="clockNameArg"></param>
        void Tick(ClockName clockNameArg);

        /// <summary>
        /// Get ticks for one clock, but not the relay clock
        /// </summary>
        /// <param name="clockNameArg"></param>
        /// <returns></returns>
        int GetTicks(ClockName clockNameArg);

        /// <summary>
        /// Get all clocks for running mechanism.
        /// </summary>
        IClock[] Clocks { get; }


        /// <summary>
        /// Set only; it cannot be read back through this interface. Tick and GetTicks act on one
        /// clock each and leave the relay clock out.
        /// </summary>
        IClockTicker Relay { set; }
    }
}
