//------------------------------------------------------------------------------
// Classes of AncillaryProductData.xsd (product lines, features, visual groups and platforms).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/ancillaryproductdata.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("AncillaryProductData", Namespace = "http://www.evtenia.com/xml/msys/ancillaryproductdata.xsd", IsNullable = false)]
    public partial class AncillaryProductData
    {

        private AncillaryProductDataProductLine[] productLinesField;

        private AncillaryProductDataFeatures featuresField;

        private AncillaryProductDataVisualGroups visualGroupsField;

        private AncillaryProductDataPlatform[] platformsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("productLine", IsNullable = false)]
        public AncillaryProductDataProductLine[] productLines
        {
            get { return this.productLinesField; }
            set { this.productLinesField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public AncillaryProductDataFeatures features
        {
            get { return this.featuresField; }
            set { this.featuresField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public AncillaryProductDataVisualGroups visualGroups
        {
            get { return this.visualGroupsField; }
            set { this.visualGroupsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("platform", IsNullable = false)]
        public AncillaryProductDataPlatform[] platforms
        {
            get { return this.platformsField; }
            set { this.platformsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/ancillaryproductdata.xsd")]
    public partial class AncillaryProductDataProductLine
    {

        private string idField;

        private string visualGroupField;

        private string subscriptionGroupField;

        private int subscriptionPriorityField;

        private bool subscriptionPrioritySpecifiedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string visualGroup
        {
            get { return this.visualGroupField; }
            set { this.visualGroupField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string subscriptionGroup
        {
            get { return this.subscriptionGroupField; }
            set { this.subscriptionGroupField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int subscriptionPriority
        {
            get { return this.subscriptionPriorityField; }
            set { this.subscriptionPriorityField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool subscriptionPrioritySpecified
        {
            get { return this.subscriptionPrioritySpecifiedField; }
            set { this.subscriptionPrioritySpecifiedField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/ancillaryproductdata.xsd")]
    public partial class AncillaryProductDataFeatures
    {

        private string orderField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string order
        {
            get { return this.orderField; }
            set { this.orderField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/ancillaryproductdata.xsd")]
    public partial class AncillaryProductDataVisualGroups
    {

        private string orderField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string order
        {
            get { return this.orderField; }
            set { this.orderField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/ancillaryproductdata.xsd")]
    public partial class AncillaryProductDataPlatform
    {

        private string tokenField;

        private int osCodeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token
        {
            get { return this.tokenField; }
            set { this.tokenField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int osCode
        {
            get { return this.osCodeField; }
            set { this.osCodeField = value; }
        }
    }
}
