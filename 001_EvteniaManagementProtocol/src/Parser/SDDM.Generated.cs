//------------------------------------------------------------------------------
// Classes of SDDM.xsd (update manager messages; the update manager family is completed with its own issue).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("EntityEvent", Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd", IsNullable = false)]
    public partial class EntityEvent
    {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }
    }
}
