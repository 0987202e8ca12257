//------------------------------------------------------------------------------
// Classes of EMLibraryMigrationData.xsd (the data of the server being migrated; its sections other than the share come with the migration service).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("MigrationData", Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd", IsNullable = false)]
    public partial class MigrationData
    {

        private object[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("share", typeof(Share))]
        [System.Xml.Serialization.XmlElementAttribute("NoMigrationData", typeof(NoMigrationData))]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class NoMigrationData
    {
    }
}
