using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Protocol
{
    /// <summary>
    /// Serializer class that knows how to deserialize an XML file into a EM Core model
    /// </summary>
    public class Scribe : DocumentScribe
    {
        /// <summary>
        /// Create a new Scribe to work with EM documents.
        /// </summary>
        public Scribe() :
            base(XmlResources.Schemas.AllSchemas)
        {
        }

        /// <summary>
        /// Reads with the base class ReaderSettings, so input passes through the same reader
        /// configuration as other scribe operations; the result must be cast by the caller. A new
        /// XmlSerializer is built on each call.
        /// </summary>
        public object FromXml(Stream input, System.Type topLevelNodeType)
        {
            XmlSerializer serializer = new XmlSerializer(topLevelNodeType);
            XmlReader xmlReader = XmlReader.Create(input, ReaderSettings);
            return serializer.Deserialize(xmlReader);
        }

        /// <summary>
        /// Throws InvalidCastException if the deserialized object is not a T.
        /// </summary>
        public T FromXml<T>(Stream input)
        {
            return (T)FromXml(input, typeof(T));
        }
    }
}
