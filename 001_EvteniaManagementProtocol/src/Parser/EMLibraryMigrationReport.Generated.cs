//------------------------------------------------------------------------------
// Classes of EMLibraryMigrationReport.xsd (the report of a migration: actions, warnings and errors).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("MigrationReport", Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd", IsNullable = false)]
    public partial class MigrationReport
    {

        private Duration durationField;

        private Share shareField;

        private Actions actionsField;

        private Warnings warningsField;

        private Errors errorsField;

        private string hostNameField;

        private string endpointAddressField;

        private bool acknowledgedField;

        private string protocolVersionField;

        private MigrationResult resultField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Duration duration
        {
            get { return this.durationField; }
            set { this.durationField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Share share
        {
            get { return this.shareField; }
            set { this.shareField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Actions actions
        {
            get { return this.actionsField; }
            set { this.actionsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Warnings warnings
        {
            get { return this.warningsField; }
            set { this.warningsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Errors errors
        {
            get { return this.errorsField; }
            set { this.errorsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string hostName
        {
            get { return this.hostNameField; }
            set { this.hostNameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string endpointAddress
        {
            get { return this.endpointAddressField; }
            set { this.endpointAddressField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool acknowledged
        {
            get { return this.acknowledgedField; }
            set { this.acknowledgedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string protocolVersion
        {
            get { return this.protocolVersionField; }
            set { this.protocolVersionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MigrationResult result
        {
            get { return this.resultField; }
            set { this.resultField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class Duration
    {

        private System.DateTime startField;

        private System.DateTime endField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime start
        {
            get { return this.startField; }
            set { this.startField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime end
        {
            get { return this.endField; }
            set { this.endField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class Share
    {

        private string uriField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string uri
        {
            get { return this.uriField; }
            set { this.uriField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class Actions
    {

        private Action[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AppliedUpdatingPolicyToGroup", typeof(AppliedUpdatingPolicyToGroup))]
        [System.Xml.Serialization.XmlElementAttribute("MigratedLegacyUpdatingPolicy", typeof(MigratedLegacyUpdatingPolicy))]
        [System.Xml.Serialization.XmlElementAttribute("SkippedLegacyUpdatingPolicy", typeof(SkippedLegacyUpdatingPolicy))]
        [System.Xml.Serialization.XmlElementAttribute("CreatedSubscriptionPolicy", typeof(CreatedSubscriptionPolicy))]
        [System.Xml.Serialization.XmlElementAttribute("CreatedUpdatingPolicy", typeof(CreatedUpdatingPolicy))]
        [System.Xml.Serialization.XmlElementAttribute("CreatedUpstreamPolicy", typeof(CreatedUpstreamPolicy))]
        [System.Xml.Serialization.XmlElementAttribute("MigratedManagedCid", typeof(MigratedManagedCid))]
        [System.Xml.Serialization.XmlElementAttribute("MigratedUnmanagedCid", typeof(MigratedUnmanagedCid))]
        public Action[] Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class Warnings
    {

        private Warning[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DidNotApplyUpdatingPolicyToGroup", typeof(DidNotApplyUpdatingPolicyToGroup))]
        [System.Xml.Serialization.XmlElementAttribute("CouldNotConvertEMLibrarySchedules", typeof(CouldNotConvertEMLibrarySchedules))]
        [System.Xml.Serialization.XmlElementAttribute("EmLibraryPublishesPackageButHasNoCidForIt", typeof(EmLibraryPublishesPackageButHasNoCidForIt))]
        public Warning[] Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class Errors
    {

        private Error[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ProcessingError", typeof(ProcessingError))]
        public Error[] Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class Action
    {

        private System.DateTime atField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime at
        {
            get { return this.atField; }
            set { this.atField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class AppliedUpdatingPolicyToGroup : Action
    {

        private string groupField;

        private string updatingPolicyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string group
        {
            get { return this.groupField; }
            set { this.groupField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string updatingPolicy
        {
            get { return this.updatingPolicyField; }
            set { this.updatingPolicyField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class MigratedLegacyUpdatingPolicy : Action
    {

        private string nameField;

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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class SkippedLegacyUpdatingPolicy : Action
    {

        private string nameField;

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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CreatedSubscriptionPolicy : Action
    {

        private string nameField;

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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CreatedUpdatingPolicy : Action
    {

        private string nameField;

        private string legacyUpdatingPolicyField;

        private string subscriptionPolicyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string legacyUpdatingPolicy
        {
            get { return this.legacyUpdatingPolicyField; }
            set { this.legacyUpdatingPolicyField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string subscriptionPolicy
        {
            get { return this.subscriptionPolicyField; }
            set { this.subscriptionPolicyField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CreatedUpstreamPolicy : Action
    {

        private string uriField;

        private bool useEMLibraryProxySettingsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string uri
        {
            get { return this.uriField; }
            set { this.uriField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool useEMLibraryProxySettings
        {
            get { return this.useEMLibraryProxySettingsField; }
            set { this.useEMLibraryProxySettingsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class MigratedManagedCid : Action
    {

        private string legacyUpdatingPolicyField;

        private string subscriptionPolicyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string legacyUpdatingPolicy
        {
            get { return this.legacyUpdatingPolicyField; }
            set { this.legacyUpdatingPolicyField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string subscriptionPolicy
        {
            get { return this.subscriptionPolicyField; }
            set { this.subscriptionPolicyField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class MigratedUnmanagedCid : Action
    {

        private string subscriptionPolicyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string subscriptionPolicy
        {
            get { return this.subscriptionPolicyField; }
            set { this.subscriptionPolicyField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class Warning
    {

        private System.DateTime atField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime at
        {
            get { return this.atField; }
            set { this.atField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class DidNotApplyUpdatingPolicyToGroup : Warning
    {

        private string groupField;

        private string legacyUpdatingPolicyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string group
        {
            get { return this.groupField; }
            set { this.groupField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string legacyUpdatingPolicy
        {
            get { return this.legacyUpdatingPolicyField; }
            set { this.legacyUpdatingPolicyField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CouldNotConvertEMLibrarySchedules : Warning
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class EmLibraryPublishesPackageButHasNoCidForIt : Warning
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class Error
    {

        private System.DateTime atField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime at
        {
            get { return this.atField; }
            set { this.atField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class ProcessingError : Error
    {

        private ProcessingErrorType typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ProcessingErrorType type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }
    }
}
