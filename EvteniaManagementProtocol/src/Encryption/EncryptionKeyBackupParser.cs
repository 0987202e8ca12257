/*
 * Reads an encryption key backup from a stream into an XDocument, validates it against the
 * Encryption schema and exposes the validated root element; a schema error aborts construction
 * with InvalidOperationException.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Evtenia.Management.Protocol.Encryption
{
    public class EncryptionKeyBackupParser
    {
        public XElement Root { get; private set; }

        private static XmlSchemaSet Schemas { get; set; }

        static EncryptionKeyBackupParser()
        {
            Schemas = new XmlSchemaSet();
            Schemas.Add(XmlResources.Schemas.Encryption);
        }

        public EncryptionKeyBackupParser(Stream stream)
        {
            Contract.Requires(stream != null, "stream cannot be null.");
            // Reading Length needs a seekable stream; a non-seekable stream throws here before any
            // XML is read.
            Contract.Requires(stream.Length > 0, "stream length cannot be 0.");

            var doc = XDocument.Load(XmlReader.Create(stream), LoadOptions.None);

            // Warnings pass and only Error severity throws, so Root is set only for a document
            // with no schema errors.
            ValidationEventHandler validator = (obj, eventArgs) =>
            {
                if (eventArgs.Severity == XmlSeverityType.Error)
                {
                    throw new InvalidOperationException("Failed to validated Encryption key backup message against the schema.", eventArgs.Exception);
                }
            };
            doc.Validate(Schemas, validator);

            Contract.Assert(doc.Root != null, "document Root node is unexpectedly null.");
            Root = doc.Root;
        }
    }
}
