using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true)]
    [Guid("B5F51D06-C568-47d7-9537-E8411DF91836")]
    public interface IDaySchedule : IValueObject, IHashableObject, IValidatable
    {
        string Name { get; set; }

        /// <summary>
        /// True for a schedule meant to allow no updates on that day.
        /// </summary>
        bool IsNoUpdatesDaySchedule { get; }

        IEnumerable UpdateIntervals { get; }

        void AddUpdateInterval(IUpdateInterval updateIntervalArg);

		/// <summary>
        /// Return a list of overlapping UpdateIntervals to the given update interval in ascending order (i.e. sorted by interval start)
	    /// </summary>
	    /// <param name="updateIntervalArg">the interval to compare to</param>
	    /// <returns>a (empty) list of update intervals</returns>
		IEnumerable GetOverlappingUpdateIntervals(IUpdateInterval updateIntervalArg);

        void RemoveUpdateInterval(IUpdateInterval updateIntervalArg);

        void RemoveAllUpdateIntervals();
    }
}
