/*
 * Detects whether any of a chosen set of clocks has ticked since the last snapshot. It keeps a
 * baseline tick count per clock and compares it with the ClockTicker's current counts. ClockTicker
 * must be assigned and StartWatching called before the other methods are used.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evtenia.Management.Services
{
    public class ClockWatcher
    { 
        private IClockTicker clockticker;
        private Dictionary<ClockName, int> watchedClocks;

        public ClockWatcher()
        {
            // Starting empty makes the Count checks in the other methods fail until StartWatching
            // has run.
            WatchedClocks = new Dictionary<ClockName, int>();
        } 

        public IClockTicker ClockTicker
        {
            get { return clockticker; }
            set { clockticker = value; }
        }

        private Dictionary<ClockName, int> WatchedClocks
        {
            get { return watchedClocks; }
            set { watchedClocks = value; }
        }

        public void StartWatching(ClockName clock, params ClockName[] clocks)
        {

            Contract.Assert(ClockTicker != null, "ClockTicker is unexpectedly null.");

            // A null params array is treated as empty, and Union drops duplicates, so
            // StartWatching(A, A, B) watches A and B once each.
            IEnumerable<ClockName> items = (clocks ?? new ClockName[0])
                .Union(new ClockName[] { clock });

            // Baselines start at zero, so a clock already at 3 ticks reports a change until
            // RefreshClocks records 3.
            WatchedClocks = items.ToDictionary(item => item, item => 0);
        }

        public bool HaveClocksChanged()
        {
            Contract.Assert(ClockTicker != null, "ClockTicker is unexpectedly null.");
            Contract.Assert(WatchedClocks.Count > 0, "Must call StartWatching before calling this method.");
            
            return WatchedClocks.Any(pair => ClockTicker.GetTicks(pair.Key) != pair.Value);
        }

        public void RefreshClocks()
        {
            Contract.Assert(ClockTicker != null, "ClockTicker is unexpectedly null.");
            Contract.Assert(WatchedClocks.Count > 0, "Must call StartWatching before calling this method.");

            WatchedClocks =
                WatchedClocks
                    .Keys
                    .Select(clock => new KeyValuePair<ClockName, int>(clock, ClockTicker.GetTicks(clock)))
                    .ToDictionary(pair => pair.Key, pair => pair.Value);
        }
    }
}
