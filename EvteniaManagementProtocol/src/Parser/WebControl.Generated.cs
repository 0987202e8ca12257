//------------------------------------------------------------------------------
// Classes of WebControl.xsd (web control events and status).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/webcontrol.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("WebControlEvent", Namespace = "http://www.evtenia.com/xml/msys/webcontrol.xsd", IsNullable = false)]
    public partial class WebControlEvent
    {

        private System.DateTime timestampField;

        private string nameField;

        private string domainField;

        private string referringUrlField;

        private string ruleIdField;

        private string userDomainField;

        private string userNameField;

        private string actionField;

        private string reasonField;

        private int categoryField;

        public WebControlEvent()
        {
            this.categoryField = 0;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime timestamp
        {
            get { return this.timestampField; }
            set { this.timestampField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string domain
        {
            get { return this.domainField; }
            set { this.domainField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string referringUrl
        {
            get { return this.referringUrlField; }
            set { this.referringUrlField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ruleId
        {
            get { return this.ruleIdField; }
            set { this.ruleIdField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string userDomain
        {
            get { return this.userDomainField; }
            set { this.userDomainField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string userName
        {
            get { return this.userNameField; }
            set { this.userNameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string action
        {
            get { return this.actionField; }
            set { this.actionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string reason
        {
            get { return this.reasonField; }
            set { this.reasonField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int category
        {
            get { return this.categoryField; }
            set { this.categoryField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/webcontrol.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("WebControlStatus", Namespace = "http://www.evtenia.com/xml/msys/webcontrol.xsd", IsNullable = false)]
    public partial class WebControlStatus
    {

        private string agentVersionField;

        private bool enabledField;

        public WebControlStatus()
        {
            this.enabledField = false;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string agentVersion
        {
            get { return this.agentVersionField; }
            set { this.agentVersionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool enabled
        {
            get { return this.enabledField; }
            set { this.enabledField = value; }
        }
    }
}
