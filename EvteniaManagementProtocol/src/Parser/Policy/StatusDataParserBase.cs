using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Evtenia.Management.Protocol.Parser.Policy
{
    /// <summary>
    /// Base of the parsers of a product status document (the data of a status envelope): loads the
    /// document, validates it against <see cref="Schemas"/> and exposes its root status element.
    /// </summary>
    public abstract class StatusDataParserBase
    {
        /// <summary>
        /// The name of the root element of a product status document.
        /// </summary>
        private const string StatusElementName = "status";

        /// <summary>
        /// Gets or sets the schemas the document is validated against; a derived parser sets them in
        /// its static constructor.
        /// </summary>
        protected static XmlSchemaSet Schemas { get; set; }

        /// <summary>
        /// Gets the root status element of the document.
        /// </summary>
        public XElement Root { get; private set; }

        /// <summary>
        /// Loads and validates the status document.
        /// </summary>
        /// <param name="stream">The stream holding the status document.</param>
        /// <exception cref="XmlException">if the document is not well formed, or not valid against the schemas</exception>
        /// <exception cref="InvalidDataException">if the document has no status element</exception>
        protected StatusDataParserBase(Stream stream)
        {
            Contract.Requires(stream != null, "stream cannot be null.");
            Contract.Requires(Schemas != null, "The status schemas are not set.");

            XDocument doc = XDocument.Load(XmlReader.Create(stream), LoadOptions.None);

            // Only errors are rejected; warnings (content the schemas do not describe) pass.
            ValidationEventHandler validator = (obj, eventArgs) =>
            {
                if (eventArgs.Severity == XmlSeverityType.Error)
                {
                    throw new XmlException("Failed to validate the status data against the schema: " + eventArgs.Message, eventArgs.Exception);
                }
            };
            doc.Validate(Schemas, validator);

            if (doc.Root == null || doc.Root.Name.LocalName != StatusElementName)
            {
                throw new InvalidDataException("The status data has no status element.");
            }

            this.Root = doc.Root;
        }
    }
}
