using System.Xml.Schema;
using System.Xml.Serialization;

namespace Evtenia.Management.Protocol.DataControl
{
    /// <summary>
    /// Class that implements an interface between the code (for where nodes
    /// reside, what is the expected nodes and type, conversion between xml
    /// and programatic representation, content schema validation, etc), and
    /// the say the programmer does not need to know how to much about XML.
    /// </summary>
    /// 
    public class DataControlScribe<Node> : Utils.DocumentScribe<Node> where Node : new()
    {
        /// <summary>
        /// collect all relevant message schemas. These are validated upon
        /// construction of this predicate. 
        /// </summary>
        static readonly XmlSchemaSet schemas;

        /// <summary>
        /// Runs once per closed generic type, so each Node type gets its own schema set built from
        /// the same common and data-control schemas.
        /// </summary>
        static DataControlScribe()
        {
            schemas = new XmlSchemaSet();
            schemas.Add(Protocol.XmlResources.Schemas.Common);
            schemas.Add(Protocol.XmlResources.Schemas.DataControl);
            // Compiling here surfaces broken or conflicting schemas when the type is first used,
            // rather than on the first message.
            schemas.Compile();
        }

        /// <summary>
        /// Construct a policy scriber that scribes back and forth towards
        /// policy objects, and the internal xml representation of policy
        /// messages, encoded in Unicode.
        /// </summary>
        /// 
        public DataControlScribe()
            :
                base(schemas, System.Text.Encoding.Unicode)
        {}

        /// <summary>
        /// Construct a policy scriber that scribes back and forth towards
        /// policy objects, and the internal xml representation of policy
        /// messages.
        /// </summary>
        /// 
        /// <param name="encoding">
        /// Xml encoding to use
        /// </param>
        /// 
        public DataControlScribe(System.Text.Encoding encoding)
            :
                base(schemas, encoding)
        {}
    }

    /// <summary>
    /// Each scribe below fixes the node type and takes the default Unicode encoding; use the
    /// generic class directly for another encoding.
    /// </summary>
    public class ContentConditionScribe : DataControlScribe<Protocol.Parser.contentConditions>
    {
        public ContentConditionScribe()
            : base()
        { }
    }

    /// <summary>
    /// Rule lists share the data-control schema set with every other scribe in this file.
    /// </summary>
    public class RuleScribe : DataControlScribe<Protocol.Parser.rules>
    {
        public RuleScribe()
            : base()
        { }
    }

    public class ContentRuleScribe : DataControlScribe<Protocol.Parser.contentRule>
    {
        public ContentRuleScribe()
            : base()
        { }
    }

    public class FileRuleScribe : DataControlScribe<Protocol.Parser.fileRule>
    {
        public FileRuleScribe()
            : base()
        { }
    }

    public class PolicyScribe : DataControlScribe<Protocol.Parser.policy>
    {
        public PolicyScribe()
            : base()
        { }
    }
}
