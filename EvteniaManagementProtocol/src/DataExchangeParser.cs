/*
 * Parses and checks a data-exchange envelope. The constructor validates the XDocument against the
 * DataExchange schema. It then copies the root's type attribute, four meta attributes and the
 * trimmed text of the data element into read-only properties. Every property is set once, inside
 * the constructor. A schema error, a missing meta or data element, or a blank payload throws
 * InvalidOperationException, so no half-filled parser is returned.
 */
using System;
using System.Xml.Linq;
using System.Globalization;
using System.Xml.Schema;

namespace Evtenia.Management.Protocol
{
    public class DataExchangeParser
    {
        /// <summary>
        /// Used only when the meta element has no protocolVersion attribute; an attribute present
        /// with an empty value yields an empty string, not this default.
        /// </summary>
        public const string DefaultProtocolVersion = "1.0";

        public string ProtocolVersion { get; private set; }
        public string SoftwareVersion { get; private set; }
        public DateTime Timestamp { get; private set; }
        public string SessionId { get; private set; }
        public string Type { get; private set; }
        public string Data { get; private set; }

        private static XmlSchemaSet Schemas { get; set; }

        static DataExchangeParser()
        {
            Schemas = new XmlSchemaSet() { XmlResolver = new XmlResourceResolver(XmlResourceType.Schema) };
            Schemas.Add(XmlResources.Schemas.DataExchange);
        }

        public DataExchangeParser(XDocument doc)
        {
            Contract.Requires(doc != null, "XDocument cannot be null.");

            // Only Error severity throws, and the exception escapes through Validate, so the
            // constructor stops there; warnings are ignored.
            ValidationEventHandler validator = (obj, eventArgs) =>
            {
                if (eventArgs.Severity == XmlSeverityType.Error)
                {
                    throw new InvalidOperationException("Failed to validated DataExchange message against the schema.", eventArgs.Exception);
                }
            };
            doc.Validate(Schemas, validator);

            Contract.Assert(doc.Root != null, "document Root node is unexpectedly null.");
            Type = doc.Root.Attribute("type", string.Empty);

            var ns = XmlResources.Schemas.DataExchange.TargetNamespace;
            var metaElement = doc.Root.Element(XName.Get("meta", ns));
            if (metaElement == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    "Missing element: {0}:meta.", ns));
            }
            ProtocolVersion = metaElement.Attribute("protocolVersion", DefaultProtocolVersion);
            SoftwareVersion = metaElement.Attribute("softwareVersion", string.Empty);
            // Read with DateTime.TryParse in the current culture; an absent or unparsable
            // timestamp becomes DateTime.MinValue rather than an error.
            Timestamp = metaElement.Attribute("timestamp", DateTime.MinValue);
            SessionId = metaElement.Attribute("sessionId", string.Empty);

            var dataElement = doc.Root.Element(XName.Get("data", ns));
            if (dataElement == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    "Missing element: {0}:data.", ns));
            }
            
            // Whitespace-only content counts as empty, so a payload of only spaces or newlines is
            // rejected.
            if (dataElement.Value == null || dataElement.Value.Trim().Length == 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    "The '{0}:data' element is empty.", ns));
            }

            Data = dataElement.Value.Trim();
        }
    }
}
