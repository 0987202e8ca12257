//------------------------------------------------------------------------------
// Classes of common.xsd (the policy envelope and the shared types).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/common.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("policy", Namespace = "http://www.evtenia.com/msys/sddm/common.xsd", IsNullable = false)]
    public partial class policy
    {

        private Comp compField;

        private object[] itemsField;

        private string typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "com.evtenia\\msys\\csc")]
        public Comp Comp
        {
            get { return this.compField; }
            set { this.compField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("configuration", typeof(configuration), Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("DeviceControlConfiguration", typeof(DeviceControlConfiguration), Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("PatchConfiguration", typeof(PatchConfiguration), Namespace = "http://www.evtenia.com/xml/msys/patchmanagement.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("UpstreamConfiguration", typeof(UpstreamConfiguration), Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("DownstreamConfiguration", typeof(DownstreamConfiguration), Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("SubscriptionConfiguration", typeof(SubscriptionConfiguration), Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("GeneralConfiguration", typeof(GeneralConfiguration), Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("ScheduleConfiguration", typeof(ScheduleConfiguration), Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("SubscriptionPolicy", typeof(SubscriptionPolicy), Namespace = "http://www.evtenia.com/xml/msys/subscriptionpolicy.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("UpdatingPolicy", typeof(UpdatingPolicy), Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd")]
        public object[] Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/common.xsd")]
    public partial class LocalisedName
    {

        private string languageCodeField;

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string languageCode
        {
            get { return this.languageCodeField; }
            set { this.languageCodeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/common.xsd")]
    public partial class LocalisedText
    {

        private string languageCodeField;

        private string textField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string languageCode
        {
            get { return this.languageCodeField; }
            set { this.languageCodeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string text
        {
            get { return this.textField; }
            set { this.textField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/common.xsd")]
    public partial class Tag
    {

        private int idRefField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int idRef
        {
            get { return this.idRefField; }
            set { this.idRefField = value; }
        }
    }
}
