//------------------------------------------------------------------------------
// Classes of AutoUpdateStatus.xsd (auto-update status).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/autoupdatestatus.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("AutoUpdateStatus", Namespace = "http://www.evtenia.com/xml/msys/autoupdatestatus.xsd", IsNullable = false)]
    public partial class AutoUpdateStatus
    {

        private AutoUpdateStatusEndpoint endpointField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public AutoUpdateStatusEndpoint endpoint
        {
            get { return this.endpointField; }
            set { this.endpointField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/autoupdatestatus.xsd")]
    public partial class AutoUpdateStatusEndpoint
    {

        private string idField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }
    }
}
