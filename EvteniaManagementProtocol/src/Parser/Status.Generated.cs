//------------------------------------------------------------------------------
// Classes of Status.xsd (the status envelope).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/status.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("status", Namespace = "http://www.evtenia.com/xml/msys/status.xsd", IsNullable = false)]
    public partial class status
    {

        private statusMeta metaField;

        private statusVersion versionField;

        private statusData dataField;

        private CompRes[] compResField;

        private object itemField;

        private string typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public statusMeta meta
        {
            get { return this.metaField; }
            set { this.metaField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public statusVersion version
        {
            get { return this.versionField; }
            set { this.versionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public statusData data
        {
            get { return this.dataField; }
            set { this.dataField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CompRes", Namespace = "com.evtenia\\msys\\csc")]
        public CompRes[] CompRes
        {
            get { return this.compResField; }
            set { this.compResField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AutoUpdateStatus", typeof(AutoUpdateStatus), Namespace = "http://www.evtenia.com/xml/msys/autoupdatestatus.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("Nac", typeof(Nac), Namespace = "http://www.evtenia.com/xml/msys/nacstatus.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("UpdateManagerStatus", typeof(UpdateManagerStatus), Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/status.xsd")]
    public partial class statusMeta
    {

        private string protocolVersionField;

        private string softwareVersionField;

        private System.DateTime timestampField;

        private int errorCodeField;

        private bool errorCodeSpecifiedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string protocolVersion
        {
            get { return this.protocolVersionField; }
            set { this.protocolVersionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string softwareVersion
        {
            get { return this.softwareVersionField; }
            set { this.softwareVersionField = value; }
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
        public int errorCode
        {
            get { return this.errorCodeField; }
            set { this.errorCodeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool errorCodeSpecified
        {
            get { return this.errorCodeSpecifiedField; }
            set { this.errorCodeSpecifiedField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/status.xsd")]
    public partial class statusVersion
    {

        private string numberField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string number
        {
            get { return this.numberField; }
            set { this.numberField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/status.xsd")]
    public partial class statusData
    {

        private string[] textField;

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text
        {
            get { return this.textField; }
            set { this.textField = value; }
        }
    }
}
