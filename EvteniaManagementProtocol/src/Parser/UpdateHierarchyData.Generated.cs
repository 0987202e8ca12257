//------------------------------------------------------------------------------
// Classes of UpdateHierarchyData.xsd (roots, orphans, links, leaves and locations).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatehierarchydata.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("UpdateHierarchyData", Namespace = "http://www.evtenia.com/xml/msys/updatehierarchydata.xsd", IsNullable = false)]
    public partial class UpdateHierarchyData
    {

        private UpdateHierarchyRoot[] rootField;

        private UpdateHierarchyOrphan[] orphanField;

        private UpdateHierarchyLink[] linkField;

        private UpdateHierarchyLeaf[] leafField;

        private UpdateHierarchyLocation[] locationField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("root")]
        public UpdateHierarchyRoot[] root
        {
            get { return this.rootField; }
            set { this.rootField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("orphan")]
        public UpdateHierarchyOrphan[] orphan
        {
            get { return this.orphanField; }
            set { this.orphanField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("link")]
        public UpdateHierarchyLink[] link
        {
            get { return this.linkField; }
            set { this.linkField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("leaf")]
        public UpdateHierarchyLeaf[] leaf
        {
            get { return this.leafField; }
            set { this.leafField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("location")]
        public UpdateHierarchyLocation[] location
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatehierarchydata.xsd")]
    public partial class UpdateHierarchyRoot
    {

        private string consumerField;

        private string consumerNameField;

        private string addressField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string consumer
        {
            get { return this.consumerField; }
            set { this.consumerField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string consumerName
        {
            get { return this.consumerNameField; }
            set { this.consumerNameField = value; }
        }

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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatehierarchydata.xsd")]
    public partial class UpdateHierarchyOrphan
    {

        private string consumerField;

        private string consumerNameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string consumer
        {
            get { return this.consumerField; }
            set { this.consumerField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string consumerName
        {
            get { return this.consumerNameField; }
            set { this.consumerNameField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatehierarchydata.xsd")]
    public partial class UpdateHierarchyLink
    {

        private string consumerField;

        private string consumerNameField;

        private string publisherField;

        private string publisherNameField;

        private string addressField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string consumer
        {
            get { return this.consumerField; }
            set { this.consumerField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string consumerName
        {
            get { return this.consumerNameField; }
            set { this.consumerNameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string publisher
        {
            get { return this.publisherField; }
            set { this.publisherField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string publisherName
        {
            get { return this.publisherNameField; }
            set { this.publisherNameField = value; }
        }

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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatehierarchydata.xsd")]
    public partial class UpdateHierarchyLeaf
    {

        private string publisherField;

        private string publisherNameField;

        private string addressField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string publisher
        {
            get { return this.publisherField; }
            set { this.publisherField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string publisherName
        {
            get { return this.publisherNameField; }
            set { this.publisherNameField = value; }
        }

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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/updatehierarchydata.xsd")]
    public partial class UpdateHierarchyLocation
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
}
