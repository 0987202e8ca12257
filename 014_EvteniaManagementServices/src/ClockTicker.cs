using System.Collections.Generic;
using System.Linq;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Holds one tick counter per data area; once a relay is set, every call goes to the relay
    /// instead.
    /// </summary>
    internal sealed class ClockTicker : IClockTicker
    {
        private readonly object locker = new object();

        private IClockTicker relay;

        private readonly Dictionary<ClockName, Clock> clocks;

        /// <summary>
        /// Only the clocks added here exist; GetTicks or Tick on any other name fails the
        /// assertion.
        /// </summary>
        public ClockTicker()
        {
            clocks = new Dictionary<ClockName, Clock>();
            clocks.Add(ClockName.EndpointExplorerClock, new Clock(ClockName.EndpointExplorerClock));
            clocks.Add(ClockName.ReportDataClock, new Clock(ClockName.ReportDataClock));
            clocks.Add(ClockName.ReportLogClock, new Clock(ClockName.ReportLogClock));
            clocks.Add(ClockName.EndpointControlPolicyClock, new Clock(ClockName.EndpointControlPolicyClock));
            clocks.Add(ClockName.EndpointControlStatusClock, new Clock(ClockName.EndpointControlStatusClock));
            clocks.Add(ClockName.EndpointControlServerProfile, new Clock(ClockName.EndpointControlServerProfile));
            clocks.Add(ClockName.ServerControlPolicyClock, new Clock(ClockName.ServerControlPolicyClock));
            clocks.Add(ClockName.ServerControlAuthenticationClock, new Clock(ClockName.ServerControlAuthenticationClock));
            clocks.Add(ClockName.ServerControlServerProfileClock, new Clock(ClockName.ServerControlServerProfileClock));
            clocks.Add(ClockName.ServerControlSynchronizationClock, new Clock(ClockName.ServerControlSynchronizationClock));
            clocks.Add(ClockName.AutoUpdateStatus, new Clock(ClockName.AutoUpdateStatus));
            clocks.Add(ClockName.ServerControlBaseAgentStatusItemClock, new Clock(ClockName.ServerControlBaseAgentStatusItemClock));
            clocks.Add(ClockName.ServerControlSalSoftwareSetupStatusItemClock, new Clock(ClockName.ServerControlSalSoftwareSetupStatusItemClock));
            clocks.Add(ClockName.ServerControlCsuSoftwareSetupStatusItemClock, new Clock(ClockName.ServerControlCsuSoftwareSetupStatusItemClock));
            clocks.Add(ClockName.ServerAutoUpdateStatusItemClock, new Clock(ClockName.ServerAutoUpdateStatusItemClock));
            clocks.Add(ClockName.ServerLatestCoreAgentVersionClock, new Clock(ClockName.ServerLatestCoreAgentVersionClock));
            clocks.Add(ClockName.ServerDomainInfrastructureClock, new Clock(ClockName.ServerDomainInfrastructureClock));
            clocks.Add(ClockName.AlertManagerPolicyClock, new Clock(ClockName.AlertManagerPolicyClock));
            clocks.Add(ClockName.PatchStatusClock, new Clock(ClockName.PatchStatusClock));
        }

        public IClock[] Clocks
        {
            get
            {
                // The lock makes reading the relay and the local clocks atomic with respect to
                // setting the relay.
                lock (locker)
                {
                    if (relay != null)
                    {
                        return relay.Clocks;
                    }

                    // Returns a new array each time, so callers cannot change which clocks are
                    // held.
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

                Contract.Assert(clocks.ContainsKey(clockName));

                return clocks[clockName].Ticks;
            }
        }

        /// <summary>
        /// Can be set only once and never cleared; after that the local clocks are no longer read
        /// or ticked.
        /// </summary>
        public IClockTicker Relay
        {
            set
            {
                lock (locker)
                {
                    // The checks run inside the lock, so two threads cannot both see no relay and
                    // both set one.
                    Contract.Requires(value != null);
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
