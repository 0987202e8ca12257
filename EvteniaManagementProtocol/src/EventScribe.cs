using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Evtenia.Management.Protocol
{
    /// <summary>
    /// Class that implements an interface between the code (for where nodes reside, 
    /// what is the expected nodes and type, conversion between xml and programmatic
    /// representation, content schema validation, etc), and the say the programmer does
    /// not need to know how to much about XML.
    /// </summary>
    /// 
    public class EventScribe<Node> : Utils.DocumentScribe<Node> where Node : new()
    {
        /// <summary>
        /// collect all relevant message schemas.
        /// These are validated upon construction of this predicate. 
        /// </summary>
        /// 
        static readonly XmlSchemaSet m_schemas;

        /// <summary>
        /// Shared compiled schema set per closed generic type.
        /// </summary>
        static EventScribe()
        {
            m_schemas = new XmlSchemaSet();
            m_schemas.Add(XmlResources.Schemas.Common);
            m_schemas.Add(XmlResources.Schemas.GenericEventMessage);
            m_schemas.Compile();
        }

        /// <summary> Construct an event scriber (writer) that scribes back and forth towards
        /// policy objects, and the internal xml representation of policy
        /// messages, encoded in Unicode.
        /// </summary>
        /// 
        public EventScribe()
            :
                base(m_schemas, System.Text.Encoding.Unicode)
        {}

        /// <summary> Construct an event scriber (writer) that scribes back and forth towards
        /// policy objects, and the internal xml representation of policy
        /// messages, encoded in Unicode.
        /// </summary>
        /// 
        public EventScribe(System.Text.Encoding encoding, ValidationType validationType)
            :
                base(m_schemas, encoding, null, validationType)
        {}
    }

    /// <summary>
    /// Notifications are written as UTF-8 and are never validated against the schema.
    /// </summary>
    public class NotificationScribe : EventScribe<Evtenia.Management.Protocol.Parser.NotificationType>
    {
        public NotificationScribe()
            : base(System.Text.Encoding.UTF8, System.Xml.ValidationType.None)
        {}
    }
}
