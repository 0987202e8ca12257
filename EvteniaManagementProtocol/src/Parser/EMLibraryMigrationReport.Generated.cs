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
        [System.Xml.Serialization.XmlElementAttribute("SentMigrationCheckRequest", typeof(SentMigrationCheckRequest))]
        [System.Xml.Serialization.XmlElementAttribute("ReceivedMigrationCheckReply", typeof(ReceivedMigrationCheckReply))]
        [System.Xml.Serialization.XmlElementAttribute("SentMigrationDataDeleteRequest", typeof(SentMigrationDataDeleteRequest))]
        [System.Xml.Serialization.XmlElementAttribute("ReceivedMigrationDataDeletedReply", typeof(ReceivedMigrationDataDeletedReply))]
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
        [System.Xml.Serialization.XmlElementAttribute("EMLibraryHasNoCids", typeof(EMLibraryHasNoCids))]
        [System.Xml.Serialization.XmlElementAttribute("EMLibraryHasNoMigratableCids", typeof(EMLibraryHasNoMigratableCids))]
        [System.Xml.Serialization.XmlElementAttribute("CidIsReferencingUnknownEMLibraryPackage", typeof(CidIsReferencingUnknownEMLibraryPackage))]
        [System.Xml.Serialization.XmlElementAttribute("CidHasAMalformedAddress", typeof(CidHasAMalformedAddress))]
        [System.Xml.Serialization.XmlElementAttribute("CidIsStale", typeof(CidIsStale))]
        [System.Xml.Serialization.XmlElementAttribute("CouldNotFindMatchingProductInstanceForEMLibraryPackage", typeof(CouldNotFindMatchingProductInstanceForEMLibraryPackage))]
        [System.Xml.Serialization.XmlElementAttribute("LegacyUpdatingPolicyAppearsToBeCorrupt", typeof(LegacyUpdatingPolicyAppearsToBeCorrupt))]
        [System.Xml.Serialization.XmlElementAttribute("LegacyUpdatingPolicyHasNoCidsConfigured", typeof(LegacyUpdatingPolicyHasNoCidsConfigured))]
        [System.Xml.Serialization.XmlElementAttribute("LegacyUpdatingPolicyUsesCidsOnMultipleHosts", typeof(LegacyUpdatingPolicyUsesCidsOnMultipleHosts))]
        [System.Xml.Serialization.XmlElementAttribute("LegacyUpdatingPolicyHasAnUnknownCidAddress", typeof(LegacyUpdatingPolicyHasAnUnknownCidAddress))]
        [System.Xml.Serialization.XmlElementAttribute("LegacyUpdatingPolicyReferencesStaleCid", typeof(LegacyUpdatingPolicyReferencesStaleCid))]
        [System.Xml.Serialization.XmlElementAttribute("LegacyUpdatingPolicyReferencesCidWithUnsupportedSoftware", typeof(LegacyUpdatingPolicyReferencesCidWithUnsupportedSoftware))]
        [System.Xml.Serialization.XmlElementAttribute("LegacyUpdatingPolicyMigratedPolicyNameAlreadyExists", typeof(LegacyUpdatingPolicyMigratedPolicyNameAlreadyExists))]
        [System.Xml.Serialization.XmlElementAttribute("SubscriptionPolicyMigratedPolicyNameAlreadyExists", typeof(SubscriptionPolicyMigratedPolicyNameAlreadyExists))]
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
        [System.Xml.Serialization.XmlElementAttribute("MigrationDataNeedsToBeRegenerated", typeof(MigrationDataNeedsToBeRegenerated))]
        [System.Xml.Serialization.XmlElementAttribute("EMLibraryHasNoPrimaryUpstreamSource", typeof(EMLibraryHasNoPrimaryUpstreamSource))]
        [System.Xml.Serialization.XmlElementAttribute("EMLibraryPublishesCustomPackages", typeof(EMLibraryPublishesCustomPackages))]
        [System.Xml.Serialization.XmlElementAttribute("CouldNotAccessPrimarySource", typeof(CouldNotAccessPrimarySource))]
        [System.Xml.Serialization.XmlElementAttribute("CouldNotCreateServerPolicy", typeof(CouldNotCreateServerPolicy))]
        [System.Xml.Serialization.XmlElementAttribute("CouldNotFetchProductReleaseData", typeof(CouldNotFetchProductReleaseData))]
        [System.Xml.Serialization.XmlElementAttribute("DefaultPolicyOnSmallBusinessInstallationCouldNotBeMigrated", typeof(DefaultPolicyOnSmallBusinessInstallationCouldNotBeMigrated))]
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

        private UpstreamSource primarySourceField;

        private string uriField;

        private bool useEMLibraryProxySettingsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public UpstreamSource primarySource
        {
            get { return this.primarySourceField; }
            set { this.primarySourceField = value; }
        }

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

        private CidSpecification cidField;

        private Share shareField;

        private string legacyUpdatingPolicyField;

        private string subscriptionPolicyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public CidSpecification cid
        {
            get { return this.cidField; }
            set { this.cidField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Share share
        {
            get { return this.shareField; }
            set { this.shareField = value; }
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
    public partial class MigratedUnmanagedCid : Action
    {

        private CidSpecification cidField;

        private Share shareField;

        private string subscriptionPolicyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public CidSpecification cid
        {
            get { return this.cidField; }
            set { this.cidField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Share share
        {
            get { return this.shareField; }
            set { this.shareField = value; }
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
    public partial class SentMigrationCheckRequest : Action
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class ReceivedMigrationCheckReply : Action
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class SentMigrationDataDeleteRequest : Action
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class ReceivedMigrationDataDeletedReply : Action
    {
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

        private Schedules schedulesField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Schedules schedules
        {
            get { return this.schedulesField; }
            set { this.schedulesField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class EmLibraryPublishesPackageButHasNoCidForIt : Warning
    {

        private Package packageField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Package package
        {
            get { return this.packageField; }
            set { this.packageField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class EMLibraryHasNoCids : Warning
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class EMLibraryHasNoMigratableCids : Warning
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CidIsReferencingUnknownEMLibraryPackage : Warning
    {

        private Cid cidField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Cid cid
        {
            get { return this.cidField; }
            set { this.cidField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CidHasAMalformedAddress : Warning
    {

        private Cid cidField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Cid cid
        {
            get { return this.cidField; }
            set { this.cidField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CidIsStale : Warning
    {

        private CidSpecification cidField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public CidSpecification cid
        {
            get { return this.cidField; }
            set { this.cidField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CouldNotFindMatchingProductInstanceForEMLibraryPackage : Warning
    {

        private Package packageField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Package package
        {
            get { return this.packageField; }
            set { this.packageField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class LegacyUpdatingPolicyAppearsToBeCorrupt : Warning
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
    public partial class LegacyUpdatingPolicyHasNoCidsConfigured : Warning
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
    public partial class LegacyUpdatingPolicyUsesCidsOnMultipleHosts : Warning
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
    public partial class LegacyUpdatingPolicyHasAnUnknownCidAddress : Warning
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
    public partial class LegacyUpdatingPolicyReferencesStaleCid : Warning
    {

        private CidSpecification cidField;

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public CidSpecification cid
        {
            get { return this.cidField; }
            set { this.cidField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class LegacyUpdatingPolicyReferencesCidWithUnsupportedSoftware : Warning
    {

        private CidSpecification cidField;

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public CidSpecification cid
        {
            get { return this.cidField; }
            set { this.cidField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class LegacyUpdatingPolicyMigratedPolicyNameAlreadyExists : Warning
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
    public partial class SubscriptionPolicyMigratedPolicyNameAlreadyExists : Warning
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class MigrationDataNeedsToBeRegenerated : Error
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class EMLibraryHasNoPrimaryUpstreamSource : Error
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class EMLibraryPublishesCustomPackages : Error
    {

        private CustomPackage[] customPackageField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("customPackage")]
        public CustomPackage[] customPackage
        {
            get { return this.customPackageField; }
            set { this.customPackageField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CouldNotAccessPrimarySource : Error
    {

        private UpstreamSource primarySourceField;

        private UpstreamSource attemptedPrimarySourceField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public UpstreamSource primarySource
        {
            get { return this.primarySourceField; }
            set { this.primarySourceField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public UpstreamSource attemptedPrimarySource
        {
            get { return this.attemptedPrimarySourceField; }
            set { this.attemptedPrimarySourceField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CouldNotCreateServerPolicy : Error
    {

        private int policyTypeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int policyType
        {
            get { return this.policyTypeField; }
            set { this.policyTypeField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class CouldNotFetchProductReleaseData : Error
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public partial class DefaultPolicyOnSmallBusinessInstallationCouldNotBeMigrated : Error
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
}
