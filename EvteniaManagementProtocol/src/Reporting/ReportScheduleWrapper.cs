/*
 * Wraps the report schedule data class from the reporting schema parser so that COM clients can
 * build and read a schedule and move it as XML bytes. ReportSchedule holds a Schedule and a
 * ReportingScheduleScribe. setSchedule copies its scalar arguments and an ITimeZoneInformation
 * into a fresh ReportScheduleSpecification, and the read-only properties read them back from
 * there. Serialize and Deserialize pass the whole Schedule through the scribe. TimeZoneInformation
 * and TimeZoneInformationDateTime wrap the parser's time zone classes the same way, copying field
 * by field, so values cross COM as interfaces rather than parser types. In every class here, the
 * parser's dayOfTheWeek field is exposed under the name Day.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Evtenia.Management.Protocol.Parser.Reporting;


namespace Evtenia.Management.Protocol.Reporting
{
    /// <summary>
    /// ReportSchedule object is the main data class used to marshal reports data from the 
    /// UI to/from the Reporting API.
    /// </summary>
    [Guid("1561A368-7031-4af4-B53C-5A3E887C8EB8"), ComVisible(true)]
    public class ReportSchedule : IReportSchedule
    {
        /// <summary>
        /// The schedule being edited. Deserialize, and therefore Serialize, replace this reference
        /// with a newly parsed object, so nothing outside should keep a reference to an old one.
        /// </summary>
        Schedule m_schedule;

        /// <summary>
        /// Schema-bound reader and writer for Schedule documents, created once per instance and
        /// reused by Serialize and Deserialize.
        /// </summary>
        ReportingScheduleScribe m_serialiser;

        public ReportSchedule() 
        {
            m_schedule = new Schedule();
            // Subject and body start as empty strings rather than null, which is the state the
            // Subject and Body getters assert on.
            m_schedule.subject = "";
            m_schedule.body = "";
            m_serialiser = new ReportingScheduleScribe();
        }

        /// <summary>
        /// Replaces any previous schedule specification as a whole instead of editing it. The time
        /// zone argument is read member by member, so it must not be null. Its StandardDate and
        /// DaylightDate are each read five times, and each read goes through the interface getter
        /// again.
        /// </summary>
        public void setSchedule(DateTime dateArg, uint intervalArg,
                                uint[] formatsArg, string[] emailAddressesArg,
                                uint languageArg,ITimeZoneInformation timeZoneInformationArg)
        {
            m_schedule.reportSchedule = new ReportScheduleSpecification();
            m_schedule.reportSchedule.date = dateArg;
            m_schedule.reportSchedule.interval = intervalArg;
            m_schedule.reportSchedule.formats = formatsArg;
            m_schedule.reportSchedule.emailAddresses = emailAddressesArg;
            m_schedule.reportSchedule.language = languageArg;
            // A new time zone specification is built on every call, so a caller that keeps the
            // ITimeZoneInformation it passed in cannot later change this schedule through it.
            m_schedule.reportSchedule.timeZoneInformation = new TimeZoneInformationSpecification();

            m_schedule.reportSchedule.timeZoneInformation.firstDayOfTheWeek = timeZoneInformationArg.FirstDayOfTheWeek;
            m_schedule.reportSchedule.timeZoneInformation.bias = timeZoneInformationArg.Bias;
            m_schedule.reportSchedule.timeZoneInformation.standardBias = timeZoneInformationArg.StandardBias;
            m_schedule.reportSchedule.timeZoneInformation.standardDate = new Parser.Reporting.TimeZoneInformationDateTime();
            m_schedule.reportSchedule.timeZoneInformation.standardDate.month = timeZoneInformationArg.StandardDate.Month;
            // The interface's Day value is stored as dayOfTheWeek. The same mapping is used below
            // for the daylight date and in both wrapper classes further down.
            m_schedule.reportSchedule.timeZoneInformation.standardDate.dayOfTheWeek = timeZoneInformationArg.StandardDate.Day;
            m_schedule.reportSchedule.timeZoneInformation.standardDate.dayOccurrenceWithinMonth = timeZoneInformationArg.StandardDate.DayOccurrenceWithinMonth;
            m_schedule.reportSchedule.timeZoneInformation.standardDate.hour = timeZoneInformationArg.StandardDate.Hour;
            m_schedule.reportSchedule.timeZoneInformation.standardDate.minute = timeZoneInformationArg.StandardDate.Minute;
            m_schedule.reportSchedule.timeZoneInformation.standardName = timeZoneInformationArg.StandardName;
            m_schedule.reportSchedule.timeZoneInformation.daylightBias = timeZoneInformationArg.DaylightBias;
            m_schedule.reportSchedule.timeZoneInformation.daylightDate = new Parser.Reporting.TimeZoneInformationDateTime();
            m_schedule.reportSchedule.timeZoneInformation.daylightDate.month = timeZoneInformationArg.DaylightDate.Month;
            m_schedule.reportSchedule.timeZoneInformation.daylightDate.dayOfTheWeek = timeZoneInformationArg.DaylightDate.Day;
            m_schedule.reportSchedule.timeZoneInformation.daylightDate.dayOccurrenceWithinMonth = timeZoneInformationArg.DaylightDate.DayOccurrenceWithinMonth;
            m_schedule.reportSchedule.timeZoneInformation.daylightDate.hour = timeZoneInformationArg.DaylightDate.Hour;
            m_schedule.reportSchedule.timeZoneInformation.daylightDate.minute = timeZoneInformationArg.DaylightDate.Minute;
            m_schedule.reportSchedule.timeZoneInformation.daylightName = timeZoneInformationArg.DaylightName;
        }

        /// <summary>
        /// Clears only the schedule specification. Subject and body stay as they were.
        /// </summary>
        public void clearSchedule()
        {
            m_schedule.reportSchedule = null;
        }
        /// <summary>
        /// The Date, Formats, EmailAddresses, Interval, Language and TimeZoneInformation getters
        /// all dereference reportSchedule, so they throw NullReferenceException unless this returns
        /// true.
        /// </summary>
        public bool isScheduleSet()
        {
            return !(m_schedule.reportSchedule == null);
        }

        public DateTime Date
        {
            get { return (m_schedule.reportSchedule.date); }
        }

        public uint[] Formats
        {
            // Returns the stored array itself, so changing its elements changes this schedule.
            // EmailAddresses below does the same.
            get { return (m_schedule.reportSchedule.formats); }
        }

        public string[] EmailAddresses
        {
            get { return (m_schedule.reportSchedule.emailAddresses); }
        }

        public uint Interval
        {
            get { return (m_schedule.reportSchedule.interval); }
        }

        public uint Language
        {
            get { return (m_schedule.reportSchedule.language); }
        }

        public ITimeZoneInformation TimeZoneInformation
        {
            // Each read builds a new TimeZoneInformation from the stored specification. Setting
            // properties on the returned object does not change this schedule.
            get { return (new TimeZoneInformation(m_schedule.reportSchedule.timeZoneInformation)); }
        }

        public string Subject
        {
            get
            {
                Contract.Assert(null != m_schedule.subject);
                return m_schedule.subject;
            }
            set
            {
                // A null value is stored as an empty string, so Subject never returns null when it
                // was set through this property.
                m_schedule.subject = (null == value) ? "" : value;
            }
        }

        public string Body
        {
            get
            {
                Contract.Assert(null != m_schedule.body);
                return m_schedule.body;
            }
            set
            {
                // Same null-to-empty rule as Subject.
                m_schedule.body = (null == value) ? "" : value;
            }
        }
        /// <summary>
        /// Serializes this Schedule object into an XML string.
        /// </summary>
        /// <returns>The XML string.</returns>
        public byte[] Serialize()
        {
            // The MemoryStream is disposed at the end of the using block, but ToArray copies the
            // bytes out before that happens.
            using (MemoryStream result = new MemoryStream())
            {
                // After writing, the bytes are parsed back through Deserialize, so schema-invalid
                // output fails here rather than at a later reader. As a side effect, m_schedule
                // becomes the freshly parsed copy.
                m_serialiser.ToXml(m_schedule, result);

                //we do this to assert chema validity at this level as  well
                this.Deserialize(result.ToArray());
                // A second ToArray call is needed because the earlier array went to Deserialize.
                // Both calls return the same content.
                return result.ToArray();
            }
        }

        /// <summary>
        /// Deserializes an XML string into this Schedule object.
        /// </summary>
        /// <param name="xmlArg">The XML string.</param>
        public void Deserialize(byte[] xmlArg)
        {
            using (Stream dataStream = new MemoryStream(xmlArg))
            {
                // Replaces the whole schedule, including subject and body, with whatever the
                // scribe parsed. If parsing throws, m_schedule keeps its previous value.
                this.m_schedule = m_serialiser.FromXml(dataStream);
            }
        }
    }

    /// <summary>
    /// COM-visible wrapper over a TimeZoneInformationSpecification. It exposes scalar properties
    /// plus setter methods and interface-only getters for the two transition dates.
    /// </summary>
    [ComVisible(true)]
    [Guid("C110953E-C18F-460f-B0A4-25C34421215F")]
    public class TimeZoneInformation : ITimeZoneInformation
    {
        /// <summary>
        /// Backing specification. Every constructor creates a new one here, so instances never
        /// share this object.
        /// </summary>
        private TimeZoneInformationSpecification m_timeZoneInformation;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeZoneInformation "/>
        /// </summary>
        public TimeZoneInformation()
        {
            m_timeZoneInformation = new TimeZoneInformationSpecification();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeZoneInformation "/>
        /// </summary>
        public TimeZoneInformation(TimeZoneInformationSpecification tzi)
        {
            // Copies from a parser specification. Unlike the constructor below, the two date
            // members are assigned as they are instead of being rebuilt field by field.
            m_timeZoneInformation = new TimeZoneInformationSpecification();
            m_timeZoneInformation.firstDayOfTheWeek = tzi.firstDayOfTheWeek;
            m_timeZoneInformation.bias = tzi.bias;
            m_timeZoneInformation.standardBias = tzi.standardBias;
            m_timeZoneInformation.standardDate = tzi.standardDate;
            m_timeZoneInformation.standardName = tzi.standardName;
            m_timeZoneInformation.daylightBias = tzi.daylightBias;
            m_timeZoneInformation.daylightDate = tzi.daylightDate;
            m_timeZoneInformation.daylightName = tzi.daylightName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeZoneInformation "/>
        /// </summary>
        public TimeZoneInformation(uint firstDayOfTheWeek,
                                    int bias,
                                    int standardBias,
                                    TimeZoneInformationDateTime standardDate,
                                    string standardName,
                                    int daylightBias,
                                    TimeZoneInformationDateTime daylightDate,
                                    string daylightName)
        {
            // Builds the specification from wrapper date objects, converting each into a new
            // parser date object. Day becomes dayOfTheWeek.
            m_timeZoneInformation = new TimeZoneInformationSpecification();
            m_timeZoneInformation.firstDayOfTheWeek = firstDayOfTheWeek;
            m_timeZoneInformation.bias = bias;
            m_timeZoneInformation.standardBias = standardBias;
            m_timeZoneInformation.standardDate = new Parser.Reporting.TimeZoneInformationDateTime();
            m_timeZoneInformation.standardDate.month = standardDate.Month;
            m_timeZoneInformation.standardDate.dayOfTheWeek = standardDate.Day;
            m_timeZoneInformation.standardDate.dayOccurrenceWithinMonth = standardDate.DayOccurrenceWithinMonth;
            m_timeZoneInformation.standardDate.hour = standardDate.Hour;
            m_timeZoneInformation.standardDate.minute = standardDate.Minute;
            m_timeZoneInformation.standardName = standardName;
            m_timeZoneInformation.daylightBias = daylightBias;
            m_timeZoneInformation.daylightDate = new Parser.Reporting.TimeZoneInformationDateTime();
            m_timeZoneInformation.daylightDate.month = daylightDate.Month;
            m_timeZoneInformation.daylightDate.dayOfTheWeek = daylightDate.Day;
            m_timeZoneInformation.daylightDate.dayOccurrenceWithinMonth = daylightDate.DayOccurrenceWithinMonth;
            m_timeZoneInformation.daylightDate.hour = daylightDate.Hour;
            m_timeZoneInformation.daylightDate.minute = daylightDate.Minute;
            m_timeZoneInformation.daylightName = daylightName;
        }

        /// <summary>
        /// Gets or sets the first day of the week.
        /// </summary>
        public uint FirstDayOfTheWeek {
            get { return (m_timeZoneInformation.firstDayOfTheWeek); }
            set { m_timeZoneInformation.firstDayOfTheWeek=value; }
        }

        public int Bias {
            get { return (m_timeZoneInformation.bias); }
            set { m_timeZoneInformation.bias=value; }
        }

        public string StandardName {
            get { return (m_timeZoneInformation.standardName); }
            set { m_timeZoneInformation.standardName=value; }
        }

        public int StandardBias {
            get { return (m_timeZoneInformation.standardBias); }
            set { m_timeZoneInformation.standardBias=value; }
        }

        public string DaylightName {
            get { return (m_timeZoneInformation.daylightName); }
            set { m_timeZoneInformation.daylightName=value; }
        }

        public int DaylightBias {
            get { return (m_timeZoneInformation.daylightBias); }
            set { m_timeZoneInformation.daylightBias=value; }
        }

        /// <summary>
        /// Replaces the standard transition date with a new parser date object made from five
        /// parts. DayOfTheWeekArg is stored as dayOfTheWeek, which the interface later reads back
        /// as Day.
        /// </summary>
        public void SetStandardDate(uint MonthArg,
                                    uint DayOfTheWeekArg,
                                    uint DayOccurrenceWithinMonthArg,
                                    uint HourArg,
                                    uint MinuteArg)
        {
            m_timeZoneInformation.standardDate = new Parser.Reporting.TimeZoneInformationDateTime();
            m_timeZoneInformation.standardDate.month = MonthArg;
            m_timeZoneInformation.standardDate.dayOfTheWeek = DayOfTheWeekArg;
            m_timeZoneInformation.standardDate.dayOccurrenceWithinMonth = DayOccurrenceWithinMonthArg;
            m_timeZoneInformation.standardDate.hour = HourArg;
            m_timeZoneInformation.standardDate.minute = MinuteArg;
        }

        /// <summary>
        /// Explicit interface implementation, so it is reachable only through ITimeZoneInformation.
        /// Each read returns a new read-only snapshot of the stored standard date.
        /// </summary>
        ITimeZoneInformationDateTime ITimeZoneInformation.StandardDate {
            get { return (new TimeZoneInformationDateTime(m_timeZoneInformation.standardDate.month,
                                                                  m_timeZoneInformation.standardDate.dayOfTheWeek,
                                                                  m_timeZoneInformation.standardDate.dayOccurrenceWithinMonth,
                                                                  m_timeZoneInformation.standardDate.hour,
                                                                  m_timeZoneInformation.standardDate.minute));}
        }

        /// <summary>
        /// Daylight counterpart of SetStandardDate, with the same field mapping.
        /// </summary>
        public void SetDaylightDate(uint MonthArg,
                                    uint DayOfTheWeekArg,
                                    uint DayOccurrenceWithinMonthArg,
                                    uint HourArg,
                                    uint MinuteArg)
        {
            m_timeZoneInformation.daylightDate = new Parser.Reporting.TimeZoneInformationDateTime();
            m_timeZoneInformation.daylightDate.month = MonthArg;
            m_timeZoneInformation.daylightDate.dayOfTheWeek = DayOfTheWeekArg;
            m_timeZoneInformation.daylightDate.dayOccurrenceWithinMonth = DayOccurrenceWithinMonthArg;
            m_timeZoneInformation.daylightDate.hour = HourArg;
            m_timeZoneInformation.daylightDate.minute = MinuteArg;
        }

        /// <summary>
        /// Read-only snapshot of the daylight date, rebuilt on each read, and reachable only
        /// through the interface.
        /// </summary>
        ITimeZoneInformationDateTime ITimeZoneInformation.DaylightDate {
            get { return (new TimeZoneInformationDateTime(m_timeZoneInformation.daylightDate.month,
                                                                    m_timeZoneInformation.daylightDate.dayOfTheWeek,
                                                                    m_timeZoneInformation.daylightDate.dayOccurrenceWithinMonth,
                                                                    m_timeZoneInformation.daylightDate.hour,
                                                                    m_timeZoneInformation.daylightDate.minute));}
        }
    }

    /// <summary>
    /// Read-only wrapper around the parser's time zone date. It has no setters, so a new instance
    /// is built whenever a date changes.
    /// </summary>
    public class TimeZoneInformationDateTime : ITimeZoneInformationDateTime
    {
        /// <summary>
        /// Fully qualified because this class has the same simple name as the parser type it wraps.
        /// </summary>
        private Parser.Reporting.TimeZoneInformationDateTime m_timeZoneInformationDateTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeZoneInformationDateTime"/> 
        ///  from another TimeZoneInformationDateTime 
        /// </summary>
        /// <param name="DT">The date and time to copy.</param>
        public TimeZoneInformationDateTime(Parser.Reporting.TimeZoneInformationDateTime DT)
        {
            // Copies the five fields into a new parser object rather than keeping DT, so later
            // changes to DT do not reach this wrapper.
            m_timeZoneInformationDateTime = new Parser.Reporting.TimeZoneInformationDateTime();
            m_timeZoneInformationDateTime.month = DT.month;
            m_timeZoneInformationDateTime.dayOfTheWeek = DT.dayOfTheWeek;
            m_timeZoneInformationDateTime.dayOccurrenceWithinMonth = DT.dayOccurrenceWithinMonth;
            m_timeZoneInformationDateTime.hour = DT.hour;
            m_timeZoneInformationDateTime.minute = DT.minute;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeZoneInformationDateTime"/>
        /// </summary>
        public TimeZoneInformationDateTime(uint Month, uint Day, uint DayOccurrenceWithinMonth, uint Hour, uint Minute)
        {
            m_timeZoneInformationDateTime = new Parser.Reporting.TimeZoneInformationDateTime();
            m_timeZoneInformationDateTime.month = Month;
            // The Day parameter is stored as dayOfTheWeek and returned again by the Day property.
            m_timeZoneInformationDateTime.dayOfTheWeek = Day;
            m_timeZoneInformationDateTime.dayOccurrenceWithinMonth = DayOccurrenceWithinMonth;
            m_timeZoneInformationDateTime.hour = Hour;
            m_timeZoneInformationDateTime.minute = Minute;
        }

        public uint Month {
            get { return m_timeZoneInformationDateTime.month; }
        }

        public uint Day {
            get { return m_timeZoneInformationDateTime.dayOfTheWeek; }
        }

        public uint DayOccurrenceWithinMonth {
            get { return m_timeZoneInformationDateTime.dayOccurrenceWithinMonth; }
        }

        public uint Hour {
            get { return m_timeZoneInformationDateTime.hour; }
        }

        public uint Minute {
            get { return m_timeZoneInformationDateTime.minute; }
        }

    }
}
