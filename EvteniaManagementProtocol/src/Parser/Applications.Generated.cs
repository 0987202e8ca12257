//------------------------------------------------------------------------------
// Classes of Applications.xsd (the application catalogue).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/applications.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("applications", Namespace = "http://www.evtenia.com/xml/msys/applications.xsd", IsNullable = false)]
    public partial class applications
    {

        private ApplicationCategory[] applicationCategoryField;

        private string versionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("applicationCategory")]
        public ApplicationCategory[] applicationCategory
        {
            get { return this.applicationCategoryField; }
            set { this.applicationCategoryField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/applications.xsd")]
    public partial class ApplicationCategory
    {

        private LocalisedName[] localisedNamesField;

        private Application[] applicationField;

        private string nameField;

        private int idField;

        private bool visibleForDataControlField;

        public ApplicationCategory()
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
        [System.Xml.Serialization.XmlElementAttribute("application")]
        public Application[] application
        {
            get { return this.applicationField; }
            set { this.applicationField = value; }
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/applications.xsd")]
    public partial class Application
    {

        private LocalisedName[] localisedNamesField;

        private string nameField;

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
    }
}
