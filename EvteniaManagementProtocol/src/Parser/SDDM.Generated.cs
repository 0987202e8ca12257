//------------------------------------------------------------------------------
// Classes of SDDM.xsd (update manager messages: entity events, actions, status, configurations, product releases).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("EntityEvent", Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd", IsNullable = false)]
    public partial class EntityEvent
    {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ProductReleasesReply", typeof(ProductReleasesReply))]
        [System.Xml.Serialization.XmlElementAttribute("UpdateNowReply", typeof(UpdateNowReply))]
        [System.Xml.Serialization.XmlElementAttribute("MigrationCheckReply", typeof(MigrationCheckReply))]
        [System.Xml.Serialization.XmlElementAttribute("DeleteMigrationDataReply", typeof(DeleteMigrationDataReply))]
        [System.Xml.Serialization.XmlElementAttribute("CheckWarehouseAvailabilityReply", typeof(CheckWarehouseAvailabilityReply))]
        [System.Xml.Serialization.XmlElementAttribute("WarehouseAttributesReply", typeof(WarehouseAttributesReply))]
        [System.Xml.Serialization.XmlElementAttribute("NewMetadataAvailable", typeof(NewMetadataAvailable))]
        [System.Xml.Serialization.XmlElementAttribute("UpdateStatus", typeof(UpdateStatus))]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("DoAction", Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd", IsNullable = false)]
    public partial class DoAction
    {

        private Request itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("UpdateNow", typeof(UpdateNow))]
        [System.Xml.Serialization.XmlElementAttribute("MigrationCheckRequest", typeof(MigrationCheckRequest))]
        [System.Xml.Serialization.XmlElementAttribute("DeleteMigrationDataRequest", typeof(DeleteMigrationDataRequest))]
        [System.Xml.Serialization.XmlElementAttribute("CheckParentWarehouseAvailability", typeof(CheckParentWarehouseAvailability))]
        [System.Xml.Serialization.XmlElementAttribute("GetProductReleases", typeof(GetProductReleases))]
        [System.Xml.Serialization.XmlElementAttribute("GetWarehouseAttributes", typeof(GetWarehouseAttributes))]
        public Request Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Request
    {

        private action actionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public action action
        {
            get { return this.actionField; }
            set { this.actionField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class action
    {

        private string correlationIDField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string correlationID
        {
            get { return this.correlationIDField; }
            set { this.correlationIDField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Reply
    {

        private actionReply actionReplyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public actionReply actionReply
        {
            get { return this.actionReplyField; }
            set { this.actionReplyField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class actionReply
    {

        private string correlationIDField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string correlationID
        {
            get { return this.correlationIDField; }
            set { this.correlationIDField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Exception
    {

        private Param[] paramField;

        private string codeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("param")]
        public Param[] param
        {
            get { return this.paramField; }
            set { this.paramField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string code
        {
            get { return this.codeField; }
            set { this.codeField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Param
    {

        private int idField;

        private string valField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class UpdateNow : Request
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class UpdateNowReply : Reply
    {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Exception", typeof(Exception))]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class MigrationCheckRequest : Request
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class MigrationCheckReply : Reply
    {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MigrationData", typeof(MigrationData), Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
        [System.Xml.Serialization.XmlElementAttribute("Exception", typeof(Exception))]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class DeleteMigrationDataRequest : Request
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class DeleteMigrationDataReply : Reply
    {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MigrationDataDeleted", typeof(MigrationDataDeleted))]
        [System.Xml.Serialization.XmlElementAttribute("Exception", typeof(Exception))]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class MigrationDataDeleted
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class CheckParentWarehouseAvailability : Request
    {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("http", typeof(Http))]
        [System.Xml.Serialization.XmlElementAttribute("unc", typeof(Unc))]
        [System.Xml.Serialization.XmlElementAttribute("custom", typeof(Custom))]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class CheckWarehouseAvailabilityReply : Reply
    {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("available", typeof(WarehouseAvailable))]
        [System.Xml.Serialization.XmlElementAttribute("Exception", typeof(Exception))]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class WarehouseAvailable
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class GetProductReleases : Request
    {

        private ProductReleaseSelection[] selectionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("selection")]
        public ProductReleaseSelection[] selection
        {
            get { return this.selectionField; }
            set { this.selectionField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class ProductReleaseSelection
    {

        private NamedAttributeSelection selectAttributesField;

        private AttributeSelection selectReleasesField;

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public NamedAttributeSelection selectAttributes
        {
            get { return this.selectAttributesField; }
            set { this.selectAttributesField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public AttributeSelection selectReleases
        {
            get { return this.selectReleasesField; }
            set { this.selectReleasesField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class NamedAttributeSelection
    {

        private object[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("selectAll", typeof(SelectAllSpecification))]
        [System.Xml.Serialization.XmlElementAttribute("attribute", typeof(AttributeName))]
        public object[] Items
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class AttributeSelection
    {

        private object[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("selectAll", typeof(SelectAllSpecification))]
        [System.Xml.Serialization.XmlElementAttribute("productRelease", typeof(ProductReleaseSelector))]
        public object[] Items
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class SelectAllSpecification
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class GetWarehouseAttributes : Request
    {

        private WarehouseAttributeSelection selectAttributesField;

        private LanguageSelection selectLanguagesField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public WarehouseAttributeSelection selectAttributes
        {
            get { return this.selectAttributesField; }
            set { this.selectAttributesField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public LanguageSelection selectLanguages
        {
            get { return this.selectLanguagesField; }
            set { this.selectLanguagesField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class WarehouseAttributeSelection
    {

        private object[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("selectAll", typeof(SelectAllSpecification))]
        [System.Xml.Serialization.XmlElementAttribute("attribute", typeof(string))]
        public object[] Items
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class LanguageSelection
    {

        private object[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("selectAll", typeof(SelectAllSpecification))]
        [System.Xml.Serialization.XmlElementAttribute("language", typeof(string))]
        public object[] Items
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class WarehouseAttributesReply : Reply
    {

        private object[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("attribute", typeof(WarehouseAttribute))]
        [System.Xml.Serialization.XmlElementAttribute("Translations", typeof(Translations), Namespace = "http://www.evtenia.com/msys/sddm/translation.xsd")]
        public object[] Items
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class WarehouseAttribute
    {

        private LocalisedName[] nameField;

        private string idField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("name")]
        public LocalisedName[] name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class NewMetadataAvailable
    {

        private MetadataSignature[] signatureField;

        private System.DateTime timestampField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("signature")]
        public MetadataSignature[] signature
        {
            get { return this.signatureField; }
            set { this.signatureField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime timestamp
        {
            get { return this.timestampField; }
            set { this.timestampField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class MetadataSignature
    {

        private MetadataType typeField;

        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MetadataType type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class UpdateStatus
    {

        private bool isUpdatingField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool isUpdating
        {
            get { return this.isUpdatingField; }
            set { this.isUpdatingField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("UpdateManagerStatus", Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd", IsNullable = false)]
    public partial class UpdateManagerStatus
    {

        private DefaultShare defaultShareField;

        private UpdateOperationStatus[] updateOperationField;

        private DistributionGroupStatus[] distributionGroupField;

        private UpdateManagerStatusCurrency currencyField;

        private string softwareVersionField;

        private string statusField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DefaultShare defaultShare
        {
            get { return this.defaultShareField; }
            set { this.defaultShareField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("updateOperation")]
        public UpdateOperationStatus[] updateOperation
        {
            get { return this.updateOperationField; }
            set { this.updateOperationField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("distributionGroup")]
        public DistributionGroupStatus[] distributionGroup
        {
            get { return this.distributionGroupField; }
            set { this.distributionGroupField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public UpdateManagerStatusCurrency currency
        {
            get { return this.currencyField; }
            set { this.currencyField = value; }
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
        public string status
        {
            get { return this.statusField; }
            set { this.statusField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class DefaultShare
    {

        private string userField;

        private string passwordField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string password
        {
            get { return this.passwordField; }
            set { this.passwordField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class UpdateOperationStatus
    {

        private string idField;

        private string lastFinishedAtField;

        private string lastNonNullFinishedAtField;

        private string finishedResultField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string lastFinishedAt
        {
            get { return this.lastFinishedAtField; }
            set { this.lastFinishedAtField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string lastNonNullFinishedAt
        {
            get { return this.lastNonNullFinishedAtField; }
            set { this.lastNonNullFinishedAtField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string finishedResult
        {
            get { return this.finishedResultField; }
            set { this.finishedResultField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class DistributionGroupStatus
    {

        private DistributionStatus[] distributionField;

        private string idField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("distribution")]
        public DistributionStatus[] distribution
        {
            get { return this.distributionField; }
            set { this.distributionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class DistributionStatus
    {

        private DistributionSite distributionSiteField;

        private string subscriptionIdField;

        private string lastDeliveryAtField;

        private string lastNonNullDeliveryAtField;

        private string deliveryResultField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DistributionSite distributionSite
        {
            get { return this.distributionSiteField; }
            set { this.distributionSiteField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string subscriptionId
        {
            get { return this.subscriptionIdField; }
            set { this.subscriptionIdField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string lastDeliveryAt
        {
            get { return this.lastDeliveryAtField; }
            set { this.lastDeliveryAtField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string lastNonNullDeliveryAt
        {
            get { return this.lastNonNullDeliveryAtField; }
            set { this.lastNonNullDeliveryAtField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string deliveryResult
        {
            get { return this.deliveryResultField; }
            set { this.deliveryResultField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class UpdateManagerStatusCurrency
    {

        private CurrencyEntityStatus[] entityField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("entity")]
        public CurrencyEntityStatus[] entity
        {
            get { return this.entityField; }
            set { this.entityField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class CurrencyEntityStatus
    {

        private string lineField;

        private string versionField;

        private string engineVersionField;

        private string virusDataVersionField;

        private string idesChecksumField;

        private System.DateTime rolloutField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string line
        {
            get { return this.lineField; }
            set { this.lineField = value; }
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
        public string engineVersion
        {
            get { return this.engineVersionField; }
            set { this.engineVersionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string virusDataVersion
        {
            get { return this.virusDataVersionField; }
            set { this.virusDataVersionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string idesChecksum
        {
            get { return this.idesChecksumField; }
            set { this.idesChecksumField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime rollout
        {
            get { return this.rolloutField; }
            set { this.rolloutField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Path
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Unc : Path
    {

        private string userField;

        private string passwordField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string password
        {
            get { return this.passwordField; }
            set { this.passwordField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Custom : Path
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Http : Path
    {

        private ProxyServer proxyserverField;

        private string userField;

        private string passwordField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ProxyServer proxyserver
        {
            get { return this.proxyserverField; }
            set { this.proxyserverField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string password
        {
            get { return this.passwordField; }
            set { this.passwordField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class ProxyServer
    {

        private string addressField;

        private int portField;

        private string userField;

        private string passwordField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string address
        {
            get { return this.addressField; }
            set { this.addressField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int port
        {
            get { return this.portField; }
            set { this.portField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string password
        {
            get { return this.passwordField; }
            set { this.passwordField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class SourceSite
    {

        private object itemField;

        private string idField;

        private int searchOrderField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("http", typeof(Http))]
        [System.Xml.Serialization.XmlElementAttribute("unc", typeof(Unc))]
        [System.Xml.Serialization.XmlElementAttribute("custom", typeof(Custom))]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int searchOrder
        {
            get { return this.searchOrderField; }
            set { this.searchOrderField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class TargetSite
    {

        private object itemField;

        private string idField;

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
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class DistributionSite
    {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("unc", typeof(Unc))]
        [System.Xml.Serialization.XmlElementAttribute("custom", typeof(Custom))]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("UpstreamConfiguration", Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd", IsNullable = false)]
    public partial class UpstreamConfiguration
    {

        private SourceSite[] sourceSiteField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("sourceSite")]
        public SourceSite[] sourceSite
        {
            get { return this.sourceSiteField; }
            set { this.sourceSiteField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("DownstreamConfiguration", Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd", IsNullable = false)]
    public partial class DownstreamConfiguration
    {

        private TargetSite[] targetSiteField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("targetSite")]
        public TargetSite[] targetSite
        {
            get { return this.targetSiteField; }
            set { this.targetSiteField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("GeneralConfiguration", Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd", IsNullable = false)]
    public partial class GeneralConfiguration
    {

        private Log logField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Log log
        {
            get { return this.logField; }
            set { this.logField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Log
    {

        private int recordTtlField;

        private int maxSizeField;

        private bool useMaxSizeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int recordTtl
        {
            get { return this.recordTtlField; }
            set { this.recordTtlField = value; }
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
        public bool useMaxSize
        {
            get { return this.useMaxSizeField; }
            set { this.useMaxSizeField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ScheduleConfiguration", Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd", IsNullable = false)]
    public partial class ScheduleConfiguration
    {

        private CategorySchedule programsField;

        private CategorySchedule supplementsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public CategorySchedule programs
        {
            get { return this.programsField; }
            set { this.programsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public CategorySchedule supplements
        {
            get { return this.supplementsField; }
            set { this.supplementsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class CategorySchedule
    {

        private ScheduleComplexitySelector selectField;

        private SimpleSchedule simpleField;

        private ComplexSchedule complexField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ScheduleComplexitySelector select
        {
            get { return this.selectField; }
            set { this.selectField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SimpleSchedule simple
        {
            get { return this.simpleField; }
            set { this.simpleField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ComplexSchedule complex
        {
            get { return this.complexField; }
            set { this.complexField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class ScheduleComplexitySelector
    {

        private ScheduleComplexity typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ScheduleComplexity type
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class SimpleSchedule
    {

        private int triggerPeriodField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int triggerPeriod
        {
            get { return this.triggerPeriodField; }
            set { this.triggerPeriodField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class ComplexSchedule
    {

        private WeekSchedule weekField;

        private DaySchedule[] dayScheduleField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public WeekSchedule week
        {
            get { return this.weekField; }
            set { this.weekField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("daySchedule")]
        public DaySchedule[] daySchedule
        {
            get { return this.dayScheduleField; }
            set { this.dayScheduleField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class WeekSchedule
    {

        private DayOfWeekSchedule monField;

        private DayOfWeekSchedule tueField;

        private DayOfWeekSchedule wedField;

        private DayOfWeekSchedule thuField;

        private DayOfWeekSchedule friField;

        private DayOfWeekSchedule satField;

        private DayOfWeekSchedule sunField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DayOfWeekSchedule mon
        {
            get { return this.monField; }
            set { this.monField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DayOfWeekSchedule tue
        {
            get { return this.tueField; }
            set { this.tueField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DayOfWeekSchedule wed
        {
            get { return this.wedField; }
            set { this.wedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DayOfWeekSchedule thu
        {
            get { return this.thuField; }
            set { this.thuField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DayOfWeekSchedule fri
        {
            get { return this.friField; }
            set { this.friField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DayOfWeekSchedule sat
        {
            get { return this.satField; }
            set { this.satField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public DayOfWeekSchedule sun
        {
            get { return this.sunField; }
            set { this.sunField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class DayOfWeekSchedule
    {

        private string dayScheduleField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string daySchedule
        {
            get { return this.dayScheduleField; }
            set { this.dayScheduleField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class DaySchedule
    {

        private UpdateInterval[] intervalField;

        private string idField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("interval")]
        public UpdateInterval[] interval
        {
            get { return this.intervalField; }
            set { this.intervalField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class UpdateInterval
    {

        private int startMinuteField;

        private int durationField;

        private int triggerPeriodField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int startMinute
        {
            get { return this.startMinuteField; }
            set { this.startMinuteField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int duration
        {
            get { return this.durationField; }
            set { this.durationField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int triggerPeriod
        {
            get { return this.triggerPeriodField; }
            set { this.triggerPeriodField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("SubscriptionConfiguration", Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd", IsNullable = false)]
    public partial class SubscriptionConfiguration
    {

        private Subscription[] subscriptionField;

        private SubscriptionGroup[] subscriptionGroupField;

        private DistributionGroup[] distributionGroupField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("subscription")]
        public Subscription[] subscription
        {
            get { return this.subscriptionField; }
            set { this.subscriptionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("subscriptionGroup")]
        public SubscriptionGroup[] subscriptionGroup
        {
            get { return this.subscriptionGroupField; }
            set { this.subscriptionGroupField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("distributionGroup")]
        public DistributionGroup[] distributionGroup
        {
            get { return this.distributionGroupField; }
            set { this.distributionGroupField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class SubscriptionGroup
    {

        private SubscriptionSelector[] subscriptionField;

        private string idField;

        private string identityTagField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("subscription")]
        public SubscriptionSelector[] subscription
        {
            get { return this.subscriptionField; }
            set { this.subscriptionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string identityTag
        {
            get { return this.identityTagField; }
            set { this.identityTagField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class SubscriptionSelector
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class DistributionGroup
    {

        private string idField;

        private string subscriptionGroupIdField;

        private string siteIdField;

        private DistributionFormat formatField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string subscriptionGroupId
        {
            get { return this.subscriptionGroupIdField; }
            set { this.subscriptionGroupIdField = value; }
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
        public DistributionFormat format
        {
            get { return this.formatField; }
            set { this.formatField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ProductReleasesReply", Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd", IsNullable = false)]
    public partial class ProductReleasesReply : Reply
    {

        private object[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("result", typeof(ProductReleaseResult))]
        public object[] Items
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class ProductReleaseResult
    {

        private ProductRelease[] productReleaseField;

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("productRelease")]
        public ProductRelease[] productRelease
        {
            get { return this.productReleaseField; }
            set { this.productReleaseField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class ProductRelease
    {

        private Attribute[] attributeField;

        private Includes includesField;

        private string productLineField;

        private string versionField;

        private ProductReleaseType typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("attribute")]
        public Attribute[] attribute
        {
            get { return this.attributeField; }
            set { this.attributeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Includes includes
        {
            get { return this.includesField; }
            set { this.includesField = value; }
        }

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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Attribute
    {

        private object[] itemsField;

        private AttributeName nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("string", typeof(StringAttribute))]
        [System.Xml.Serialization.XmlElementAttribute("token", typeof(TokenAttribute))]
        [System.Xml.Serialization.XmlElementAttribute("releaseTag", typeof(ReleaseTagSpecification))]
        [System.Xml.Serialization.XmlElementAttribute("resubscription", typeof(ResubscriptionSpecification))]
        public object[] Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AttributeName name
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class SimpleAttribute
    {

        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class StringAttribute : SimpleAttribute
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class TokenAttribute : SimpleAttribute
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class StructuredAttribute
    {

        private StructuredElement[] elementField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("element")]
        public StructuredElement[] element
        {
            get { return this.elementField; }
            set { this.elementField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class ReleaseTagSpecification : StructuredAttribute
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class ResubscriptionSpecification : StructuredAttribute
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class StructuredElement
    {

        private SimpleAttribute itemField;

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("string", typeof(StringAttribute))]
        [System.Xml.Serialization.XmlElementAttribute("token", typeof(TokenAttribute))]
        public SimpleAttribute Item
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
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/msys/sddm/sddm.xsd")]
    public partial class Includes
    {

        private ProductReleaseSelector[] productReleaseIDField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("productReleaseID")]
        public ProductReleaseSelector[] productReleaseID
        {
            get { return this.productReleaseIDField; }
            set { this.productReleaseIDField = value; }
        }
    }
}
