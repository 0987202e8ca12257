/*
 * Holds a server's update schedules per category: a simple and a complex schedule for each of
 * Supplements and Programs, plus a per-category flag saying whether the simple one is in use. The
 * three dictionaries are created once in the constructor and refilled in place by
 * InitializeSchedules, which both the constructor and Reset call. The getters and flag methods
 * expect one of these two categories, and GetObjectHash folds all three dictionaries into the
 * hash.
 */
using System.Collections.Generic;

namespace Evtenia.Management.Sddma
{
    public class SchedulePolicy : ServerPolicy, ISchedulePolicy
    {
        public SchedulePolicy(IServer server) : base(server, PolicyType.UpdateManagerSchedule)
        {
            Contract.Requires(server != null);

            simpleSchedules = new Dictionary<ScheduleCategory, ISimpleSchedule>();
            complexSchedules = new Dictionary<ScheduleCategory, IComplexSchedule>();
            simpleScheduleUseMap = new Dictionary<ScheduleCategory, bool>();
            InitializeSchedules();
        }

        public static SchedulePolicy CreateDefault(IServer server)
        {
            Contract.Requires(server != null);
            
            return new SchedulePolicy(server);
        }

        private void InitializeSchedules()
        {
            // Clearing first lets Reset refill the existing dictionaries; otherwise Add would
            // throw ArgumentException on a key already present.
            simpleSchedules.Clear();
            simpleSchedules.Add(ScheduleCategory.Supplements, SimpleSchedule.CreateDefault(ScheduleCategory.Supplements));
            simpleSchedules.Add(ScheduleCategory.Programs, SimpleSchedule.CreateDefault(ScheduleCategory.Programs));

            complexSchedules.Clear();
            complexSchedules.Add(ScheduleCategory.Supplements, ComplexSchedule.CreateDefault(ScheduleCategory.Supplements));
            complexSchedules.Add(ScheduleCategory.Programs, ComplexSchedule.CreateDefault(ScheduleCategory.Programs));

            simpleScheduleUseMap.Clear();
            // By default both categories use the simple schedule.
            simpleScheduleUseMap.Add(ScheduleCategory.Supplements, true);
            simpleScheduleUseMap.Add(ScheduleCategory.Programs, true);
        }

        public ISimpleSchedule GetSimpleSchedule(ScheduleCategory categoryArg)
        {
            // For a category outside the two keys, the indexer below would throw
            // KeyNotFoundException.
            Contract.Assert(simpleSchedules.ContainsKey(categoryArg));
            ISimpleSchedule result = simpleSchedules[categoryArg];
            Contract.Ensures(result != null);

            return result;
        }

        public IComplexSchedule GetComplexSchedule(ScheduleCategory categoryArg)
        {
            Contract.Assert(complexSchedules.ContainsKey(categoryArg));
            IComplexSchedule result = complexSchedules[categoryArg];
            Contract.Ensures(result != null);

            return result;
        }

        public void UseSimpleSchedule(ScheduleCategory categoryArg, bool useSimpleArg)
        {
            Contract.Assert(simpleScheduleUseMap.ContainsKey(categoryArg));
            // Only the flag changes and both stored schedules are kept, so switching back brings
            // the earlier simple schedule into use again.
            simpleScheduleUseMap[categoryArg] = useSimpleArg;
        }

        public bool IsSimpleScheduleInUse(ScheduleCategory categoryArg)
        {
            Contract.Assert(simpleScheduleUseMap.ContainsKey(categoryArg));
            return simpleScheduleUseMap[categoryArg];
        }

        public override void Reset()
        {
            InitializeSchedules();
            RegenerateRevisionId();
        }

        public override Hash GetObjectHash()
        {
            Hasher hasher = Hasher.Create();

            // Each entry adds its key as an int followed by its value, across simple schedules,
            // then complex schedules, then the flags, so toggling a flag alone changes the hash.
            foreach(var scheduleObjectPair in simpleSchedules)
            {
                hasher.With((int)scheduleObjectPair.Key);
                hasher.With(scheduleObjectPair.Value);
            }

            foreach(var scheduleObjectPair in complexSchedules)
            {
                hasher.With((int)scheduleObjectPair.Key);
                hasher.With(scheduleObjectPair.Value);
            }

            foreach(var scheduleObjectPair in simpleScheduleUseMap)
            {
                hasher.With((int)scheduleObjectPair.Key);
                hasher.With(scheduleObjectPair.Value);
            }
            

            return Hasher.Combine(hasher.Digest(), base.GetObjectHash());
        }

        private Dictionary<ScheduleCategory, ISimpleSchedule> simpleSchedules;
        private Dictionary<ScheduleCategory, IComplexSchedule> complexSchedules;
        private Dictionary<ScheduleCategory, bool> simpleScheduleUseMap;
    }
}
