/*
 * Exposes the reporting schema's Report data class to COM through flat properties and methods,
 * turning wrapper enums into schema enums by direct casts. Each setter builds a fresh sub-object
 * on the Report (report type, period, interval, sort, location, filters), so setting one value
 * replaces the whole element and drops any sibling data it held. Getters read those elements back
 * and mostly assume they have been set. Reset starts a new empty Report. ToXml and FromXml pass
 * the Report through a ReportingConfigurationScribe, with FromXml replacing the current Report
 * outright.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

using Evtenia.Management.Utils;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Protocol.Parser.Reporting;


namespace Evtenia.Management.Protocol.Reporting
{
    /// <summary>
    /// This module will make available a set of wrapper classes for the strongly-typed
    /// reporting schema implementation found in Protocol\Parser\Reporting
    /// 
    /// This may seem pointless, but it is required for the COM interface which does not
    /// support arrays of strings as parameters 
    /// </summary>


    [Guid("144AC2E3-0D4F-4dae-922C-EB4FF57A7674"), ComVisible(true)]
    public class ReportingConfigurationWrapper : IReportingConfiguration
    {
        /// <summary>
        /// The current report. It is replaced by Reset and by FromXml, and is never null after
        /// construction because both constructors call Reset.
        /// </summary>
        private Report m_report;
        private ReportingConfigurationScribe m_serialiser;
        /// <summary>
        /// The type of the report will be one of ReportType
        /// </summary>
        public ReportType ReportType
        {
            // A direct enum cast, so the wrapper ReportType and the schema reportType must keep
            // matching numeric values.
            get { return (ReportType)m_report.reportType.type; }
            set
            {
                m_report.reportType = new ReportTypeSpecification();
                m_report.reportType.type = (reportType)value;
            }
        }

        /// <summary>
        /// reportingPeriod 
        /// </summary>
        public void setReportingPeriodTimes(DateTime startTimeArg, DateTime endTimeArg)
        {

            // Switches the period to a custom start and end pair and discards any standard period.
            // The two times are stored as given, without ordering checks.
            m_report.reportingPeriod = new reportingPeriod();
            m_report.reportingPeriod.Item = new reportingPeriodCustom();
            ((reportingPeriodCustom)(m_report.reportingPeriod.Item)).starttime = startTimeArg;
            ((reportingPeriodCustom)(m_report.reportingPeriod.Item)).endtime = endTimeArg;
        }

        /// <summary>
        /// our day to day users will only the standard reporting periods
        /// </summary>
        public ReportingPeriodType ReportingPeriodType
        {
            get
            {
                // A custom period is recognised by the runtime type of Item. Any other Item is
                // cast to reportingPeriodStandard, so this getter throws if no period has been
                // set.
                if (m_report.reportingPeriod.Item is reportingPeriodCustom)
                {
                    return ReportingPeriodType.Custom;
                }
                else
                {
                    return (ReportingPeriodType)((reportingPeriodStandard)(m_report.reportingPeriod.Item)).type;
                }
            }
            set
            {
                // Setting a standard period discards any custom start and end times.
                m_report.reportingPeriod = new reportingPeriod();
                m_report.reportingPeriod.Item = new reportingPeriodStandard();
                ((reportingPeriodStandard)(m_report.reportingPeriod.Item)).type = (periodType)value;
            }
        }

        public System.DateTime ReportingPeriodStarttime
        {
            // Valid only while the period is custom. For a standard period, the cast throws
            // InvalidCastException. The end time getter below behaves the same way.
            get { return ((reportingPeriodCustom)(m_report.reportingPeriod.Item)).starttime; }
        }

        public System.DateTime ReportingPeriodEndtime
        {
            get { return ((reportingPeriodCustom)(m_report.reportingPeriod.Item)).endtime; }
        }

        /// <summary>
        /// Interval
        /// </summary>
        public IntervalType IntervalType
        {
            get { return (IntervalType)m_report.interval.type; }
            set
            {
                m_report.interval = new interval();
                m_report.interval.type = (intervalType)value;
            }
        }

        /// <summary>
        /// sortBy
        /// </summary>
        public SortType SortBy
        {
            get { return (SortType)m_report.sortBy.type; }
            set
            {
                m_report.sortBy = new sortBy();
                m_report.sortBy.type = (sortType)value;
            }
        }

        /// <summary>
        /// numericType
        /// </summary>
        public NumericType NumericType
        {
            get { return (NumericType)m_report.numericType.type; }
            set
            {
                m_report.numericType = new numericType();
                m_report.numericType.type = (numericTypeType)value;
            }
        }

        public LocationType LocationType
        {
            get
            {
                // Named locations are identified by their wrapper type. Otherwise Item holds a
                // boxed locationType enum value, which is unboxed and cast in the last branch.
                if (m_report.location.Item is locationNamedGroup)
                {
                    return LocationType.NamedGroup;
                }
                else if (m_report.location.Item is locationNamedComputer)
                {
                    return LocationType.NamedComputer;
                }
                else
                {
                    return (LocationType)((locationType)(m_report.location.Item));
                }
            }
            set
            {
                // Replaces any named group or computer, so the previous location name is lost.
                m_report.location = new location();
                m_report.location.Item = locationType.AllComputers;  //make sure this is the default
                m_report.location.Item = (locationType)value;
            }

        }

        public string LocationNamedGroup
        {
            set
            {
                // Stores a named group location. Its name can be read back through LocationName,
                // and LocationType then reports NamedGroup.
                m_report.location = new location();
                m_report.location.Item = new locationNamedGroup();
                ((locationNamedGroup)(m_report.location.Item)).name = value;
            }
        }

        public string LocationNamedComputer
        {
            set
            {
                m_report.location = new location();
                m_report.location.Item = new locationNamedComputer();
                ((locationNamedComputer)(m_report.location.Item)).name = value;
            }
        }

        /// <summary>
        /// Returns null when the location is one of the plain enum values rather than a named group
        /// or computer.
        /// </summary>
        public string LocationName
        {
            get
            {
                if (m_report.location.Item is locationNamedGroup)
                {
                    return ((locationNamedGroup)(m_report.location.Item)).name;
                }
                else if (m_report.location.Item is locationNamedComputer)
                {
                    return ((locationNamedComputer)(m_report.location.Item)).name;
                }
                else
                {
                    return null;
                }
            }
        }


        public GroupByType GroupBy
        {
            get { return (GroupByType)m_report.groupBy.type; }
            set
            {
                m_report.groupBy = new groupBy();
                m_report.groupBy.type = (groupByType)value;
            }
        }

        public string AlertsLike
        {   get { return m_report.alertsLike.value; }
            set
            {
                m_report.alertsLike=new AlertExpressionFilter();
                m_report.alertsLike.value = value;
            }
        }

        public RankFilterType RankFilterType
        {
            get
            {
                // A missing rankFilter element means no filter. setRankFilter keeps this rule by
                // storing null for NoFilter.
                if (null == m_report.rankFilter)
                {
                    return RankFilterType.NoFilter;
                }
                else
                    return (RankFilterType)m_report.rankFilter.type;
            }
        }


        public uint RankFilterValue
        {
            // Dereferences rankFilter directly, so read it only when RankFilterType is not
            // NoFilter.
            get { return (m_report.rankFilter.value); }
        }

        public void setRankFilter(RankFilterType rankFilterTypeArg, uint valueArg)
        {
            if (RankFilterType.NoFilter == rankFilterTypeArg)
            {
                m_report.rankFilter = null;
            }
            else
            {
                m_report.rankFilter = new RankFilter();
                m_report.rankFilter.type = (rankFilterType)rankFilterTypeArg;
                m_report.rankFilter.value = valueArg;
            }
        }

        /// <summary>
        /// Turns a missing filter list into an empty array. An existing list is returned as the
        /// stored array itself, so changing its elements changes the report.
        /// </summary>
        private static uint[] getFilters(uint[] t)
        {
            if (null == t)
            {
                return new uint[0];
            }
            else
                return t;
        }
        
        /// <summary>
        /// these can also be set but will interfereby the way most common usage will
        /// be available as report.ThreatTypeFilters = values where values is say new uint[]{1,2,3}
        /// </summary>
        public uint[] ThreatTypeFilters
        {
            get { return getFilters(m_report.threatTypeFilters); }
            set
            {
                uint[] v;
                // Stores a copy, so a caller who later edits the array it assigned does not change
                // the report. For example, assigning {1,2,3} stores a new three-element array with
                // the same values.
                setFilters(value,out v);
                m_report.threatTypeFilters = v;
            }
        }

        public uint[] PolicyTypeFilters
        {
            get { return getFilters(m_report.policyTypeFilters); }
            set
            {
                uint[] v;
                setFilters(value, out v);
                m_report.policyTypeFilters = v;
            }
        }

        public uint[] EndpointTypeFilters
        {
            get { return getFilters(m_report.endpointTypeFilters); }
            set
            {
                uint[] v;
                setFilters(value, out v);
                m_report.endpointTypeFilters = v;
            }
        }

        /// <summary>
        /// Copies values element by element into a new array of the same length. A null values
        /// argument throws at the Length read.
        /// </summary>
        private static void setFilters(uint[] values, out uint[] filters)
        {
            filters = new uint[values.Length];
            for (int i = 0; i < values.Length; ++i)
            {
                filters[i] = 0;
                filters[i] = values[i];
            }
        }
        #region constructors
        internal ReportingConfigurationWrapper(System.Text.Encoding encoding)
        {
            // Reset runs first so that m_report exists before any property is used.
            Reset();
            m_serialiser = new ReportingConfigurationScribe(encoding);
        }

        public ReportingConfigurationWrapper()
        {
            Reset();
            m_serialiser = new ReportingConfigurationScribe();
        }
        #endregion

        /// <summary>
        /// Resets the report to its default configuration
        /// </summary>
        public void Reset()
        {
            // Replaces the whole report with a default instance, dropping every setting made so
            // far.
            m_report = new Parser.Reporting.Report();
        }

        /// <summary>
        /// Serializes this Report object into an XML string.
        /// </summary>
        /// <returns>The XML string.</returns>
        public byte[] ToXml()
        {
            using (MemoryStream result = new MemoryStream())
            {
                // Writes through the schema-bound scribe. Unlike ReportSchedule.Serialize, the
                // output is not parsed back for checking here.
                m_serialiser.ToXml(m_report, result);
                return result.ToArray();
            }
        }

        /// <summary>
        /// Deserializes an XML string into this Report object.
        /// </summary>
        /// <param name="xmlArg">The XML string.</param>
        public void FromXml(byte[] xmlArg)
        {
            using (Stream dataStream = new MemoryStream(xmlArg))
            {
                // Replaces the whole report with the parsed document. If parsing throws, the
                // previous report stays in place.
                m_report = m_serialiser.FromXml(dataStream);
            }
        }
    }
}
