/*
 * Keeps a weekly schedule as a pool of named day schedules plus one slot for each of the seven
 * weekdays. Each slot holds either the shared NoUpdatesDaySchedule sentinel or a schedule from the
 * pool. A schedule enters the pool through AddDaySchedule, which rejects reserved and duplicate
 * names, and only then may be assigned to a day. Day assignments go through the per-day properties
 * or SetEverydaySchedule, and all of them funnel into SetScheduleForDayOfWeek. The removal methods
 * reset affected slots before shrinking the pool, so the slot rule still holds afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace Evtenia.Management.Sddma
{
    public class ComplexSchedule : ValueObject, IComplexSchedule
    {
        /// <summary>
        /// Pool of schedules added through AddDaySchedule, kept in insertion order; that order is
        /// what DaySchedules yields and what GetObjectHash digests.
        /// </summary>
        private List<IDaySchedule> daySchedules;
        /// <summary>
        /// Holds one entry per weekday, created in the constructor and never added to or removed
        /// afterwards, so a lookup by any DayOfWeek finds a key.
        /// </summary>
        private Dictionary<DayOfWeek, IDaySchedule> dayOfWeekSchedules;

        public ComplexSchedule()
        {
            this.daySchedules = new List<IDaySchedule>();
            this.dayOfWeekSchedules = new Dictionary<DayOfWeek, IDaySchedule>();

            // Every day starts on the no-updates sentinel, so a new schedule has an empty pool and
            // no day refers to anything in it.
            this.dayOfWeekSchedules.Add(DayOfWeek.Monday, DaySchedule.NoUpdatesDaySchedule);
            this.dayOfWeekSchedules.Add(DayOfWeek.Tuesday, DaySchedule.NoUpdatesDaySchedule);
            this.dayOfWeekSchedules.Add(DayOfWeek.Wednesday, DaySchedule.NoUpdatesDaySchedule);
            this.dayOfWeekSchedules.Add(DayOfWeek.Thursday, DaySchedule.NoUpdatesDaySchedule);
            this.dayOfWeekSchedules.Add(DayOfWeek.Friday, DaySchedule.NoUpdatesDaySchedule);
            this.dayOfWeekSchedules.Add(DayOfWeek.Saturday, DaySchedule.NoUpdatesDaySchedule);
            this.dayOfWeekSchedules.Add(DayOfWeek.Sunday, DaySchedule.NoUpdatesDaySchedule);
        }

        /// <summary>
        /// Both known categories yield the same empty schedule; any other enum value fails the
        /// assertion and returns null, so callers passing an unexpected category receive null.
        /// </summary>
        public static ComplexSchedule CreateDefault(ScheduleCategory category)
        {
            if (category == ScheduleCategory.Supplements)
            {
                return new ComplexSchedule();
            }
            else if (category == ScheduleCategory.Programs)
            {
                return new ComplexSchedule();
            }
            else
            {
                Contract.Assert(false, String.Format(CultureInfo.InvariantCulture, "Unexpected enumeration value {0}.", category.ToString("g")));
                return null;
            }
        }

        /// <summary>
        /// Reads a day slot and checks that a non-sentinel value is still in the pool; the sentinel
        /// is exempt from that check.
        /// </summary>
        private IDaySchedule GetScheduleForDayOfWeek(DayOfWeek dayOfWeek)
        {
            Contract.Assert(this.dayOfWeekSchedules.ContainsKey(dayOfWeek));
            IDaySchedule daySchedule = this.dayOfWeekSchedules[dayOfWeek];

            if (!daySchedule.IsNoUpdatesDaySchedule)
            {
                Contract.Assert(this.daySchedules.Contains(daySchedule), String.Format(CultureInfo.InvariantCulture, "Unknown day schedule object appears to have been set for {0}.", dayOfWeek.ToString("g")));
            }

            Contract.Ensures(daySchedule != null);
            return daySchedule;
        }

        /// <summary>
        /// Sole writer of day slots: a real schedule must already be in the pool, so the required
        /// order is AddDaySchedule first, then assignment to a day; the sentinel can be assigned at
        /// any time.
        /// </summary>
        private void SetScheduleForDayOfWeek(DayOfWeek dayOfWeek, IDaySchedule daySchedule)
        {
            Contract.Requires(daySchedule != null);

            if (!daySchedule.IsNoUpdatesDaySchedule)
            {
                Contract.Requires(this.daySchedules.Contains(daySchedule), String.Format(CultureInfo.InvariantCulture, "Must call AddDaySchedule before setting it for {0}.", dayOfWeek.ToString("g")));
            }

            Contract.Assert(this.dayOfWeekSchedules.ContainsKey(dayOfWeek));
            this.dayOfWeekSchedules[dayOfWeek] = daySchedule;
        }

        #region IComplexSchedule Members

        /// <summary>
        /// Yields pool members lazily in insertion order through a non-generic enumerator; adding
        /// or removing schedules while a caller is still iterating makes the List enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable DaySchedules
        {
            get
            {
                foreach (IDaySchedule daySchedule in this.daySchedules)
                {
                    Contract.Ensures(daySchedule != null);
                    Contract.Ensures(DaySchedule.IsValidName(daySchedule.Name));

                    yield return daySchedule;
                }
            }
        }

        /// <summary>
        /// Names must be unique within the pool: adding a second, distinct object named "Weekdays"
        /// when one already exists throws DuplicateNameException, while adding the very same object
        /// again violates the precondition instead.
        /// </summary>
        public void AddDaySchedule(IDaySchedule dayScheduleArg)
        {
            Contract.Requires(dayScheduleArg != null);
            Contract.Requires(!this.daySchedules.Contains(dayScheduleArg), "Cannot add a schedule twice.");

            // Reserved names are checked before duplicates, so a reserved name produces
            // ArgumentException even when the pool is empty.
            if (DaySchedule.IsReservedName(dayScheduleArg.Name))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Cannot add a day schedule with the reserved name '{0}'.", dayScheduleArg.Name), "dayScheduleArg");
            }

            if (this.daySchedules.Exists(match => (match.Name == dayScheduleArg.Name)))
            {
                throw new DuplicateNameException(String.Format(CultureInfo.InvariantCulture, "A day schedule with the name '{0}' already exists in this schedule.", dayScheduleArg.Name));
            }

            this.daySchedules.Add(dayScheduleArg);
        }

        /// <summary>
        /// Day slots are matched by reference and reset before the pool removal; the reverse order
        /// would leave slots naming a schedule the pool no longer holds, which the getter asserts
        /// against. With schedule S on Monday and Friday, both revert to the sentinel and the other
        /// five days keep their schedules.
        /// </summary>
        public void RemoveDaySchedule(IDaySchedule dayScheduleArg)
        {
            Contract.Requires(dayScheduleArg != null);
            Contract.Requires(this.daySchedules.Contains(dayScheduleArg), "Cannot remove a schedule that has not been added using AddSchedule");

            foreach (DayOfWeek day in new DayOfWeek[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday })
            {
                IDaySchedule existing = this.GetScheduleForDayOfWeek(day);
                Contract.Assert(existing != null);

                if (Object.ReferenceEquals(existing, dayScheduleArg))
                {
                    this.SetScheduleForDayOfWeek(day, DaySchedule.NoUpdatesDaySchedule); // Clear day if being set to the doomed schedule
                }
            }

            this.daySchedules.Remove(dayScheduleArg);
        }

        /// <summary>
        /// Days are reset to the sentinel before the pool is cleared, leaving the same state a
        /// freshly constructed schedule has.
        /// </summary>
        public void RemoveAllDaySchedules()
        {
            this.SetEverydaySchedule(DaySchedule.NoUpdatesDaySchedule);
            this.daySchedules.Clear();
        }

        /// <summary>
        /// Assigns one schedule to all seven days through the checked setter, so a real schedule
        /// must already be in the pool.
        /// </summary>
        public void SetEverydaySchedule(IDaySchedule dayScheduleArg)
        {
            this.SetScheduleForDayOfWeek(DayOfWeek.Monday, dayScheduleArg);
            this.SetScheduleForDayOfWeek(DayOfWeek.Tuesday, dayScheduleArg);
            this.SetScheduleForDayOfWeek(DayOfWeek.Wednesday, dayScheduleArg);
            this.SetScheduleForDayOfWeek(DayOfWeek.Thursday, dayScheduleArg);
            this.SetScheduleForDayOfWeek(DayOfWeek.Friday, dayScheduleArg);
            this.SetScheduleForDayOfWeek(DayOfWeek.Saturday, dayScheduleArg);
            this.SetScheduleForDayOfWeek(DayOfWeek.Sunday, dayScheduleArg);
        }

        public IDaySchedule MondaySchedule
        {
            get
            {
                return this.GetScheduleForDayOfWeek(DayOfWeek.Monday);
            }
            set
            {
                this.SetScheduleForDayOfWeek(DayOfWeek.Monday, value);
            }
        }

        public IDaySchedule TuesdaySchedule
        {
            get
            {
                return this.GetScheduleForDayOfWeek(DayOfWeek.Tuesday);
            }
            set
            {
                this.SetScheduleForDayOfWeek(DayOfWeek.Tuesday, value);
            }
        }

        public IDaySchedule WednesdaySchedule
        {
            get
            {
                return this.GetScheduleForDayOfWeek(DayOfWeek.Wednesday);
            }
            set
            {
                this.SetScheduleForDayOfWeek(DayOfWeek.Wednesday, value);
            }
        }

        public IDaySchedule ThursdaySchedule
        {
            get
            {
                return this.GetScheduleForDayOfWeek(DayOfWeek.Thursday);
            }
            set
            {
                this.SetScheduleForDayOfWeek(DayOfWeek.Thursday, value);
            }
        }

        public IDaySchedule FridaySchedule
        {
            get
            {
                return this.GetScheduleForDayOfWeek(DayOfWeek.Friday);
            }
            set
            {
                this.SetScheduleForDayOfWeek(DayOfWeek.Friday, value);
            }
        }

        public IDaySchedule SaturdaySchedule
        {
            get
            {
                return this.GetScheduleForDayOfWeek(DayOfWeek.Saturday);
            }
            set
            {
                this.SetScheduleForDayOfWeek(DayOfWeek.Saturday, value);
            }
        }

        public IDaySchedule SundaySchedule
        {
            get
            {
                return this.GetScheduleForDayOfWeek(DayOfWeek.Sunday);
            }
            set
            {
                this.SetScheduleForDayOfWeek(DayOfWeek.Sunday, value);
            }
        }

        #endregion

        #region IHashableObject Members

        /// <summary>
        /// Each day contributes its numeric DayOfWeek value (Sunday 0, Monday 1) followed by its
        /// schedule. Then every pool member follows in insertion order, so pools that differ only
        /// in order feed different sequences.
        /// </summary>
        public override Hash GetObjectHash()
        {
            Hasher hasher = Hasher.Create();

            foreach (KeyValuePair<DayOfWeek, IDaySchedule> byDay in this.dayOfWeekSchedules)
            {
                Contract.Assert(byDay.Value != null);

                hasher.With((int)byDay.Key);
                hasher.With(byDay.Value);
            }

            foreach (IDaySchedule daySchedule in this.daySchedules)
            {
                Contract.Assert(daySchedule != null);

                hasher.With(daySchedule);
            }

            return hasher.Digest();
        }

        #endregion
   }
}
