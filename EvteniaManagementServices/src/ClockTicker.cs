/*
 * Keeps one tick counter per ClockName value, built in the constructor from the enum, and
 * serializes every read and tick under a single lock. Once a relay ticker is assigned, each call
 * is forwarded to it while this lock is still held, and the local clocks are no longer read or
 * advanced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evtenia.Management.Services
{
    internal sealed class ClockTicker : IClockTicker
    {
        private readonly object locker = new object();

        private IClockTicker relay;

        private readonly Dictionary<ClockName, Clock> clocks;

        /// <summary>
        /// Creates one clock for each clock name.
        /// </summary>
        public ClockTicker()
        {
            clocks = new Dictionary<ClockName, Clock>();
            foreach (ClockName name in Enum.GetValues(typeof(ClockName)))
            {
                clocks.Add(name, new Clock(name));
            }
        }

        public IClock[] Clocks
        {
            get
            {
                lock (locker)
                {
                    if (relay != null)
                    {
                        return relay.Clocks;
                    }

                    // Returns a new array on each call, but the Clock objects in it are the same
                    // ones this ticker advances.
                    return new List<Clock>(clocks.Values).ToArray();
                }
            }
        }

        public int GetTicks(ClockName clockName)
        {
            lock (locker)
            {
                if (relay != null)
                {
                    return relay.GetTicks(clockName);
                }

                // The constructor added every enum value, so only a value cast from an undefined
                // number can miss here.
                Contract.Assert(clocks.ContainsKey(clockName));

                return clocks[clockName].Ticks;
            }
        }

        public IClockTicker Relay
        {
            set
            {
                lock (locker)
                {
                    Contract.Requires(value != null);
                    // The relay can be assigned only once, and there is no getter, so callers
                    // cannot see which relay is in use.
                    Contract.Requires(relay == null, "Once a relay is set, you cannot reset it.");

                    relay = value;
                }
            }
        }

        public void Tick(ClockName clockName)
        {
            lock (locker)
            {
                if (relay != null)
                {
                    relay.Tick(clockName);
                    return;
                }

                Contract.Assert(clocks.ContainsKey(clockName));
                clocks[clockName].Tick();
            }
        }
    }
}
