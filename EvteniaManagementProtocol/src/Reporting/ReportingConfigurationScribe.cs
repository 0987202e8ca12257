using Evtenia.Management.Utils;
using Evtenia.Management.Protocol.Parser.Reporting;


namespace Evtenia.Management.Protocol.Reporting
{
    /// <summary>
    /// Reads and writes the ReportingConfgiuration .xml file stored in Reports DB
    /// </summary>
    class ReportingConfigurationScribe : DocumentScribe<Report>
    {
        /// <summary>
        /// One compiled schema set is shared by every instance, so it is built only once per
        /// process.
        /// </summary>
        private static readonly System.Xml.Schema.XmlSchemaSet schemas;

        /// <summary>
        /// Initialise the XmlSchemaSet
        /// </summary>
        static ReportingConfigurationScribe()
        {
            schemas = new System.Xml.Schema.XmlSchemaSet();
            schemas.Add(XmlResources.Schemas.ReportingConfiguration);
            // Compiling here makes any error in the embedded schema surface when the type is first
            // used, not on the first read or write.
            schemas.Compile();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportingConfigurationScribe "/>
        /// </summary>
        public ReportingConfigurationScribe(System.Text.Encoding encoding)
            : base(schemas, encoding)
        {
           
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportingConfigurationScribe "/>
        /// </summary>
        /// <remarks>Default is to use UNICODE</remarks>
        public ReportingConfigurationScribe()
            : this(System.Text.Encoding.Unicode)
        {
        }
    }
}
