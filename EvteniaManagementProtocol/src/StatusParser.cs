namespace Evtenia.Management.Protocol
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using Protocol.Parser;
    using Evtenia.Management.Utils;
    using Utils;

    /// <summary>
    /// Encapsulates endpoint status handling logic.
    /// </summary>
    public static class StatusParser
    {
        #region Constants

        /// <summary>
        /// Default protocol version if the status does not specify one.
        /// </summary>
        public const string DefaultProtocolVersion = "1.0";

        #endregion

        /// <summary>
        /// The collection of known schemas to validate against when deserializing status.
        /// </summary>
        private static XmlSchemaSet schemas;

        /// <summary>
        /// A shared validation callback for use with the schema file.
        /// </summary>
        private static ValidationEventHandler validateCallback;

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="StatusParser"/> class.
        /// </summary>
        static StatusParser()
        {
            // The resolver loads schema includes and imports from embedded resources rather than
            // from the network or disk. It has to be set before any Add call, because those
            // references are resolved as each schema is added.
            Schemas = new XmlSchemaSet() { XmlResolver = new XmlResourceResolver(XmlResourceType.Schema) };

            Schemas.Add(XmlResources.Schemas.Status);
            Schemas.Add(XmlResources.Schemas.Common);
            Schemas.Add(XmlResources.Schemas.Correlation);
            Schemas.Add(XmlResources.Schemas.ClientSideComparison);
            Schemas.Add(XmlResources.Schemas.NacStatus);
            Schemas.Add(XmlResources.Schemas.AutoUpdate);
            Schemas.Add(XmlResources.Schemas.Sddm);
            Schemas.Add(XmlResources.Schemas.SubscriptionPolicy);
            Schemas.Add(XmlResources.Schemas.Translation);
			Schemas.Add(XmlResources.Schemas.EMLibraryMigrationData);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the schemas private backing field.
        /// </summary>
        /// <value>The schema by protocol.</value>
        private static XmlSchemaSet Schemas { get => schemas; set => schemas = value; }

        #endregion

        #region Public methods

        /// <summary>
        /// Parses the specified status XML in to an instance of EndpointStatus.
        /// </summary>
        /// <param name="stream">The stream containing the XML input.</param>
        /// <returns>An instance of EndpointStatus.</returns>
        public static EndpointStatus Parse(Stream stream)
        {
            Contract.Requires(stream != null, "stream cannot be null.");
            // Reading Length requires a seekable stream, so forward-only streams fail here.
            Contract.Requires(stream.Length > 0, "stream length cannot be 0.");

            // Read the doc, but do not assign any schema - since we have a common document handling the
            // various encapsulated inner status' we cannot rely on the parser validating the inner doc
            var doc = XDocument.Load(XmlReader.Create(stream), LoadOptions.None);

            // We'll just do the validation by hand - this is needed because we allow non-schema defined
            // childnodes in a status an do not want a validation exception to be thrown in that situation.
            var validate = new ValidationEventHandler((obj, eventArgs) =>
            {
                // Only errors abort the parse. Warnings, such as child elements with no schema
                // declaration, are ignored, which lets unknown inner content through.
                if (eventArgs.Severity == XmlSeverityType.Error)
                {
                    throw new InvalidOperationException("Failed to validated status data against the schema.", eventArgs.Exception);
                }
            });

            // Validation runs against every schema registered in the static constructor, so each
            // new status kind needs its schema added there.
            doc.Validate(Schemas, validate);
            Contract.Assert(doc.Root != null, "document Root node is unexpectedly null.");

            var ns = XmlResources.Schemas.Status.TargetNamespace;
            XElement meta = doc.Root.Element(XName.Get("meta", ns));

            // The type attribute is read with no namespace, and an empty value is rejected the
            // same way as a missing one.
            string type = doc.Root.Attribute("type", string.Empty);
            if (string.IsNullOrEmpty(type))
            {
                throw new InvalidOperationException("The 'type' attribute must be present and not empty.");
            }

            XElement data = doc.Root.Element(XName.Get("data", ns));
            // A data element containing only whitespace counts as missing, because the trimmed
            // payload would be empty.
            if (data == null || string.IsNullOrWhiteSpace(data.Value))
            {
                throw new InvalidOperationException("Missing or empty 'data' element.");
            }

            // The meta element is optional. Without it the status defaults to protocol "1.0", an
            // empty software version, DateTime.MinValue for the timestamp and 0 for the error
            // code.
            return new EndpointStatus
            {
                Type = type,
                ProtocolVersion = meta == null ? DefaultProtocolVersion : meta.Attribute("protocolVersion", DefaultProtocolVersion),
                SoftwareVersion = meta == null ? string.Empty : meta.Attribute("softwareVersion", string.Empty),
                Timestamp = meta == null ? DateTime.MinValue : meta.Attribute("timestamp", DateTime.MinValue),
                ErrorCode = meta == null ? 0 : meta.Attribute("errorCode", 0),
                Data = data.Value.Trim()
            };
        }

        #endregion
    }
}
