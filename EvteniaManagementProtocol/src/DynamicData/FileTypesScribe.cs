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
    public class FileTypesScribe : Utils.DocumentScribe<fileTypes>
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
        static FileTypesScribe()
        {
            m_schemas = new XmlSchemaSet();
            m_schemas.Add(XmlResources.Schemas.Common);
            m_schemas.Add(XmlResources.Schemas.FileTypes);
            m_schemas.Compile();
        }

        /// <summary>
        /// 
        /// Construct a file types scribe that scribes back and forth towards
        /// policy objects, and the internal xml representation of 
        /// messages, encoded in UTF8.
        /// 
        /// </summary>
        /// 
        public FileTypesScribe()
            :
                base(m_schemas, System.Text.Encoding.UTF8)
        { }

        /// <summary>
        /// 
        /// Construct an file types scribe that scribes back and forth towards
        /// policy objects, and the internal xml representation of  
        /// messages.
        /// 
        /// </summary>
        /// 
        /// <param name="encoding">
        /// Xml encoding to use
        /// </param>
        /// 
        public FileTypesScribe(System.Text.Encoding encoding)
            :
                base(m_schemas, encoding)
        {
        }
    }
}
