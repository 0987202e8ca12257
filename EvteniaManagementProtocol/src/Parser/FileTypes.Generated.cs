//------------------------------------------------------------------------------
// Classes of FileTypes.xsd (the true file type catalogue).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/filetypes.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("fileTypes", Namespace = "http://www.evtenia.com/xml/msys/filetypes.xsd", IsNullable = false)]
    public partial class fileTypes
    {

        private FileTypeCategory[] fileTypeCategoryField;

        private string versionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("fileTypeCategory")]
        public FileTypeCategory[] fileTypeCategory
        {
            get { return this.fileTypeCategoryField; }
            set { this.fileTypeCategoryField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/filetypes.xsd")]
    public partial class FileTypeCategory
    {

        private LocalisedName[] localisedNamesField;

        private FileType[] fileTypeField;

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
        [System.Xml.Serialization.XmlElementAttribute("fileType")]
        public FileType[] fileType
        {
            get { return this.fileTypeField; }
            set { this.fileTypeField = value; }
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/filetypes.xsd")]
    public partial class FileType
    {

        private LocalisedName[] localisedNamesField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("localisedName", IsNullable = false)]
        public LocalisedName[] localisedNames
        {
            get { return this.localisedNamesField; }
            set { this.localisedNamesField = value; }
        }
    }
}
