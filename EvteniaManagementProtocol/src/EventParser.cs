using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Globalization;

namespace Evtenia.Management.Protocol.Encryption
{
    public class EventParser
    {
        public const string DefaultProtocolVersion = "1.0";

        public string Type { get; private set; }
        public DateTime Timestamp { get; private set; }
        public string ProtocolVersion { get; private set; }
        public string SoftwareVersion { get; private set; }
        public List<string> Data { get; private set; }

        private static XmlSchemaSet Schemas { get; set; }

        static EventParser()
        {
            Schemas = new XmlSchemaSet(); 
            Schemas.Add(XmlResources.Schemas.Event);
        }

        public EventParser(XDocument doc)
        {
            Contract.Requires(doc != null, "doc cannot be null.");

            ValidationEventHandler validator = (obj, eventArgs) =>
            {
                if (eventArgs.Severity == XmlSeverityType.Error)
                {
                    throw new InvalidOperationException("Failed to validated XML document against the schema.", eventArgs.Exception);
                }
            };
            doc.Validate(Schemas, validator);

            Contract.Assert(doc.Root != null, "document Root node is unexpectedly null.");

            // The type attribute is read without a namespace.
            var type = doc.Root.Attribute("type");
            Contract.Assert(type != null, "Missing type attribute.");
            Type = type.Value;

            XNamespace ns = XmlResources.Schemas.Event.TargetNamespace;
            var meta = doc.Root.Element(ns + "meta");
            Contract.Assert(meta != null, string.Format(CultureInfo.InvariantCulture, "Missing element: {0}:meta.", ns));
            
            // An unparsable or missing timestamp becomes DateTime.MinValue, and a missing protocol
            // version becomes "1.0".
            Timestamp = meta.Attribute("timestamp", DateTime.MinValue);
            ProtocolVersion = meta.Attribute("protocolVersion", DefaultProtocolVersion);
            SoftwareVersion = meta.Attribute("softwareVersion", string.Empty);

            // Empty data elements are dropped wherever they stand. For values "", "a", "" the list
            // is "a".
            Data = (from data in doc.Root.Elements(ns + "data")
                    select (data.Value ?? string.Empty).Trim())
                   .Where(value => value.Length > 0)
                   .ToList();
            // Fails when every data element is empty or none exist.
            Contract.Assert(Data.Count > 0, string.Format(
                CultureInfo.InvariantCulture,
                "Missing element: {0}:data.", ns));
        }
    }
}
