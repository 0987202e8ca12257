//------------------------------------------------------------------------------
// Classes of SubscriptionData.xsd (publishers, subscriptions and distributions).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/subscriptiondata.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("SubscriptionData", Namespace = "http://www.evtenia.com/xml/msys/subscriptiondata.xsd", IsNullable = false)]
    public partial class SubscriptionData
    {

        private SubscriptionDataPublishers publishersField;

        private SubscriptionDataSubscriptions subscriptionsField;

        private SubscriptionDataDistributions distributionsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SubscriptionDataPublishers publishers
        {
            get { return this.publishersField; }
            set { this.publishersField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SubscriptionDataSubscriptions subscriptions
        {
            get { return this.subscriptionsField; }
            set { this.subscriptionsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SubscriptionDataDistributions distributions
        {
            get { return this.distributionsField; }
            set { this.distributionsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/subscriptiondata.xsd")]
    public partial class SubscriptionDataPublishers
    {

        private SubscriptionDataPublisher[] publisherField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("publisher")]
        public SubscriptionDataPublisher[] publisher
        {
            get { return this.publisherField; }
            set { this.publisherField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/subscriptiondata.xsd")]
    public partial class SubscriptionDataPublisher
    {

        private string identityTagField;

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string identityTag
        {
            get { return this.identityTagField; }
            set { this.identityTagField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/subscriptiondata.xsd")]
    public partial class SubscriptionDataSubscriptions
    {

        private SubscriptionDataSubscription[] subscriptionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("subscription")]
        public SubscriptionDataSubscription[] subscription
        {
            get { return this.subscriptionField; }
            set { this.subscriptionField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/subscriptiondata.xsd")]
    public partial class SubscriptionDataSubscription
    {

        private string identityTagField;

        private string nameField;

        private string shortTagField;

        private string consumerField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string identityTag
        {
            get { return this.identityTagField; }
            set { this.identityTagField = value; }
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
        public string shortTag
        {
            get { return this.shortTagField; }
            set { this.shortTagField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string consumer
        {
            get { return this.consumerField; }
            set { this.consumerField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/subscriptiondata.xsd")]
    public partial class SubscriptionDataDistributions
    {

        private SubscriptionDataDistribution[] distributionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("distribution")]
        public SubscriptionDataDistribution[] distribution
        {
            get { return this.distributionField; }
            set { this.distributionField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/subscriptiondata.xsd")]
    public partial class SubscriptionDataDistribution
    {

        private string publisherField;

        private string subscriptionField;

        private string siteIdField;

        private string addressField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string publisher
        {
            get { return this.publisherField; }
            set { this.publisherField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string subscription
        {
            get { return this.subscriptionField; }
            set { this.subscriptionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string siteId
        {
            get { return this.siteIdField; }
            set { this.siteIdField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string address
        {
            get { return this.addressField; }
            set { this.addressField = value; }
        }
    }
}
