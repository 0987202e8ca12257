/*
 * COM-visible factory for named day schedules, a no-updates day schedule, and update intervals
 * built from start, stop, trigger period and an enabled flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("70B38720-D602-4924-ABAE-ACFC2C970DE2")]
    public interface ISchedulePolicyFactory
    {
        // schedules

        IDaySchedule CreateDaySchedule(string nameArg);
        
        IDaySchedule CreateNoUpdatesDaySchedule();
        
        IUpdateInterval CreateUpdateInterval(int startArg, int stopArg, int triggerPeriodArg, bool enabledArg);
    }
}
