/*
 * Converts schedule settings in both directions between a SchedulePolicy domain object and the
 * parsed schedule configuration tree. The policy has two categories, Programs and Supplements.
 * Each category holds a simple schedule, a complex schedule and a selector that says which of the
 * two is in use. UpdateObjectFromData resets the policy, passes each category's simple and complex
 * parts through UpdateSimpleSchedule and UpdateComplexSchedule, and records the selectors last.
 * UpdateDataFromObject builds new parsed category nodes and fills them through
 * UpdateParsedSimpleSchedule and UpdateParsedComplexSchedule. In the parsed form weekdays refer to
 * day schedules by name, while in the domain form they hold object references, so the complex
 * conversions translate between the two.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Evtenia.Management.DomainInfrastructure;

using ParsedScheduleConfiguration=Evtenia.Management.Protocol.Parser.ScheduleConfiguration;
using ParsedSimpleSchedule=Evtenia.Management.Protocol.Parser.SimpleSchedule;
using ParsedComplexSchedule=Evtenia.Management.Protocol.Parser.ComplexSchedule;
using ParsedCategorySchedule=Evtenia.Management.Protocol.Parser.CategorySchedule;
using ParsedScheduleComplexity=Evtenia.Management.Protocol.Parser.ScheduleComplexity;
using ParsedScheduleComplexitySelector=Evtenia.Management.Protocol.Parser.ScheduleComplexitySelector;
using ParsedWeekSchedule=Evtenia.Management.Protocol.Parser.WeekSchedule;
using ParsedDayOfWeekSchedule=Evtenia.Management.Protocol.Parser.DayOfWeekSchedule;
using ParsedDaySchedule=Evtenia.Management.Protocol.Parser.DaySchedule;
using ParsedUpdateInterval=Evtenia.Management.Protocol.Parser.UpdateInterval;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Provides methods to update a <see cref="SchedulePolicy"/> domain class object from the <see
    /// cref="ParsedScheduleConfiguration"/> class representation of the schedule in xml, and the inverse.
    /// </summary>
    [CLSCompliant(false)]
    public class SchedulePolicyObjectUpdater: IObjectUpdater<SchedulePolicy, ParsedScheduleConfiguration>
    {
        /// <summary>
        /// Copies only the trigger period into the parsed simple schedule. Start and duration are
        /// not written, because a simple schedule's interval is asserted to begin at MinStart and
        /// last MaxDuration, so they add no information. parsedSchedule is not checked here; the
        /// callers create it just before the call.
        /// </summary>
        private static void UpdateParsedSimpleSchedule(ParsedSimpleSchedule parsedSchedule, ISimpleSchedule schedule)
        {
            Contract.Assert(schedule != null);
            Contract.Assert(schedule.UpdateInterval != null);
            Contract.Assert(
                schedule.UpdateInterval.Start == UpdateInterval.MinStart, String.Format(
                    CultureInfo.InvariantCulture, 
                    "A simple schedule update interval must start at {0}, not {1}.",
                    UpdateInterval.MinStart,
                    schedule.UpdateInterval.Start
                    ));
            Contract.Assert(
                schedule.UpdateInterval.Duration == UpdateInterval.MaxDuration, String.Format(
                    CultureInfo.InvariantCulture, 
                    "A simple schedule update interval must have the duration {0}, not {1}.",
                    UpdateInterval.MaxDuration,
                    schedule.UpdateInterval.Duration
                    ));

            // This single field is all that UpdateSimpleSchedule reads back, so the two methods
            // round-trip exactly this value.
            parsedSchedule.triggerPeriod = schedule.UpdateInterval.TriggerPeriod;
        }
 
        /// <summary>
        /// Rebuilds the parsed week and the day-schedule list from scratch, replacing whatever
        /// parsedSchedule held. A weekday refers to a day schedule by its Name. A weekday whose
        /// schedule is the no-updates day schedule gets a null reference, and UpdateComplexSchedule
        /// then skips assigning that weekday.
        /// </summary>
        private static void UpdateParsedComplexSchedule(ParsedComplexSchedule parsedSchedule, IComplexSchedule schedule)
        {
            // Create an empty parsed week schedule.
            parsedSchedule.week = new ParsedWeekSchedule();
            // All seven day nodes are created even when their reference will be null. The parsed
            // week therefore always contains every weekday, which UpdateComplexSchedule requires
            // to be non-null.
            parsedSchedule.week.mon = new ParsedDayOfWeekSchedule();
            parsedSchedule.week.tue = new ParsedDayOfWeekSchedule();
            parsedSchedule.week.wed = new ParsedDayOfWeekSchedule();
            parsedSchedule.week.thu = new ParsedDayOfWeekSchedule();
            parsedSchedule.week.fri = new ParsedDayOfWeekSchedule();
            parsedSchedule.week.sat = new ParsedDayOfWeekSchedule();
            parsedSchedule.week.sun = new ParsedDayOfWeekSchedule();

            // Update the week schedule.
            parsedSchedule.week.mon.daySchedule = schedule.MondaySchedule.IsNoUpdatesDaySchedule ? 
                null : schedule.MondaySchedule.Name;
            parsedSchedule.week.tue.daySchedule = schedule.TuesdaySchedule.IsNoUpdatesDaySchedule ?
                null : schedule.TuesdaySchedule.Name;
            parsedSchedule.week.wed.daySchedule = schedule.WednesdaySchedule.IsNoUpdatesDaySchedule ?
                null : schedule.WednesdaySchedule.Name;
            parsedSchedule.week.thu.daySchedule = schedule.ThursdaySchedule.IsNoUpdatesDaySchedule ?
                null : schedule.ThursdaySchedule.Name;
            parsedSchedule.week.fri.daySchedule = schedule.FridaySchedule.IsNoUpdatesDaySchedule ?
                null : schedule.FridaySchedule.Name;
            parsedSchedule.week.sat.daySchedule = schedule.SaturdaySchedule.IsNoUpdatesDaySchedule ?
                null : schedule.SaturdaySchedule.Name;
            parsedSchedule.week.sun.daySchedule = schedule.SundaySchedule.IsNoUpdatesDaySchedule ?
                null : schedule.SundaySchedule.Name;

            // Collect all schedules in a list.
            List<ParsedDaySchedule> daySchedules = new List<ParsedDaySchedule>();

            Contract.Assert(schedule.DaySchedules != null);
            // Every day schedule in DaySchedules is written, including any that no weekday
            // references. Its parsed id is its Name, the same string the weekday references above
            // use.
            foreach (IDaySchedule dayScheduleValue in schedule.DaySchedules)
            {
                Contract.Assert(dayScheduleValue != null); 
                List<ParsedUpdateInterval> updateIntervals = new List<ParsedUpdateInterval>();

                Contract.Assert(dayScheduleValue.UpdateIntervals != null);
                foreach (IUpdateInterval updateIntervalValue in dayScheduleValue.UpdateIntervals)
                {
                    Contract.Assert(updateIntervalValue != null); 
                    // Disabled intervals are skipped. UpdateComplexSchedule gives every day
                    // schedule it builds a leading disabled default interval. If that interval
                    // were written out, it would be read back as an ordinary interval alongside a
                    // newly added disabled one.
                    if (!updateIntervalValue.IsEnabled) continue;
                    ParsedUpdateInterval updateInterval = new ParsedUpdateInterval();
                    // Values are copied unchanged. UpdateComplexSchedule passes the same three
                    // values, in this order, to the UpdateInterval constructor.
                    updateInterval.startMinute = updateIntervalValue.Start;
                    updateInterval.duration = updateIntervalValue.Duration;
                    updateInterval.triggerPeriod = updateIntervalValue.TriggerPeriod;
                    updateIntervals.Add(updateInterval);
                }

                ParsedDaySchedule daySchedule = new ParsedDaySchedule();
                daySchedule.id = dayScheduleValue.Name;
                // A day schedule whose intervals are all disabled yields an empty array, not null.
                daySchedule.interval = updateIntervals.ToArray();
                daySchedules.Add(daySchedule);
            }

            // The array keeps the order of DaySchedules, so a round trip preserves the order of
            // the day schedules.
            parsedSchedule.daySchedule = daySchedules.ToArray();
        }

        /// <summary>
        /// Only the trigger period is applied; the domain schedule keeps its own start and
        /// duration. This mirrors UpdateParsedSimpleSchedule, which writes only the trigger period.
        /// </summary>
        private static void UpdateSimpleSchedule(ISimpleSchedule schedule, ParsedSimpleSchedule parsedSchedule)
        {
            Contract.Requires(schedule != null);
            Contract.Requires(schedule.UpdateInterval != null); 
            Contract.Requires(parsedSchedule != null); 
            schedule.ChangeUpdateIntervalTriggerPeriod(parsedSchedule.triggerPeriod);
        }

        /// <summary>
        /// Replaces all day schedules of the complex schedule with those from the parsed data, then
        /// points the weekdays at them by id. scheduleCategory chooses the defaults for the
        /// disabled interval that starts each day schedule. The weekday assignments must come after
        /// the loop, because they look up day schedules in the dictionary the loop fills.
        /// </summary>
        private static void UpdateComplexSchedule(
            IComplexSchedule schedule, ParsedComplexSchedule parsedSchedule, ScheduleCategory scheduleCategory)
        {
            Contract.Requires(schedule != null); 
            Contract.Requires(parsedSchedule != null); 
            Contract.Requires(parsedSchedule.week != null); 
            Contract.Requires(parsedSchedule.week.mon != null); 
            Contract.Requires(parsedSchedule.week.tue != null); 
            Contract.Requires(parsedSchedule.week.wed != null); 
            Contract.Requires(parsedSchedule.week.thu != null); 
            Contract.Requires(parsedSchedule.week.fri != null); 
            Contract.Requires(parsedSchedule.week.sat != null); 
            Contract.Requires(parsedSchedule.week.sun != null); 

            // Remove all day schedules.
            schedule.RemoveAllDaySchedules();

            // Add all day schedules.
            Dictionary<string, DaySchedule> dayScheduleDictionary = new Dictionary<string, DaySchedule>();
            // A missing daySchedule array counts as empty, which leaves the complex schedule with
            // no day schedules.
            ParsedDaySchedule[] dayScheduleArray = parsedSchedule.daySchedule ?? new ParsedDaySchedule[0];

            foreach (ParsedDaySchedule parsedDaySchedule in dayScheduleArray)
            {
                Contract.Assert(parsedDaySchedule != null); 
                // The parsed id becomes the Name that the dictionary and the weekday references
                // use.
                DaySchedule daySchedule = new DaySchedule(parsedDaySchedule.id);

                // All day schedules must, per definition, have a disabled update interval as the first update
                // interval.
                UpdateInterval noUpdatesInterval = UpdateInterval.CreateDefault(scheduleCategory);
                // A new default interval is created for each day schedule, so no two day schedules
                // share an interval object.
                noUpdatesInterval.IsEnabled = false;
                daySchedule.AddUpdateInterval(noUpdatesInterval);

                // A missing interval array gives a day schedule that holds only the leading
                // disabled interval.
                ParsedUpdateInterval[] parsedUpdateIntervals = parsedDaySchedule.interval ?? new ParsedUpdateInterval[0];

                foreach (ParsedUpdateInterval parsedUpdateInterval in parsedUpdateIntervals)
                {
                    Contract.Assert(parsedUpdateInterval != null); 
                    daySchedule.AddUpdateInterval(
                        new UpdateInterval(
                            parsedUpdateInterval.startMinute,
                            parsedUpdateInterval.duration,
                            parsedUpdateInterval.triggerPeriod
                            ));
                }
                schedule.AddDaySchedule(daySchedule);
                // Ids must be unique because weekdays resolve their schedules by id. A repeated id
                // also makes Dictionary.Add throw ArgumentException on the next line.
                Contract.Assert(!dayScheduleDictionary.ContainsKey(daySchedule.Name), "The 'id' attribute on the daySchedule tag must be unique");
                dayScheduleDictionary.Add(daySchedule.Name, daySchedule);
            }

            // Add day schedules to the different positions in the week.
            if (parsedSchedule.week.mon.daySchedule != null)
            {
                // A null reference leaves the weekday unassigned, which reads back the no-updates
                // case. A non-null reference must be a non-empty id defined in the daySchedule
                // list; otherwise the dictionary indexer throws KeyNotFoundException.
                Contract.Assert(parsedSchedule.week.mon.daySchedule.Length > 0);
                Contract.Assert(dayScheduleDictionary.ContainsKey(parsedSchedule.week.mon.daySchedule));
                // The weekday receives the same DaySchedule instance that was added to the
                // schedule. Weekdays that name the same id, for example mon and tue both set to
                // "A", share one object.
                schedule.MondaySchedule = dayScheduleDictionary[parsedSchedule.week.mon.daySchedule]; 
            }
            if (parsedSchedule.week.tue.daySchedule != null)
            {
                Contract.Assert(parsedSchedule.week.tue.daySchedule.Length > 0);
                Contract.Assert(dayScheduleDictionary.ContainsKey(parsedSchedule.week.tue.daySchedule));
                schedule.TuesdaySchedule = dayScheduleDictionary[parsedSchedule.week.tue.daySchedule]; 
            }
            if (parsedSchedule.week.wed.daySchedule != null)
            {
                Contract.Assert(parsedSchedule.week.wed.daySchedule.Length > 0);
                Contract.Assert(dayScheduleDictionary.ContainsKey(parsedSchedule.week.wed.daySchedule));
                schedule.WednesdaySchedule = dayScheduleDictionary[parsedSchedule.week.wed.daySchedule]; 
            }
            if (parsedSchedule.week.thu.daySchedule != null)
            {
                Contract.Assert(parsedSchedule.week.thu.daySchedule.Length > 0);
                Contract.Assert(dayScheduleDictionary.ContainsKey(parsedSchedule.week.thu.daySchedule));
                schedule.ThursdaySchedule = dayScheduleDictionary[parsedSchedule.week.thu.daySchedule]; 
            }
            if (parsedSchedule.week.fri.daySchedule != null)
            {
                Contract.Assert(parsedSchedule.week.fri.daySchedule.Length > 0);
                Contract.Assert(dayScheduleDictionary.ContainsKey(parsedSchedule.week.fri.daySchedule));
                schedule.FridaySchedule = dayScheduleDictionary[parsedSchedule.week.fri.daySchedule]; 
            }
            if (parsedSchedule.week.sat.daySchedule != null)
            {
                Contract.Assert(parsedSchedule.week.sat.daySchedule.Length > 0);
                Contract.Assert(dayScheduleDictionary.ContainsKey(parsedSchedule.week.sat.daySchedule));
                schedule.SaturdaySchedule = dayScheduleDictionary[parsedSchedule.week.sat.daySchedule]; 
            }
            if (parsedSchedule.week.sun.daySchedule != null)
            {
                Contract.Assert(parsedSchedule.week.sun.daySchedule.Length > 0);
                Contract.Assert(dayScheduleDictionary.ContainsKey(parsedSchedule.week.sun.daySchedule));
                schedule.SundaySchedule = dayScheduleDictionary[parsedSchedule.week.sun.daySchedule]; 
            }
        }

        /// <summary>
        /// Set the value of the domain object based on the parsed data.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void UpdateObjectFromData(SchedulePolicy domainObject, ParsedScheduleConfiguration data)
        {
            // Both categories must arrive fully populated, with selector, simple and complex
            // parts. UpdateDataFromObject always produces data of that shape.
            Contract.Requires(domainObject != null); 
            Contract.Requires(data != null); 
            Contract.Requires(data.programs != null); 
            Contract.Requires(data.programs.select != null); 
            Contract.Requires(data.programs.simple != null); 
            Contract.Requires(data.programs.complex != null);
            Contract.Requires(data.supplements != null); 
            Contract.Requires(data.supplements.select != null); 
            Contract.Requires(data.supplements.simple != null); 
            Contract.Requires(data.supplements.complex != null);

            domainObject.Reset();

            // Supplements are processed before Programs. In each category only the simple
            // schedule's trigger period is taken from the data, while the complex schedule is
            // rebuilt completely.
            ISimpleSchedule simpleSupplementsSchedule = 
                domainObject.GetSimpleSchedule(ScheduleCategory.Supplements);
            Contract.Assert(simpleSupplementsSchedule != null);
            UpdateSimpleSchedule(simpleSupplementsSchedule, data.supplements.simple);

            IComplexSchedule complexSupplementsSchedule =
                domainObject.GetComplexSchedule(ScheduleCategory.Supplements);
            Contract.Assert(complexSupplementsSchedule != null);
            UpdateComplexSchedule(
                complexSupplementsSchedule, data.supplements.complex, ScheduleCategory.Supplements);

            ISimpleSchedule simpleProgramsSchedule = 
                domainObject.GetSimpleSchedule(ScheduleCategory.Programs);
            Contract.Assert(simpleProgramsSchedule != null);
            UpdateSimpleSchedule(simpleProgramsSchedule, data.programs.simple);

            IComplexSchedule complexProgramsSchedule =
                domainObject.GetComplexSchedule(ScheduleCategory.Programs);
            Contract.Assert(complexProgramsSchedule != null);
            UpdateComplexSchedule(
                complexProgramsSchedule, data.programs.complex, ScheduleCategory.Programs);

            // Remember which type of schedule that was used before.
            domainObject.UseSimpleSchedule(
                ScheduleCategory.Programs, data.programs.select.type == ParsedScheduleComplexity.simple);
            // The selector has two outcomes: simple passes true, and any other type, such as
            // complex, passes false.
            domainObject.UseSimpleSchedule(
                ScheduleCategory.Supplements, data.supplements.select.type == ParsedScheduleComplexity.simple);
        }

        /// <summary>
        /// Update the parsed data according to the values in the domain object.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void UpdateDataFromObject(ParsedScheduleConfiguration data, SchedulePolicy domainObject)
        {
            // Replaces data.supplements and data.programs with new nodes rather than editing the
            // existing ones, so anything else in those nodes is lost. Both the simple and the
            // complex part are written for each category, whichever one is selected.
            Contract.Requires(data != null); 
            Contract.Requires(domainObject != null); 

            data.supplements = new ParsedCategorySchedule();
            data.supplements.select = new ParsedScheduleComplexitySelector();
            // The selector is derived from the policy, so it matches what UpdateObjectFromData
            // passes to UseSimpleSchedule when reading.
            data.supplements.select.type = domainObject.IsSimpleScheduleInUse(ScheduleCategory.Supplements)
                ? ParsedScheduleComplexity.simple
                : ParsedScheduleComplexity.complex;

            ISimpleSchedule simpleSupplementsSchedule = 
                domainObject.GetSimpleSchedule(ScheduleCategory.Supplements);
            Contract.Assert(simpleSupplementsSchedule != null);
            // The parsed node is created here because UpdateParsedSimpleSchedule writes into it
            // without allocating it.
            data.supplements.simple = new ParsedSimpleSchedule();
            UpdateParsedSimpleSchedule(data.supplements.simple, simpleSupplementsSchedule);

            IComplexSchedule complexSupplementsSchedule =
                domainObject.GetComplexSchedule(ScheduleCategory.Supplements);
            Contract.Assert(complexSupplementsSchedule != null);
            // UpdateParsedComplexSchedule fills week and daySchedule on this new node itself.
            data.supplements.complex = new ParsedComplexSchedule();
            UpdateParsedComplexSchedule(data.supplements.complex, complexSupplementsSchedule);

            data.programs = new ParsedCategorySchedule();
            data.programs.select = new ParsedScheduleComplexitySelector();
            data.programs.select.type = domainObject.IsSimpleScheduleInUse(ScheduleCategory.Programs)
                ? ParsedScheduleComplexity.simple
                : ParsedScheduleComplexity.complex;

            ISimpleSchedule simpleProgramsSchedule = 
                domainObject.GetSimpleSchedule(ScheduleCategory.Programs);
            Contract.Assert(simpleProgramsSchedule != null);
            data.programs.simple = new ParsedSimpleSchedule();
            UpdateParsedSimpleSchedule(data.programs.simple, simpleProgramsSchedule);

            IComplexSchedule complexProgramsSchedule =
                domainObject.GetComplexSchedule(ScheduleCategory.Programs);
            Contract.Assert(complexProgramsSchedule != null);
            data.programs.complex = new ParsedComplexSchedule();
            UpdateParsedComplexSchedule(data.programs.complex, complexProgramsSchedule);
        }
    }
}
