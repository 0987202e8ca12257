//------------------------------------------------------------------------------
// Classes of BootstrapData.xsd (the commands that install the management software).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/bootstrapdata.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("BootstrapData", Namespace = "http://www.evtenia.com/xml/msys/bootstrapdata.xsd", IsNullable = false)]
    public partial class BootstrapData
    {

        private BootstrapCommand[] bootstrapCommandField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("bootstrapCommand")]
        public BootstrapCommand[] bootstrapCommand
        {
            get { return this.bootstrapCommandField; }
            set { this.bootstrapCommandField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/bootstrapdata.xsd")]
    public partial class BootstrapCommand
    {

        private Bootstrapper bootstrapperField;

        private DistributionSite distributionSiteField;

        private TargetSite targetSiteField;

        private ProductInstanceSelector productInstanceField;

        private string subscriptionGroupIdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Bootstrapper bootstrapper
        {
            get { return this.bootstrapperField; }
            set { this.bootstrapperField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DistributionSite distributionSite
        {
            get { return this.distributionSiteField; }
            set { this.distributionSiteField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public TargetSite targetSite
        {
            get { return this.targetSiteField; }
            set { this.targetSiteField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ProductInstanceSelector productInstance
        {
            get { return this.productInstanceField; }
            set { this.productInstanceField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string subscriptionGroupId
        {
            get { return this.subscriptionGroupIdField; }
            set { this.subscriptionGroupIdField = value; }
        }

        private string publisherField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string publisher
        {
            get { return this.publisherField; }
            set { this.publisherField = value; }
        }

        private string addressField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string address
        {
            get { return this.addressField; }
            set { this.addressField = value; }
        }

        private string distributionAddressField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string distributionAddress
        {
            get { return this.distributionAddressField; }
            set { this.distributionAddressField = value; }
        }

        private string deliveryResultField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string deliveryResult
        {
            get { return this.deliveryResultField; }
            set { this.deliveryResultField = value; }
        }

        private string productLineField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string productLine
        {
            get { return this.productLineField; }
            set { this.productLineField = value; }
        }

        private string versionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version
        {
            get { return this.versionField; }
            set { this.versionField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/bootstrapdata.xsd")]
    public partial class Bootstrapper
    {

        private object itemField;

        private string nameField;

        private string argsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("unc", typeof(Unc))]
        [System.Xml.Serialization.XmlElementAttribute("custom", typeof(Custom))]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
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
        public string args
        {
            get { return this.argsField; }
            set { this.argsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/bootstrapdata.xsd")]
    public partial class ProductInstanceSelector
    {

        private string productLineField;

        private string versionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string productLine
        {
            get { return this.productLineField; }
            set { this.productLineField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version
        {
            get { return this.versionField; }
            set { this.versionField = value; }
        }
    }
}
