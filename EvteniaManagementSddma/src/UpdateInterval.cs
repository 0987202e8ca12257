/*
 * Holds a daily update window, made of a start minute, a duration and a trigger period, all in
 * minutes within a 1440-minute day, plus an enabled flag. The property setters validate each value
 * and cross-check duration against trigger period, so the constructor must assign Duration before
 * TriggerPeriod. CreateDefault builds a whole-day window with a trigger period chosen by category.
 * GetObjectHash folds all four fields into the value-object hash.
 */
using System;
using System.Diagnostics.Contracts;
using System.Globalization;

namespace Evtenia.Management.Sddma
{
    public class UpdateInterval : ValueObject, IUpdateInterval
    {

        //Default trigger period when schedule category is supplements.
        public const int DefaultSupplementsTriggerPeriod = 10;
        //Default trigger period when schedule category is programs.
        public const int DefaultProgramsTriggerPeriod = 60;

        public const int MinTriggerPeriod = 5; // in minutes
        public const int MinStart = 0; //in minutes
        public const int MaxDuration = 1440; // in minutes
        /// <summary>
        /// 1440 - 5 = 1435. It refers to MinDuration, which is declared later; const evaluation
        /// allows that.
        /// </summary>
        public const int MaxStart = MaxDuration - MinDuration;
        public const int MinDuration = 5; // in minutes
        public const int MaxTriggerPeriod = MaxDuration;

        /// <summary>
        /// -1 marks a field that is not yet assigned. The Duration setter relies on triggerPeriod
        /// still being -1 during construction.
        /// </summary>
        private int start = -1; //in minutes
        private int duration = -1; //in minutes
        private int triggerPeriod = -1; //in minutes        
        private bool enabled = false;

        #region Construction

        public UpdateInterval(int start, int duration, int triggerPeriod)
        {
            Start = start;
            // Order matters. Duration is set while triggerPeriod is still -1, so its cross-check
            // is skipped. TriggerPeriod is then compared against a real duration; compared against
            // -1, it would reject every value.
            Duration = duration;
            TriggerPeriod = triggerPeriod;
            // The flag starts false from its initializer and is set only after all three setters
            // succeed. If a setter throws, no instance is produced.
            enabled = true;
        }

        public static UpdateInterval CreateDefault(ScheduleCategory category)
        {
            if (category == ScheduleCategory.Supplements)
            {
                // Covers the whole day: start 0 and duration 1440, so End is 1439, with a trigger
                // every 10 minutes.
                return new UpdateInterval(MinStart, MaxDuration, DefaultSupplementsTriggerPeriod);
            }
            else if (category == ScheduleCategory.Programs)
            {
                return new UpdateInterval(MinStart, MaxDuration, DefaultProgramsTriggerPeriod);
            }
            else
            {
                // Any other category trips the assertion, and if execution continues, the method
                // returns null.
                Contract.Assert(false, String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected enumeration value {0}.", category.ToString("g")));
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Specifies the start time within a day in minutes.
        /// </summary>
        public int Start
        {
            get
            {
                Contract.Requires(this.start >= UpdateInterval.MinStart && this.start <= UpdateInterval.MaxStart);
                return this.start;
            }

            set
            {
                // Start must fall on a whole hour. Values 0, 60, ..., 1380 pass. 90 fails here,
                // and 1440 passes this test but fails the MaxStart (1435) check below.
                if (value % UpdateInterval.DefaultProgramsTriggerPeriod != 0)
                {
                    throw new ArgumentException("Value must be a multiple of 60.", "value");
                }

                if (value < UpdateInterval.MinStart || value > UpdateInterval.MaxStart)
                {
                    throw new ArgumentOutOfRangeException("value", "Value is out of bounds.");
                }

                this.start = value;
            }
        }

        /// <summary>
        /// Specifies the end time within a day in minutes
        /// </summary>
        public int End
        {
            get
            {
                // Returns the inclusive last minute: start 60 with duration 120 gives End 179.
                return Start + Duration - 1;
            }
        }

        /// <summary>
        /// Specifies the duration in minutes
        /// </summary>
        public int Duration
        {
            get
            {
                Contract.Ensures(this.duration >= UpdateInterval.MinDuration && this.duration <= UpdateInterval.MaxDuration);
                return this.duration;
            }

            set
            {
                // Skipped while triggerPeriod is unset. After that, shrinking Duration below the
                // current trigger period throws, so TriggerPeriod has to be lowered first.
                if (this.triggerPeriod != -1 && value < this.triggerPeriod)
                {
                    throw new ArgumentException("Duration cannot be smaller than TriggerPeriod.");
                }
                // Together with the range check, this limits Duration to 60, 120, ..., 1440. A
                // value of 0 passes the modulo test but fails the minimum of 5.
                if (value % UpdateInterval.DefaultProgramsTriggerPeriod != 0)
                {
                    throw new ArgumentException("Value must be a multiple of 60.", "value");
                }

                if (value < UpdateInterval.MinDuration || value > UpdateInterval.MaxDuration)
                {
                    throw new ArgumentOutOfRangeException("value", "Value is out of bounds.");                    
                }

                this.duration = value;
            }
        }

        /// <summary>
        /// Specifies the trigger period in minutes
        /// </summary>
        public int TriggerPeriod
        {
            get
            {
                Contract.Ensures(this.triggerPeriod >= UpdateInterval.MinTriggerPeriod && this.triggerPeriod <= UpdateInterval.MaxTriggerPeriod);
                return this.triggerPeriod;
            }

            set
            {
                // Reject trigger periods outside the MinTriggerPeriod..MaxTriggerPeriod range.
                if (value < UpdateInterval.MinTriggerPeriod || value > UpdateInterval.MaxTriggerPeriod)
                {
                    throw new ArgumentOutOfRangeException("value", "Value is out of bounds.");
                }

                // Compared against the current duration. This check and the matching one in the
                // Duration setter keep TriggerPeriod <= Duration once both are set.
                if (value > this.duration )
                {
                    throw new ArgumentException("TriggerPeriod cannot be larger than Duration");
                }

                this.triggerPeriod = value;
            }
        }        

        #region Supplementary interval settings

        /// <summary>
        /// Boolean value is not part of the observable.  It merely helps the client to easily enable/disable as needed.
        /// </summary>
        public bool IsEnabled
        {
            get { return enabled; }
            set { this.enabled = value; }
        }

        #endregion


        /// <summary>
        /// Override of the IValueObject protocol
        /// </summary>
        /// <returns></returns>
        public override Hash GetObjectHash()
        {
            Hasher hasher = Hasher.Create();
            hasher.With(this.start);
            hasher.With(this.duration);
            hasher.With(this.triggerPeriod);
            // enabled is hashed, so toggling IsEnabled changes the hash even when the window
            // itself is unchanged.
            hasher.With(enabled);
            return hasher.Digest();
        }

    }
}
