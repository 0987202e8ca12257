using System.Xml.Schema;
using System.Xml.Serialization;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Protocol.DynamicData
{
    /// <summary>
    /// 
    /// Class that implements an interface between the solution code and xml data 
    /// interchange, both to and from the supporting schemas for validation.
    /// 
    /// </summary>
    /// 
    public class DeviceTypesScribe : Utils.DocumentScribe<deviceTypes>
    {
        /// <summary>
        /// 
        /// collect all relevant message schemas.
        /// 
        /// These are validated upon construction of this predicate. 
        /// 
        /// </summary>
        /// 
        private static readonly XmlSchemaSet m_schemas;

        /// <summary>
        /// Compiled once and shared by all instances of this scribe.
        /// </summary>
        static DeviceTypesScribe()
        {
            m_schemas = new XmlSchemaSet();
            m_schemas.Add(XmlResources.Schemas.Common);
            m_schemas.Add(XmlResources.Schemas.DeviceTypes);
            m_schemas.Compile();
        }

        /// <summary>
        /// 
        /// Construct a device types scribe that scribes back and forth towards
        /// policy objects, and the internal xml representation of 
        /// messages, encoded in UTF8.
        /// 
        /// </summary>
        /// 
        public DeviceTypesScribe()
            :
                base(m_schemas, System.Text.Encoding.UTF8)
        {}

        /// <summary>
        /// 
        /// Construct an applications scribe that scribes back and forth towards
        /// policy objects, and the internal xml representation of  
        /// messages.
        /// 
        /// </summary>
        /// 
        /// <param name="encoding">
        /// Xml encoding to use
        /// </param>
        /// 
        public DeviceTypesScribe(System.Text.Encoding encoding)
            :
                base(m_schemas, encoding)
        {
        }
    }
}
