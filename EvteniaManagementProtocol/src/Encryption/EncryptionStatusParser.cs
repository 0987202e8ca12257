/*
 * Loads an encryption status document from a stream, validates it against the Encryption schema
 * and keeps its root element in Root for callers to query. The schema set is built once in the
 * static constructor and shared by all instances.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Evtenia.Management.Encryption;

namespace Evtenia.Management.Protocol.Encryption
{
    public class EncryptionStatusParser
    {
        public const string StatusTypeName = "Encryption";
        public XElement Root { get; private set; }

        private static XmlSchemaSet Schemas { get; set; }

        static EncryptionStatusParser()
        {
            Schemas = new XmlSchemaSet();
            Schemas.Add(XmlResources.Schemas.Encryption);
        }

        public EncryptionStatusParser(Stream stream)
        {
            Contract.Requires(stream != null, "stream cannot be null.");
            Contract.Requires(stream.Length > 0, "stream length cannot be 0.");

            // The stream is read from its current position; malformed XML throws from Load before
            // validation runs.
            var doc = XDocument.Load(XmlReader.Create(stream), LoadOptions.None);

            ValidationEventHandler validator = (obj, eventArgs) =>
            {
                if (eventArgs.Severity == XmlSeverityType.Error)
                {
                    throw new InvalidOperationException("Failed to validated Encryption status against the schema.", eventArgs.Exception);
                }
            };
            doc.Validate(Schemas, validator);

            Contract.Assert(doc.Root != null, "document Root node is unexpectedly null.");
            Root = doc.Root;
        }
    }
}
