/*
 * Creates day schedules and update intervals for schedule policies, refusing reserved names for
 * new day schedules.
 */
using System;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol;
using System.Security.Policy;

namespace Evtenia.Management.Sddma
{
    public class SchedulePolicyFactory : ISchedulePolicyFactory
    {
        public SchedulePolicyFactory()
        {
        }

        public IDaySchedule CreateDaySchedule(string nameArg)
        {
            Contract.Requires(!String.IsNullOrEmpty(nameArg));

            // A reserved name throws ArgumentException naming the parameter, before any
            // DaySchedule is built.
            if(DaySchedule.IsReservedName(nameArg))
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The name {0} is a reserved day schedule name.", nameArg), "nameArg");
            }
            
            return new DaySchedule(nameArg);
        }

        public IDaySchedule CreateNoUpdatesDaySchedule()
        {
            return DaySchedule.NoUpdatesDaySchedule;
        }

        public IUpdateInterval CreateUpdateInterval(int startArg, int stopArg, int triggerPeriodArg, bool enabledArg)
        {
            // The object initializer sets IsEnabled after the constructor runs. The factory itself
            // does no range checks on the start, stop or trigger period.
            return new UpdateInterval(startArg, stopArg, triggerPeriodArg) { IsEnabled = enabledArg };
        }
    }
}
