/*
 * Defines the COM-visible enumerations used by the reporting interfaces. Most members take their
 * value from the matching member of a Parser.Reporting enumeration, so a value cast between the
 * two types keeps its number. ReportType instead spells out numbers that line up with
 * Parser.Reporting.reportType. LocationType and RankFilterType add members that the parser
 * enumerations lack.
 */
namespace Evtenia.Management.Protocol.Reporting
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Type of reports
    /// </summary>
    [ComVisibleAttribute(true), 
    Guid("AB764487-42A4-4f6b-ADF4-102EB8ADA61D")]
    public enum ReportType
    {
        /// <summary>
        /// Unnumbered members count up from 0, giving AlertsByItemName 0 through AlertHistory 3,
        /// the same ordinals as Parser.Reporting.reportType.
        /// </summary>
        AlertsByItemName,
        AlertsPerLocation,
        AlertsByTime,
        AlertHistory,
        /// <summary>
        /// EventsPerUser is listed fifth but fixed at 8, the position it holds last in
        /// Parser.Reporting.reportType.
        /// </summary>
        EventsPerUser = 8,
        /// <summary>
        /// Setting 4 here makes the next three members 5, 6 and 7. Without it
        /// PolicyNonComplianceByTime would follow EventsPerUser as 9, and every later member would
        /// move off its parser value.
        /// </summary>
        PolicyNonComplianceByTime = 4,
        ProtectionByTime,
        UpdateHierarchy,
        Summary
    }

    /// <summary>
    /// Group By type of report
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("C89345C3-AC35-410d-806D-21FB79AA3D78")]
    public enum GroupByType
    {
        /// <summary>
        /// Each member is tied to the parser member rather than to a literal, so the two
        /// enumerations stay numerically equal.
        /// </summary>
        Group = Parser.Reporting.groupByType.Group,

        Computer = Parser.Reporting.groupByType.Computer
    };


    /// <summary>
    /// Type of reporting interval
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("C5097B25-39EF-404b-9858-8B6B05D7D35F")]
    public enum IntervalType
    {
        Hour = Parser.Reporting.intervalType.Hour,

        Day = Parser.Reporting.intervalType.Day,

        Week = Parser.Reporting.intervalType.Week,

        Month = Parser.Reporting.intervalType.Month
    }

    /// <summary>
    /// Type of location of computers
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("1D517A17-CA7F-4b9a-A1E2-94BEA8DFCA6B")]
    public enum LocationType
    {
        AllComputers = Parser.Reporting.locationType.AllComputers,
        OtherComputers = Parser.Reporting.locationType.OtherComputers,
        /// <summary>
        /// NamedGroup becomes 2 and NamedComputer 3, counting on from OtherComputers (1);
        /// Parser.Reporting.locationType has no member for either.
        /// </summary>
        NamedGroup,
        NamedComputer
    }

    /// <summary>
    /// Type of numeric values in the report
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("07E53479-9344-41a8-B6D3-F9687074DB33")]
    public enum NumericType
    {
        Numbers = Parser.Reporting.numericTypeType.Numbers,

        Percentages = Parser.Reporting.numericTypeType.Percentages
    }


    /// <summary>
    /// Type of rank filter
    /// </summary> 
    [ComVisibleAttribute(true), 
    Guid("96C6CA42-9388-43f5-B1BA-79F6FD2CF326")]
    public enum RankFilterType
    {
        TopN = Parser.Reporting.rankFilterType.TopN,

        Threshold = Parser.Reporting.rankFilterType.Threshold,

        /// <summary>
        /// NoFilter becomes 2, one past Threshold (1), and has no counterpart in
        /// Parser.Reporting.rankFilterType.
        /// </summary>
        NoFilter
    }

    /// <summary>
    /// Period over which data is summarised
    /// </summary>
    [ComVisibleAttribute(true),
    Guid("9123251C-E0B4-4b0f-9D75-8F5344034EA2")]
    public enum ReportingPeriodType
    {
        Yesterday = Parser.Reporting.periodType.Yesterday,

        Today = Parser.Reporting.periodType.Today,

        ThisYear = Parser.Reporting.periodType.ThisYear,

        ThisWeek = Parser.Reporting.periodType.ThisWeek,

        ThisMonth = Parser.Reporting.periodType.ThisMonth,

        LastYear = Parser.Reporting.periodType.LastYear,

        LastWeek = Parser.Reporting.periodType.LastWeek,

        Last2Months = Parser.Reporting.periodType.Last2Months,

        Last3Months = Parser.Reporting.periodType.Last3Months,

        Last6Months = Parser.Reporting.periodType.Last6Months,

        LastMonth = Parser.Reporting.periodType.LastMonth,

        /// <summary>
        /// Last4Months sits after LastMonth, as in Parser.Reporting.periodType, and takes the value
        /// 11 from it.
        /// </summary>
        Last4Months = Parser.Reporting.periodType.Last4Months,

        Custom = Parser.Reporting.periodType.Custom
    }

    /// <summary>
    /// How the data in the report is sorted
    /// </summary>
    [ComVisibleAttribute(true),
    Guid("83014DD1-1BF7-408b-A9B9-80F390798E43")]
    public enum SortType
    {
        AlertName = Parser.Reporting.sortType.AlertName,

        ComputerName = Parser.Reporting.sortType.ComputerName,

        GroupName = Parser.Reporting.sortType.GroupName,

        UserName = Parser.Reporting.sortType.UserName,

        DateAndTime = Parser.Reporting.sortType.DateAndTime,

        NumberOfItems = Parser.Reporting.sortType.NumberOfItems,

        Location = Parser.Reporting.sortType.Location
    }
}
