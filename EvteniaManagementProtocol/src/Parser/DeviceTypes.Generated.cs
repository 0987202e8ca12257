//------------------------------------------------------------------------------
// Classes of DeviceTypes.xsd (the device type catalogue).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/devicetypes.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("deviceTypes", Namespace = "http://www.evtenia.com/xml/msys/devicetypes.xsd", IsNullable = false)]
    public partial class deviceTypes
    {

        private DeviceTypeCategory[] deviceTypeCategoryField;

        private string versionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("deviceTypeCategory")]
        public DeviceTypeCategory[] deviceTypeCategory
        {
            get { return this.deviceTypeCategoryField; }
            set { this.deviceTypeCategoryField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/devicetypes.xsd")]
    public partial class DeviceTypeCategory
    {

        private Accessibility[] allowedAccessibilityField;

        private LocalisedName[] localisedNamesField;

        private DeviceType[] deviceTypeField;

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("accessibility", IsNullable = false)]
        public Accessibility[] allowedAccessibility
        {
            get { return this.allowedAccessibilityField; }
            set { this.allowedAccessibilityField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("localisedName", IsNullable = false)]
        public LocalisedName[] localisedNames
        {
            get { return this.localisedNamesField; }
            set { this.localisedNamesField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("deviceType")]
        public DeviceType[] deviceType
        {
            get { return this.deviceTypeField; }
            set { this.deviceTypeField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/devicetypes.xsd")]
    public partial class DeviceType
    {

        private LocalisedName[] localisedNamesField;

        private string nameField;

        private int idField;

        private bool visibleForDataControlField;

        public DeviceType()
        {
            this.visibleForDataControlField = false;
        }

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
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool visibleForDataControl
        {
            get { return this.visibleForDataControlField; }
            set { this.visibleForDataControlField = value; }
        }
    }
}
