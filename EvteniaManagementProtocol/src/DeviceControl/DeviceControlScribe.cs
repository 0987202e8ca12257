using System.Xml.Schema;
using System.Xml.Serialization;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Protocol.DeviceControl
{
    /// <summary>
    /// Class that implements an interface between the code (for where nodes
    /// reside, what is the expected nodes and type, conversion between xml
    /// and programatic representation, content schema validation, etc), and
    /// the say the programmer does not need to know how to much about XML.
    /// </summary>
    /// 
    public class DeviceControlScribe : Utils.DocumentScribe<policy>
    {
        /// <summary>
        /// collect all relevant message schemas.
        /// These are validated upon construction of this predicate. 
        /// </summary>
        private static readonly XmlSchemaSet m_schemas;

        /// <summary>
        /// Schemas are compiled once for all instances; a schema error surfaces on first use of the
        /// type.
        /// </summary>
        static DeviceControlScribe()
        {
            m_schemas = new XmlSchemaSet();
            m_schemas.Add(Protocol.XmlResources.Schemas.Common);
            m_schemas.Add(Protocol.XmlResources.Schemas.DeviceControl);
            m_schemas.Compile();
        }

        /// <summary>
        /// Construct a Device Control policy scriber that scribes back and forth towards
        /// policy objects, and the internal xml representation of policy
        /// messages, encoded in Unicode.
        /// </summary>
        /// 
        public DeviceControlScribe()
            :
            base(m_schemas, System.Text.Encoding.Unicode)
        {
        }

        /// <summary>
        /// Construct a Device Control policy scriber that scribes back and forth towards
        /// policy objects, and the internal xml representation of policy
        /// messages.
        /// </summary>
        /// 
        /// <param name="encoding">
        /// Xml encoding to use
        /// </param>
        /// 
        public DeviceControlScribe(System.Text.Encoding encoding)
            :
            base(m_schemas, encoding)
        {
        }
    }
}
