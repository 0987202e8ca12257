using System.Xml.Schema;
using System.Xml.Serialization;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Protocol.DynamicData
{
    /// <summary>
    /// Class that implements an interface between the solution code and xml data 
    /// interchange, both to and from the supporting schemas for validation.
    /// </summary>
    public class ApplicationsScribe : Utils.DocumentScribe<applications>
    {
        /// <summary>
        /// collect all relevant message schemas.
        /// These are validated upon construction of this predicate. 
        /// </summary>
        private static readonly XmlSchemaSet m_schemas;

        /// <summary>
        /// Compiled once; both constructors share this set.
        /// </summary>
        static ApplicationsScribe()
        {
            m_schemas = new XmlSchemaSet();
            m_schemas.Add(XmlResources.Schemas.Common);
            m_schemas.Add(XmlResources.Schemas.Applications);
            m_schemas.Compile();
        }

        /// <summary>
        /// Construct a applications scribe that scribes back and forth towards
        /// policy objects, and the internal xml representation of 
        /// messages, encoded in UTF8.
        /// </summary>
        public ApplicationsScribe()
            :
            base(m_schemas, System.Text.Encoding.UTF8)
        {
        }

        /// <summary>
        /// Construct an applications scribe that scribes back and forth towards
        /// policy objects, and the internal xml representation of  
        /// messages.
        /// </summary>
        /// <param name="encoding">
        /// Xml encoding to use
        /// </param>
        public ApplicationsScribe(System.Text.Encoding encoding)
            :
            base(m_schemas, encoding)
        {

        }
    }
}
