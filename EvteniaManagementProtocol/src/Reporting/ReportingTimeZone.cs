namespace Evtenia.Management.Protocol.Reporting
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Mirrors a Windows TIME_ZONE_INFORMATION layout, split into the bias, the names and the two
    /// transition dates.
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("458A40A2-26D5-45ef-B61E-E0BA78C67132")]
    public interface ITimeZoneInformation
    {
        /// <summary>
        /// Day of the week that is considered to be the first day of the week. 
        /// This member can be one of the following values: - 0 : Sunday, 1 : Monday, 2 : Tuesday, 3 : Wednesday, 4 : Thursday, 5 : Friday, 6 : Saturday
        /// </summary>
        uint FirstDayOfTheWeek { get; set; }

        /// <summary>
        /// As in the Windows structure, Bias is the number of minutes added to local time to get
        /// UTC. For example, UTC-5 gives a bias of 300.
        /// </summary>
        int Bias { get; set; }

        string StandardName { get; set;}

        /// <param name="MonthArg">The month (1-12). DayOccurrenceWithinMonthAry array entry: Month to be considered the first month of the week. This value is 1 for January, 2 for February, and so on; 0 if unused.</param>
        /// <param name="DayOfTheWeekArg">The day of the week when the transition occurs (0-6). DayOfTheWeekAry array entry: Day of the week to be considered the first day of the week. This value is 0 for Sunday, 1 for Monday, and so on; 0 if unused.</param>
        /// <param name="DayOccurrenceWithinMonthArg">DayOccurrenceWithinMonth array entry: Which occurrence of DayOfTheWeekArg to consider the first day of the month. This value is 0 if unused; occurrence of the day of the week within the month (1-5, where 5 indicates the final occurrence during the month if that day of the week does not occur 5 times).</param>
        /// <param name="HourArg">1st element of a 2-element Hour array entry: The hour when the transition typically occurs (0-23).</param>
        /// <param name="MinuteArg">2nd element of a 2-element Minute array entry: The minute when the transition typically occurs (0-50).</param>
        void SetStandardDate(uint MonthArg, uint DayOfTheWeekArg, uint DayOccurrenceWithinMonthArg, uint HourArg, uint MinuteArg);

        /// <summary>
        /// Holds the transition into standard time. A Month of 0 means the zone has no daylight
        /// saving transition.
        /// </summary>
        ITimeZoneInformationDateTime StandardDate
        {
            get;
        }

        /// <summary>
        /// Added to Bias while standard time is in effect, and usually 0.
        /// </summary>
        int StandardBias { get; set; }

        string DaylightName { get; set; }

        /// <param name="MonthArg">The month (1-12). DayOccurrenceWithinMonthAry array entry: Month to be considered the first month of the week. This value is 1 for January, 2 for February, and so on; 0 if unused.</param>
        /// <param name="DayOfTheWeekArg">The day of the week when the transition occurs (0-6). DayOfTheWeekAry array entry: Day of the week to be considered the first day of the week. This value is 0 for Sunday, 1 for Monday, and so on; 0 if unused.</param>
        /// <param name="DayOccurrenceWithinMonthArg">DayOccurrenceWithinMonth array entry: Which occurrence of DayOfTheWeekArg to consider the first day of the month. This value is 0 if unused; occurrence of the day of the week within the month (1-5, where 5 indicates the final occurrence during the month if that day of the week does not occur 5 times).</param>
        /// <param name="HourArg">1st element of a 2-element Hour array entry: The hour when the transition typically occurs (0-23).</param>
        /// <param name="MinuteArg">2nd element of a 2-element Minute array entry: The minute when the transition typically occurs (0-50).</param>
        void SetDaylightDate(uint MonthArg, uint DayOfTheWeekArg, uint DayOccurrenceWithinMonthArg, uint HourArg, uint MinuteArg);

        /// <summary>
        /// Holds the transition into daylight time, with the same encoding as StandardDate. For
        /// example, Month 3, Day 0, DayOccurrenceWithinMonth 2 and Hour 2 means the second Sunday
        /// of March at 02:00.
        /// </summary>
        ITimeZoneInformationDateTime DaylightDate
        {
            get;
        }

        /// <summary>
        /// Added to Bias while daylight time is in effect. For example, -60 turns a bias of 300
        /// into 240.
        /// </summary>
        int DaylightBias { get; set; }
    }

    /// <summary>
    /// A read-only view of one transition rule. It is populated only through SetStandardDate or
    /// SetDaylightDate on the parent interface.
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("C1E120F1-A2A0-413e-82E6-B6B550FE013D")]
    public interface ITimeZoneInformationDateTime
    {
        /// <summary> The month (1-12).  DayOccurrenceWithinMonthAry array entry: Month to be considered the first month of the week. This value is 1 for January, 2 for February, and so on; 0 if unused.</summary>
        uint Month { get; }
        /// <summary> The day of the week when the transition occurs (0-6). DayOfTheWeekAry array entry: Day of the week to be considered the first day of the week. This value is 0 for Sunday, 1 for Monday, and so on; 0 if unused.</summary>
        uint Day { get; }
        /// <summary> DayOccurrenceWithinMonth  array entry: Which occurrence of DayOfTheWeekArg to consider the first day of the month. This value is 0 if unused; occurrence of the day of the week within the month (1-5, where 5 indicates the final occurrence during the month if that day of the week does not occur 5 times).</summary>
        uint DayOccurrenceWithinMonth { get; }
        /// <summary> 1st element of a 2-element Hour array entry: The hour when the transition typically occurs (0-23). </summary>
        uint Hour { get; }
        /// <summary> 2nd element of a 2-element Minute array entry: The minute when the transition typically occurs (0-50).</summary> 
        uint Minute { get; }
    }
}
