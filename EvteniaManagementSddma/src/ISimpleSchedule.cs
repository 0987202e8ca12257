using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Contains a sub-set of the schedule information for relevance to SDDMA, for example it only contains an update interval.
    /// </summary>
    [Guid ( "A805C473-86BA-4d8b-B6DD-AB5935B167B2" )]
    [ComVisible ( true )]
    public interface ISimpleSchedule : IValueObject
    {
        /// <summary>
        /// The update interval of the schedule.
        /// </summary>
        IUpdateInterval UpdateInterval { get; }

        /// <summary>
        /// UpdateInterval has no setter, so this is the only member here that alters it. The period
        /// is in hours, as with IUpdateInterval.TriggerPeriod.
        /// </summary>
        void ChangeUpdateIntervalTriggerPeriod ( int triggerPeriodArg );
    }
}
