using System;
using System.Xml.Linq;
using Evtenia.Management.Encryption;
using System.Globalization;
using System.Xml.Schema;

namespace Evtenia.Management.Protocol.Encryption
{
    /// <summary>
    /// Parser for Encryption events.
    /// 
    /// For now, this class only extracts some commonly used attributes (<see cref="EncryptionMessage" />)and 
    /// to distinguish between the main sub-messages in an event (<see cref="Message" />). The message string
    /// is not parsed apart from that, as the Evtenia Security Center only needs to reproduce it as-is.
    /// </summary>
    public class EncryptionEventParser
    {
        public string Id { get; private set; }
        public DateTime Timestamp { get; private set; }
        public string User { get; private set; }
        public string Domain { get; private set; }
        public EncryptionEventMessageLevel MessageLevel { get; private set; }
        public string MessageCode { get; private set; }
        public string Message { get; private set; }

        private static XmlSchemaSet Schemas { get; set; }

        /// <summary>
        /// The set is built once and shared by every parser instance.
        /// </summary>
        static EncryptionEventParser()
        {
            Schemas = new XmlSchemaSet();
            Schemas.Add(XmlResources.Schemas.Encryption);
        }

        /// <summary>
        /// Parses a valid <c>encryptionEvent</c> node from <paramref name="doc"/>.
        /// </summary>
        public EncryptionEventParser(XDocument doc)
        {
            Contract.Requires(doc != null, "doc cannot be null.");

            // Only errors abort; warnings are ignored.
            ValidationEventHandler validator = delegate(object obj, ValidationEventArgs eventArgs)
            {
                if (eventArgs.Severity == XmlSeverityType.Error)
                {
                    throw new InvalidOperationException("Failed to validated Encryption event against the schema.", eventArgs.Exception);
                }
            };
            doc.Validate(Schemas, validator);

            Contract.Assert(doc.Root != null, "document Root node is unexpectedly null.");
            XNamespace ns = XmlResources.Schemas.Encryption.TargetNamespace;
            // The schema alone may accept other root elements from this namespace, so the root
            // name is checked explicitly.
            if (doc.Root.Name != ns + "encryptionEvent")
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    "Incorrect root node: {0}:{1} should be {0}:encryptionEvent.", ns, doc.Root.Name.LocalName));
            }

            // A missing id becomes an empty string and then fails the assertion below.
            Id = doc.Root.Attribute("id", string.Empty);
            Contract.Assert(!string.IsNullOrEmpty(Id), "Missing ID attribute.");

            Timestamp = doc.Root.Attribute("timestamp", DateTime.MinValue);
            User = doc.Root.Attribute("user", string.Empty);
            Domain = doc.Root.Attribute("domain", string.Empty);
            // An unknown or missing level maps to Unknown instead of failing the parse. Enum.Parse
            // is case-sensitive here, so "error" does not match "Error".
            try
            {
                MessageLevel = (EncryptionEventMessageLevel)Enum.Parse(typeof(EncryptionEventMessageLevel), doc.Root.Attribute("level", "Unknown"));
            }
            catch (ArgumentException)
            {
                MessageLevel = EncryptionEventMessageLevel.Unknown;
            }

            
            // Extract the message subnode...
            var msgElement = doc.Root.Element(ns + "message");
            if (msgElement == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, 
                    "Missing element: {0}:encryptionEvent:message.", ns));
            }

            // The code is required; an absent attribute yields an empty string and fails the
            // assertion.
            MessageCode = msgElement.Attribute("code", string.Empty);
            Contract.Assert(!string.IsNullOrEmpty(MessageCode), "Missing code attribute on message node.");
            
            // ...and capture its entire sub-tree. 
            // For now, we simply pass this on to SSC for presentation.
            Message = msgElement.ToString(SaveOptions.DisableFormatting);
        }
    }
}
