using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// A schedule for <see cref="ScheduleCategory.Programs"/> or <see cref="ScheduleCategory.Supplements"/> that
    /// requires no further specification.
    /// </summary>
    public class SimpleSchedule : ValueObject, ISimpleSchedule
    {
        private readonly UpdateInterval updateInterval;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="triggerPeriod">Approximation to the time between two updates.</param>
        public SimpleSchedule(int triggerPeriod)
        {
            // The interval always spans the whole day: it starts at minute 0 and lasts 1440
            // minutes (24 × 60), so only the trigger period varies.
            updateInterval = new UpdateInterval(Sddma.UpdateInterval.MinStart, Sddma.UpdateInterval.MaxDuration, triggerPeriod);
        }

        /// <summary>
        /// The contracts below hold the same whole-day rule for a default interval passed in, so
        /// both constructors give a schedule that starts at 0 and lasts 1440.
        /// </summary>
        private SimpleSchedule(UpdateInterval updateInterval)
        {
            Contract.Requires(updateInterval != null); 
            Contract.Requires(updateInterval.Start == Sddma.UpdateInterval.MinStart);
            Contract.Requires(updateInterval.Duration == Sddma.UpdateInterval.MaxDuration);

            this.updateInterval = updateInterval;
        }

        /// <summary>
        /// Return a simple schedule with default values.
        /// </summary>
        /// <param name="category">The schedule category the currently exists in.</param>
        public static SimpleSchedule CreateDefault(ScheduleCategory category)
        {
            return new SimpleSchedule(Sddma.UpdateInterval.CreateDefault(category));
        }

        /// <summary>
        /// Get the update interval.
        /// </summary>
        public IUpdateInterval UpdateInterval
        {
            get
            {
                Contract.Ensures(updateInterval != null); 
                return updateInterval;
            }
        }

        /// <summary>
        /// Approximation to the time between two updates.
        /// </summary>
        /// <param name="triggerPeriodArg">The period in minutes.</param>
        public void ChangeUpdateIntervalTriggerPeriod(int triggerPeriodArg)
        {
          // This changes the shared interval in place; start and duration are left at 0 and 1440.
          updateInterval.TriggerPeriod = triggerPeriodArg;
        }

        /// <summary>
        /// Return the hash for this object.
        /// </summary>
        public override Hash GetObjectHash()
        {
            // The hash comes only from the interval, so two simple schedules with equal intervals
            // hash the same.
            return Hasher.Create().With(updateInterval).Digest();
        }
    }
}
