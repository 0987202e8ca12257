//------------------------------------------------------------------------------
// Classes of ReportingSchedule.xsd (the report schedule).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser.Reporting
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/reportingschedule.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("Schedule", Namespace = "http://www.evtenia.com/xml/msys/reportingschedule.xsd", IsNullable = false)]
    public partial class Schedule
    {

        private string subjectField;

        private string bodyField;

        private ReportScheduleSpecification reportScheduleField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string subject
        {
            get { return this.subjectField; }
            set { this.subjectField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string body
        {
            get { return this.bodyField; }
            set { this.bodyField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ReportScheduleSpecification reportSchedule
        {
            get { return this.reportScheduleField; }
            set { this.reportScheduleField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/reportingschedule.xsd")]
    public partial class ReportScheduleSpecification
    {

        private uint[] formatsField;

        private string[] emailAddressesField;

        private TimeZoneInformationSpecification timeZoneInformationField;

        private System.DateTime dateField;

        private uint intervalField;

        private uint languageField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("format", IsNullable = false)]
        public uint[] formats
        {
            get { return this.formatsField; }
            set { this.formatsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("emailAddress", IsNullable = false)]
        public string[] emailAddresses
        {
            get { return this.emailAddressesField; }
            set { this.emailAddressesField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public TimeZoneInformationSpecification timeZoneInformation
        {
            get { return this.timeZoneInformationField; }
            set { this.timeZoneInformationField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime date
        {
            get { return this.dateField; }
            set { this.dateField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint interval
        {
            get { return this.intervalField; }
            set { this.intervalField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint language
        {
            get { return this.languageField; }
            set { this.languageField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/reportingschedule.xsd")]
    public partial class TimeZoneInformationSpecification
    {

        private TimeZoneInformationDateTime standardDateField;

        private TimeZoneInformationDateTime daylightDateField;

        private uint firstDayOfTheWeekField;

        private int biasField;

        private string standardNameField;

        private int standardBiasField;

        private string daylightNameField;

        private int daylightBiasField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public TimeZoneInformationDateTime standardDate
        {
            get { return this.standardDateField; }
            set { this.standardDateField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public TimeZoneInformationDateTime daylightDate
        {
            get { return this.daylightDateField; }
            set { this.daylightDateField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint firstDayOfTheWeek
        {
            get { return this.firstDayOfTheWeekField; }
            set { this.firstDayOfTheWeekField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int bias
        {
            get { return this.biasField; }
            set { this.biasField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string standardName
        {
            get { return this.standardNameField; }
            set { this.standardNameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int standardBias
        {
            get { return this.standardBiasField; }
            set { this.standardBiasField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string daylightName
        {
            get { return this.daylightNameField; }
            set { this.daylightNameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int daylightBias
        {
            get { return this.daylightBiasField; }
            set { this.daylightBiasField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/reportingschedule.xsd")]
    public partial class TimeZoneInformationDateTime
    {

        private uint monthField;

        private uint dayOfTheWeekField;

        private uint dayOccurrenceWithinMonthField;

        private uint hourField;

        private uint minuteField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint month
        {
            get { return this.monthField; }
            set { this.monthField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint dayOfTheWeek
        {
            get { return this.dayOfTheWeekField; }
            set { this.dayOfTheWeekField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint dayOccurrenceWithinMonth
        {
            get { return this.dayOccurrenceWithinMonthField; }
            set { this.dayOccurrenceWithinMonthField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint hour
        {
            get { return this.hourField; }
            set { this.hourField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint minute
        {
            get { return this.minuteField; }
            set { this.minuteField = value; }
        }
    }
}
