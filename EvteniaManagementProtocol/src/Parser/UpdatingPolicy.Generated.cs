//------------------------------------------------------------------------------
// Classes of UpdatingPolicy.xsd (the updating policy block of a policy).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("UpdatingPolicy", Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd", IsNullable = false)]
    public partial class UpdatingPolicy
    {

        private UpdateLocation[] updateLocationField;

        private UpdateLogging loggingField;

        private UpdateSchedule scheduleField;

        private UpdateBootstrap bootstrapField;

        private IntelligentUpdating intelligentUpdatingField;

        private SubscriptionPolicySelector subscriptionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("updateLocation")]
        public UpdateLocation[] updateLocation
        {
            get { return this.updateLocationField; }
            set { this.updateLocationField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public UpdateLogging logging
        {
            get { return this.loggingField; }
            set { this.loggingField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public UpdateSchedule schedule
        {
            get { return this.scheduleField; }
            set { this.scheduleField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public UpdateBootstrap bootstrap
        {
            get { return this.bootstrapField; }
            set { this.bootstrapField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public IntelligentUpdating intelligentUpdating
        {
            get { return this.intelligentUpdatingField; }
            set { this.intelligentUpdatingField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SubscriptionPolicySelector subscription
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd")]
    public partial class UpdateLocation
    {

        private SourceSite sourceSiteField;

        private int bandwidthField;

        private MacProtocol macProtocolField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SourceSite sourceSite
        {
            get { return this.sourceSiteField; }
            set { this.sourceSiteField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int bandwidth
        {
            get { return this.bandwidthField; }
            set { this.bandwidthField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MacProtocol macProtocol
        {
            get { return this.macProtocolField; }
            set { this.macProtocolField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd")]
    public partial class UpdateLogging
    {

        private bool enabledField;

        private int maxSizeField;

        private UpdateLoggingLogLevel logLevelField;

        private int numDaysToKeepField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool enabled
        {
            get { return this.enabledField; }
            set { this.enabledField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int maxSize
        {
            get { return this.maxSizeField; }
            set { this.maxSizeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public UpdateLoggingLogLevel logLevel
        {
            get { return this.logLevelField; }
            set { this.logLevelField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int numDaysToKeep
        {
            get { return this.numDaysToKeepField; }
            set { this.numDaysToKeepField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd")]
    public partial class UpdateSchedule
    {

        private bool autoUpdateField;

        private int updateFrequencyField;

        private bool useDialUpField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool autoUpdate
        {
            get { return this.autoUpdateField; }
            set { this.autoUpdateField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int updateFrequency
        {
            get { return this.updateFrequencyField; }
            set { this.updateFrequencyField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool useDialUp
        {
            get { return this.useDialUpField; }
            set { this.useDialUpField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd")]
    public partial class UpdateBootstrap
    {

        private bool usePrimaryField;

        private string alternativePathField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool usePrimary
        {
            get { return this.usePrimaryField; }
            set { this.usePrimaryField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string alternativePath
        {
            get { return this.alternativePathField; }
            set { this.alternativePathField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd")]
    public partial class IntelligentUpdating
    {

        private bool enabledField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool enabled
        {
            get { return this.enabledField; }
            set { this.enabledField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd")]
    public partial class SubscriptionPolicySelector
    {

        private string identityTagField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string identityTag
        {
            get { return this.identityTagField; }
            set { this.identityTagField = value; }
        }
    }
}
