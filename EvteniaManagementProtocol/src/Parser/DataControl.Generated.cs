//------------------------------------------------------------------------------
// Classes of DataControl.xsd (data control content conditions, rules and policy configuration).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("contentConditions", Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd", IsNullable = false)]
    public partial class contentConditions
    {

        private contentCondition[] contentConditionField;

        private PolicyPredefinedContentCondition[] predefinedContentConditionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("contentCondition")]
        public contentCondition[] contentCondition
        {
            get { return this.contentConditionField; }
            set { this.contentConditionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("predefinedContentCondition")]
        public PolicyPredefinedContentCondition[] predefinedContentCondition
        {
            get { return this.predefinedContentConditionField; }
            set { this.predefinedContentConditionField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class contentCondition
    {

        private simpleExpression[] simpleExpressionSetField;

        private regularExpression[] regularExpressionSetField;

        private Tag[] tagField;

        private string nameField;

        private string commentField;

        private int triggerWeightField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("simpleExpression", IsNullable = false)]
        public simpleExpression[] simpleExpressionSet
        {
            get { return this.simpleExpressionSetField; }
            set { this.simpleExpressionSetField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("regularExpression", IsNullable = false)]
        public regularExpression[] regularExpressionSet
        {
            get { return this.regularExpressionSetField; }
            set { this.regularExpressionSetField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("tag")]
        public Tag[] tag
        {
            get { return this.tagField; }
            set { this.tagField = value; }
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
        public string comment
        {
            get { return this.commentField; }
            set { this.commentField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int triggerWeight
        {
            get { return this.triggerWeightField; }
            set { this.triggerWeightField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class simpleExpression
    {

        private string valueField;

        private int countField;

        private int weightField;

        private int nearDistanceField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int count
        {
            get { return this.countField; }
            set { this.countField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int weight
        {
            get { return this.weightField; }
            set { this.weightField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int nearDistance
        {
            get { return this.nearDistanceField; }
            set { this.nearDistanceField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class regularExpression
    {

        private string valueField;

        private int countField;

        private int weightField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int count
        {
            get { return this.countField; }
            set { this.countField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int weight
        {
            get { return this.weightField; }
            set { this.weightField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class PolicyPredefinedContentCondition
    {

        private object bodyField;

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public object body
        {
            get { return this.bodyField; }
            set { this.bodyField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("rules", Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd", IsNullable = false)]
    public partial class rules
    {

        private object[] itemsField;

        private contentConditions contentConditionsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("contentRule", typeof(contentRule))]
        [System.Xml.Serialization.XmlElementAttribute("fileRule", typeof(fileRule))]
        public object[] Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public contentConditions contentConditions
        {
            get { return this.contentConditionsField; }
            set { this.contentConditionsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("contentRule", Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd", IsNullable = false)]
    public partial class contentRule
    {

        private LocalisedName[] localisedNamesField;

        private LocalisedText[] localisedDescriptionsField;

        private object[] destinationField;

        private filenameExclusion[] excludeFileField;

        private TrueFileTypeCategoryExclusion[] excludeTypeField;

        private PredefinedContentReferenceSetContent[] predefinedContentReferenceSetField;

        private contentReferenceSetContent[] contentReferenceSetField;

        private string nameField;

        private string commentField;

        private ruleAction actionField;

        private string ruleRevisionIdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("localisedName", IsNullable = false)]
        public LocalisedName[] localisedNames
        {
            get { return this.localisedNamesField; }
            set { this.localisedNamesField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("localisedDescription", IsNullable = false)]
        public LocalisedText[] localisedDescriptions
        {
            get { return this.localisedDescriptionsField; }
            set { this.localisedDescriptionsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("device", typeof(destinationDevice), IsNullable = false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("uploadApp", typeof(destinationUploadApp), IsNullable = false)]
        public object[] destination
        {
            get { return this.destinationField; }
            set { this.destinationField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("excludeFile")]
        public filenameExclusion[] excludeFile
        {
            get { return this.excludeFileField; }
            set { this.excludeFileField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("excludeType")]
        public TrueFileTypeCategoryExclusion[] excludeType
        {
            get { return this.excludeTypeField; }
            set { this.excludeTypeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("content", IsNullable = false)]
        public PredefinedContentReferenceSetContent[] predefinedContentReferenceSet
        {
            get { return this.predefinedContentReferenceSetField; }
            set { this.predefinedContentReferenceSetField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("content", IsNullable = false)]
        public contentReferenceSetContent[] contentReferenceSet
        {
            get { return this.contentReferenceSetField; }
            set { this.contentReferenceSetField = value; }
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
        public string comment
        {
            get { return this.commentField; }
            set { this.commentField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ruleAction action
        {
            get { return this.actionField; }
            set { this.actionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ruleRevisionId
        {
            get { return this.ruleRevisionIdField; }
            set { this.ruleRevisionIdField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("fileRule", Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd", IsNullable = false)]
    public partial class fileRule
    {

        private LocalisedName[] localisedNamesField;

        private LocalisedText[] localisedDescriptionsField;

        private object[] itemsField;

        private object[] destinationField;

        private string nameField;

        private string commentField;

        private ruleAction actionField;

        private string ruleRevisionIdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("localisedName", IsNullable = false)]
        public LocalisedName[] localisedNames
        {
            get { return this.localisedNamesField; }
            set { this.localisedNamesField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("localisedDescription", IsNullable = false)]
        public LocalisedText[] localisedDescriptions
        {
            get { return this.localisedDescriptionsField; }
            set { this.localisedDescriptionsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("filenameExclusion", typeof(filenameExclusion))]
        [System.Xml.Serialization.XmlElementAttribute("filenameMatch", typeof(filenameMatch))]
        [System.Xml.Serialization.XmlElementAttribute("trueFileTypeCategory", typeof(trueFileTypeCategory))]
        [System.Xml.Serialization.XmlElementAttribute("trueFileTypeCategoryExclusion", typeof(TrueFileTypeCategoryExclusion))]
        public object[] Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("device", typeof(destinationDevice), IsNullable = false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("uploadApp", typeof(destinationUploadApp), IsNullable = false)]
        public object[] destination
        {
            get { return this.destinationField; }
            set { this.destinationField = value; }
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
        public string comment
        {
            get { return this.commentField; }
            set { this.commentField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ruleAction action
        {
            get { return this.actionField; }
            set { this.actionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ruleRevisionId
        {
            get { return this.ruleRevisionIdField; }
            set { this.ruleRevisionIdField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class destinationDevice
    {

        private string typeField;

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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class destinationUploadApp
    {

        private int typeField;

        private bool typeSpecifiedField;

        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool typeSpecified
        {
            get { return this.typeSpecifiedField; }
            set { this.typeSpecifiedField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class filenameMatch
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class filenameExclusion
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class trueFileTypeCategory
    {

        private string typeField;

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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class TrueFileTypeCategoryExclusion
    {

        private string typeField;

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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class PredefinedContentReferenceSetContent
    {

        private string nameField;

        private int quantityField;

        private bool quantitySpecifiedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int quantity
        {
            get { return this.quantityField; }
            set { this.quantityField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool quantitySpecified
        {
            get { return this.quantitySpecifiedField; }
            set { this.quantitySpecifiedField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class contentReferenceSetContent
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("configuration", Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd", IsNullable = false)]
    public partial class configuration
    {

        private scanning scanningField;

        private messaging messagingField;

        private rules rulesField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public scanning scanning
        {
            get { return this.scanningField; }
            set { this.scanningField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public messaging messaging
        {
            get { return this.messagingField; }
            set { this.messagingField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public rules rules
        {
            get { return this.rulesField; }
            set { this.rulesField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class scanning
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class messaging
    {

        private smtp smtpField;

        private snmp snmpField;

        private desktop desktopField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public smtp smtp
        {
            get { return this.smtpField; }
            set { this.smtpField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public snmp snmp
        {
            get { return this.snmpField; }
            set { this.snmpField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public desktop desktop
        {
            get { return this.desktopField; }
            set { this.desktopField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class smtp
    {

        private smtpEmail[] emailSetField;

        private bool enabledField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("email", IsNullable = false)]
        public smtpEmail[] emailSet
        {
            get { return this.emailSetField; }
            set { this.emailSetField = value; }
        }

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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class smtpEmail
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class snmp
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class desktop
    {

        private desktopMessage[] messageField;

        private bool enabledField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("message")]
        public desktopMessage[] message
        {
            get { return this.messageField; }
            set { this.messageField = value; }
        }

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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public partial class desktopMessage
    {

        private desktopMessageName nameField;

        private bool displayMatchedRulesField;

        private string valueField;

        public desktopMessage()
        {
            this.displayMatchedRulesField = false;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public desktopMessageName name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool displayMatchedRules
        {
            get { return this.displayMatchedRulesField; }
            set { this.displayMatchedRulesField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }
    }
}
