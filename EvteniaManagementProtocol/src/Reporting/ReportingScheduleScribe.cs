using Evtenia.Management.Utils;
using Evtenia.Management.Protocol.Parser.Reporting;


namespace Evtenia.Management.Protocol.Reporting
{
    /// <summary>
    /// Reads and writes the ReportingSchedule Xml file..
    /// </summary>
    class ReportingScheduleScribe : DocumentScribe<Schedule>
    {
        /// <summary>
        /// One compiled schema set is shared by every instance of this scribe.
        /// </summary>
        private static readonly System.Xml.Schema.XmlSchemaSet schemas;

        /// <summary>
        /// Initialise the XmlSchemaSet
        /// </summary>
        static ReportingScheduleScribe()
        {
            schemas = new System.Xml.Schema.XmlSchemaSet();
            schemas.Add(XmlResources.Schemas.ReportingSchedule);
            // Compiling in the static constructor makes a bad embedded schema fail at first use of
            // the type.
            schemas.Compile();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportingScheduleScribe "/>
        /// </summary>
        public ReportingScheduleScribe(System.Text.Encoding encoding)
            : base(schemas, encoding)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportingScheduleScribe "/>
        /// </summary>
        /// <remarks>Default is to use UNICODE</remarks>
        public ReportingScheduleScribe()
            : this(System.Text.Encoding.Unicode)
        {
        }

    }
}
