//------------------------------------------------------------------------------
// Classes of PredefinedContentConditions.xsd (the predefined content condition catalogue).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/predefinedcontentconditions.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("predefinedContentConditions", Namespace = "http://www.evtenia.com/xml/msys/predefinedcontentconditions.xsd", IsNullable = false)]
    public partial class predefinedContentConditions
    {

        private TagCategory[] tagCategoryField;

        private PredefinedContentCondition[] predefinedContentConditionField;

        private string versionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("tagCategory")]
        public TagCategory[] tagCategory
        {
            get { return this.tagCategoryField; }
            set { this.tagCategoryField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("predefinedContentCondition")]
        public PredefinedContentCondition[] predefinedContentCondition
        {
            get { return this.predefinedContentConditionField; }
            set { this.predefinedContentConditionField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/predefinedcontentconditions.xsd")]
    public partial class TagCategory
    {

        private LocalisedName[] localisedNamesField;

        private TagValue[] tagValueField;

        private int idField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("localisedName", IsNullable = false)]
        public LocalisedName[] localisedNames
        {
            get { return this.localisedNamesField; }
            set { this.localisedNamesField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("tagValue")]
        public TagValue[] tagValue
        {
            get { return this.tagValueField; }
            set { this.tagValueField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int id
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/predefinedcontentconditions.xsd")]
    public partial class TagValue
    {

        private LocalisedName[] localisedNamesField;

        private int idField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("localisedName", IsNullable = false)]
        public LocalisedName[] localisedNames
        {
            get { return this.localisedNamesField; }
            set { this.localisedNamesField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int id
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/predefinedcontentconditions.xsd")]
    public partial class PredefinedContentCondition
    {

        private LocalisedName[] localisedNamesField;

        private LocalisedText[] localisedDescriptionsField;

        private Tag[] tagField;

        private Quantity quantityField;

        private object bodyField;

        private string nameField;

        private int idField;

        private bool idSpecifiedField;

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
        [System.Xml.Serialization.XmlElementAttribute("tag")]
        public Tag[] tag
        {
            get { return this.tagField; }
            set { this.tagField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Quantity quantity
        {
            get { return this.quantityField; }
            set { this.quantityField = value; }
        }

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

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool idSpecified
        {
            get { return this.idSpecifiedField; }
            set { this.idSpecifiedField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/predefinedcontentconditions.xsd")]
    public partial class Quantity
    {

        private LocalisedText[] localisedDescriptionsField;

        private int defaultValueField;

        private bool defaultValueSpecifiedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("localisedDescription", IsNullable = false)]
        public LocalisedText[] localisedDescriptions
        {
            get { return this.localisedDescriptionsField; }
            set { this.localisedDescriptionsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int defaultValue
        {
            get { return this.defaultValueField; }
            set { this.defaultValueField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool defaultValueSpecified
        {
            get { return this.defaultValueSpecifiedField; }
            set { this.defaultValueSpecifiedField = value; }
        }
    }
}
