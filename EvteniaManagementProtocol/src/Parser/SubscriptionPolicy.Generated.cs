//------------------------------------------------------------------------------
// Classes of SubscriptionPolicy.xsd (the subscription policy block of a policy).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/subscriptionpolicy.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("SubscriptionPolicy", Namespace = "http://www.evtenia.com/xml/msys/subscriptionpolicy.xsd", IsNullable = false)]
    public partial class SubscriptionPolicy
    {

        private Subscription[] subscriptionField;

        private string shortTagField;

        private bool fixedVersionRolloverField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("subscription")]
        public Subscription[] subscription
        {
            get { return this.subscriptionField; }
            set { this.subscriptionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string shortTag
        {
            get { return this.shortTagField; }
            set { this.shortTagField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool fixedVersionRollover
        {
            get { return this.fixedVersionRolloverField; }
            set { this.fixedVersionRolloverField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/subscriptionpolicy.xsd")]
    public partial class ProductReleaseSelector
    {

        private string productLineField;

        private string baseVersionField;

        private string versionField;

        private ProductReleaseType typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string productLine
        {
            get { return this.productLineField; }
            set { this.productLineField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string baseVersion
        {
            get { return this.baseVersionField; }
            set { this.baseVersionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version
        {
            get { return this.versionField; }
            set { this.versionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ProductReleaseType type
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/subscriptionpolicy.xsd")]
    public partial class Subscription : ProductReleaseSelector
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
