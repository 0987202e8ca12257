//------------------------------------------------------------------------------
// Classes of LegacyUpdatingPolicy.xsd (the legacy auto-update configurations read during migration).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("LegacyAUConfigurations", Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd", IsNullable = false)]
    public partial class LegacyAUConfigurations
    {

        private LegacyAUConfig[] aUConfigField;

        private LegacyIntelligentUpdating intelligent_updatingField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AUConfig")]
        public LegacyAUConfig[] AUConfig
        {
            get { return this.aUConfigField; }
            set { this.aUConfigField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LegacyIntelligentUpdating intelligent_updating
        {
            get { return this.intelligent_updatingField; }
            set { this.intelligent_updatingField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd")]
    public partial class LegacyAUConfig
    {

        private LegacyUpdateLocation primary_locationField;

        private LegacyUpdateLocation secondary_locationField;

        private LegacySchedule scheduleField;

        private LegacyLogging loggingField;

        private LegacyEvteniaAddress evtenia_addressField;

        private LegacyBootstrap bootstrapField;

        private string platformField;

        private string versionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LegacyUpdateLocation primary_location
        {
            get { return this.primary_locationField; }
            set { this.primary_locationField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LegacyUpdateLocation secondary_location
        {
            get { return this.secondary_locationField; }
            set { this.secondary_locationField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LegacySchedule schedule
        {
            get { return this.scheduleField; }
            set { this.scheduleField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LegacyLogging logging
        {
            get { return this.loggingField; }
            set { this.loggingField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LegacyEvteniaAddress evtenia_address
        {
            get { return this.evtenia_addressField; }
            set { this.evtenia_addressField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LegacyBootstrap bootstrap
        {
            get { return this.bootstrapField; }
            set { this.bootstrapField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string platform
        {
            get { return this.platformField; }
            set { this.platformField = value; }
        }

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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd")]
    public partial class LegacyUpdateLocation
    {

        private LegacyServer serverField;

        private LegacyProxy proxyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LegacyServer server
        {
            get { return this.serverField; }
            set { this.serverField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LegacyProxy proxy
        {
            get { return this.proxyField; }
            set { this.proxyField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd")]
    public partial class LegacyServer
    {

        private bool allowLocalConfigField;

        private bool allowLocalConfigSpecifiedField;

        private bool autoDialField;

        private bool autoDialSpecifiedField;

        private int bandwidthLimitField;

        private bool bandwidthLimitSpecifiedField;

        private string connectionAddressField;

        private string userNameField;

        private string userPasswordField;

        private bool useEvteniaField;

        private bool useEvteniaSpecifiedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AllowLocalConfig
        {
            get { return this.allowLocalConfigField; }
            set { this.allowLocalConfigField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowLocalConfigSpecified
        {
            get { return this.allowLocalConfigSpecifiedField; }
            set { this.allowLocalConfigSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AutoDial
        {
            get { return this.autoDialField; }
            set { this.autoDialField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoDialSpecified
        {
            get { return this.autoDialSpecifiedField; }
            set { this.autoDialSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int BandwidthLimit
        {
            get { return this.bandwidthLimitField; }
            set { this.bandwidthLimitField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BandwidthLimitSpecified
        {
            get { return this.bandwidthLimitSpecifiedField; }
            set { this.bandwidthLimitSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ConnectionAddress
        {
            get { return this.connectionAddressField; }
            set { this.connectionAddressField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UserName
        {
            get { return this.userNameField; }
            set { this.userNameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UserPassword
        {
            get { return this.userPasswordField; }
            set { this.userPasswordField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool UseEvtenia
        {
            get { return this.useEvteniaField; }
            set { this.useEvteniaField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseEvteniaSpecified
        {
            get { return this.useEvteniaSpecifiedField; }
            set { this.useEvteniaSpecifiedField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd")]
    public partial class LegacyProxy
    {

        private bool allowLocalConfigField;

        private bool allowLocalConfigSpecifiedField;

        private string proxyAddressField;

        private int proxyPortNumberField;

        private bool proxyPortNumberSpecifiedField;

        private int proxyTypeField;

        private bool proxyTypeSpecifiedField;

        private string proxyUserNameField;

        private string proxyUserPasswordField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AllowLocalConfig
        {
            get { return this.allowLocalConfigField; }
            set { this.allowLocalConfigField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowLocalConfigSpecified
        {
            get { return this.allowLocalConfigSpecifiedField; }
            set { this.allowLocalConfigSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProxyAddress
        {
            get { return this.proxyAddressField; }
            set { this.proxyAddressField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ProxyPortNumber
        {
            get { return this.proxyPortNumberField; }
            set { this.proxyPortNumberField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProxyPortNumberSpecified
        {
            get { return this.proxyPortNumberSpecifiedField; }
            set { this.proxyPortNumberSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ProxyType
        {
            get { return this.proxyTypeField; }
            set { this.proxyTypeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProxyTypeSpecified
        {
            get { return this.proxyTypeSpecifiedField; }
            set { this.proxyTypeSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProxyUserName
        {
            get { return this.proxyUserNameField; }
            set { this.proxyUserNameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProxyUserPassword
        {
            get { return this.proxyUserPasswordField; }
            set { this.proxyUserPasswordField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd")]
    public partial class LegacySchedule
    {

        private bool allowLocalConfigField;

        private bool allowLocalConfigSpecifiedField;

        private bool detectDialUpField;

        private bool detectDialUpSpecifiedField;

        private int frequencyField;

        private bool frequencySpecifiedField;

        private bool schedEnableField;

        private bool schedEnableSpecifiedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AllowLocalConfig
        {
            get { return this.allowLocalConfigField; }
            set { this.allowLocalConfigField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowLocalConfigSpecified
        {
            get { return this.allowLocalConfigSpecifiedField; }
            set { this.allowLocalConfigSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DetectDialUp
        {
            get { return this.detectDialUpField; }
            set { this.detectDialUpField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DetectDialUpSpecified
        {
            get { return this.detectDialUpSpecifiedField; }
            set { this.detectDialUpSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Frequency
        {
            get { return this.frequencyField; }
            set { this.frequencyField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FrequencySpecified
        {
            get { return this.frequencySpecifiedField; }
            set { this.frequencySpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SchedEnable
        {
            get { return this.schedEnableField; }
            set { this.schedEnableField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SchedEnableSpecified
        {
            get { return this.schedEnableSpecifiedField; }
            set { this.schedEnableSpecifiedField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd")]
    public partial class LegacyLogging
    {

        private bool allowLocalConfigField;

        private bool allowLocalConfigSpecifiedField;

        private bool logEnableField;

        private bool logEnableSpecifiedField;

        private string logFileNameField;

        private string logFilePathField;

        private int logLevelField;

        private bool logLevelSpecifiedField;

        private int maxLogFileSizeField;

        private bool maxLogFileSizeSpecifiedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AllowLocalConfig
        {
            get { return this.allowLocalConfigField; }
            set { this.allowLocalConfigField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowLocalConfigSpecified
        {
            get { return this.allowLocalConfigSpecifiedField; }
            set { this.allowLocalConfigSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool LogEnable
        {
            get { return this.logEnableField; }
            set { this.logEnableField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LogEnableSpecified
        {
            get { return this.logEnableSpecifiedField; }
            set { this.logEnableSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LogFileName
        {
            get { return this.logFileNameField; }
            set { this.logFileNameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LogFilePath
        {
            get { return this.logFilePathField; }
            set { this.logFilePathField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int LogLevel
        {
            get { return this.logLevelField; }
            set { this.logLevelField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LogLevelSpecified
        {
            get { return this.logLevelSpecifiedField; }
            set { this.logLevelSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int MaxLogFileSize
        {
            get { return this.maxLogFileSizeField; }
            set { this.maxLogFileSizeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxLogFileSizeSpecified
        {
            get { return this.maxLogFileSizeSpecifiedField; }
            set { this.maxLogFileSizeSpecifiedField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd")]
    public partial class LegacyBootstrap
    {

        private bool usePrimaryServerAddressField;

        private bool usePrimaryServerAddressSpecifiedField;

        private string locationField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool UsePrimaryServerAddress
        {
            get { return this.usePrimaryServerAddressField; }
            set { this.usePrimaryServerAddressField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UsePrimaryServerAddressSpecified
        {
            get { return this.usePrimaryServerAddressSpecifiedField; }
            set { this.usePrimaryServerAddressSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Location
        {
            get { return this.locationField; }
            set { this.locationField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd")]
    public partial class LegacyEvteniaAddress
    {

        private string addressField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string address
        {
            get { return this.addressField; }
            set { this.addressField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd")]
    public partial class LegacyIntelligentUpdating
    {

        private bool enabledField;

        private string subscriptionPolicyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Enabled
        {
            get { return this.enabledField; }
            set { this.enabledField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SubscriptionPolicy
        {
            get { return this.subscriptionPolicyField; }
            set { this.subscriptionPolicyField = value; }
        }
    }
}
