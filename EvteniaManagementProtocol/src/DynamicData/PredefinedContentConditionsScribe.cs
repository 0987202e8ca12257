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
    public class PredefinedContentConditionsScribe : Utils.DocumentScribe<predefinedContentConditions>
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
        /// Compiled once; unlike the non-validating variant, documents are checked against these
        /// schemas.
        /// </summary>
        static PredefinedContentConditionsScribe()
        {
            m_schemas = new XmlSchemaSet();
            m_schemas.Add(XmlResources.Schemas.Common);
            m_schemas.Add(XmlResources.Schemas.PredefinedContentConditions);
            m_schemas.Compile();
        }

        /// <summary>
        /// 
        /// Construct a predefined content scribe that scribes back and forth towards
        /// policy objects, and the internal xml representation of 
        /// messages, encoded in UTF8.
        /// 
        /// </summary>
        /// 
        public PredefinedContentConditionsScribe()
            : base(m_schemas, System.Text.Encoding.UTF8)
        { }

        /// <summary>
        /// 
        /// Construct a predefined content scribe that scribes back and forth towards
        /// policy objects, and the internal xml representation of  
        /// messages.
        /// 
        /// </summary>
        /// 
        /// <param name="encoding">
        /// Xml encoding to use
        /// </param>
        /// 
        public PredefinedContentConditionsScribe(System.Text.Encoding encoding)
            : base(m_schemas, encoding)
        {
        }
    }
}
