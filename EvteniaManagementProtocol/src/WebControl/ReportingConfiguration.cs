namespace Evtenia.Management.Protocol.WebControl
{
    /// <summary>
    /// Values are pinned explicitly: proceeded is 4 and not 3, so each value must match what the
    /// event data carries.
    /// </summary>
    public enum EventAction
    {
        unknown,
        blocked,
        warned,
        proceeded = 4
    }
    /// <summary>
    /// As with EventAction, blocklist is pinned to 4, leaving 3 unassigned.
    /// </summary>
    public enum EventReason
    {
        unknown,
        risk,
        category,
        blocklist = 4
    }
    public enum EventSubType
    {
        unknown,
        webFiltering,
        webControl
    }
}

namespace Evtenia.Management.Protocol.Reporting
{
    using System;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Type defining the COM interface to report configuration
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("883A72AA-F077-4744-A8DA-B7094F3386B2")]
    public interface IReportingConfiguration
    {
        /// <summary>
        /// FromXml and ToXml take and return raw bytes rather than strings, so the XML encoding
        /// travels inside the byte array.
        /// </summary>
        void FromXml(byte[] xmlArg);

        byte[] ToXml();

        /// <summary>
        /// Type of report (and template used)
        /// </summary>
        ReportType ReportType { get; set; }

        /// <summary>
        /// Period over which the report will summarise data
        /// </summary>
        void setReportingPeriodTimes(DateTime startTimeArg, DateTime endTimeArg);

        /// <summary>
        /// Calendar period over which the report will summarise data
        /// </summary>
        ReportingPeriodType ReportingPeriodType { get; set; }

        /// <summary>
        /// Start time of period over which the report will summarise data
        /// </summary>
        DateTime ReportingPeriodStarttime
        {
            get;
        }

        /// <summary>
        /// End time of period over which the report will summarise data
        /// </summary>
        DateTime ReportingPeriodEndtime
        {
            get;
        }

        /// <summary>
        /// Interval among the data points
        /// </summary>
        IntervalType IntervalType { get; set; }

        /// <summary>
        /// Sorting order of the data within axes in the report
        /// </summary>
        SortType SortBy { get; set; }

        /// <summary>
        /// Type of numeric values in the report
        /// </summary>
        NumericType NumericType { get; set; }

        /// <summary>
        /// Location of computers to report on
        /// </summary>
        LocationType LocationType { get; set; }

        /// <summary>
        /// Name of group / computer (currently only applicable to events per user report)
        /// </summary>
        string LocationName { get; }

        /// <summary>
        /// Set the name of the group that the report is to apply to 
        /// (currently only applicable to events per user report)
        /// </summary>
        string LocationNamedGroup { set; }

        /// <summary>
        /// Set the name of the computer that the report is to apply to 
        /// (currently only applicable to events per user report)
        /// </summary>
        string LocationNamedComputer { set; }

        /// <summary>
        /// Whether data displayed against group or computer entities
        /// </summary>
        GroupByType GroupBy { get; set; }

        /// <summary>
        /// String that filters for producing alerts data reports
        /// </summary>
        string AlertsLike { get; set; }

        /// <summary>
        /// Type of filter on number of data entities in the report
        /// </summary>
        RankFilterType RankFilterType { get; }

        /// <summary>
        /// RankFilterType = TopN: the value of 'n' (>0)
        /// RankFilterType = Threshold: the value of threshold (>=0)
        /// RankFilterType = NoFilter: Don't care
        /// </summary>
        uint RankFilterValue { get; }

        /// <summary>
        /// Sets the filter type and its value together, because the meaning of the value depends on
        /// the type. TopN needs a value above 0, and Threshold accepts a value of 0 or more.
        /// </summary>
        void setRankFilter(RankFilterType rankFilterTypeArg, uint valueArg);

        /// <summary>
        /// The threat types data report will apply to
        /// </summary>
        uint[] ThreatTypeFilters { get; set; }

        /// <summary>
        /// The policy types data report will apply to
        /// </summary>
        uint[] PolicyTypeFilters { get; set; }

        /// <summary>
        /// The endpoint types data report will apply to
        /// </summary>
        uint[] EndpointTypeFilters { get; set; }
    }
}
