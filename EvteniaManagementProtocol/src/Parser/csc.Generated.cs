//------------------------------------------------------------------------------
// Classes of csc.xsd (client side comparison).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "com.evtenia\\msys\\csc")]
    [System.Xml.Serialization.XmlRootAttribute("Comp", Namespace = "com.evtenia\\msys\\csc", IsNullable = false)]
    public partial class Comp
    {

        private string revIDField;

        private int policyTypeField;

        private bool policyTypeSpecifiedField;

        private PolicyAuthority authorityField;

        private bool authoritySpecifiedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RevID
        {
            get { return this.revIDField; }
            set { this.revIDField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int policyType
        {
            get { return this.policyTypeField; }
            set { this.policyTypeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool policyTypeSpecified
        {
            get { return this.policyTypeSpecifiedField; }
            set { this.policyTypeSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PolicyAuthority authority
        {
            get { return this.authorityField; }
            set { this.authorityField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool authoritySpecified
        {
            get { return this.authoritySpecifiedField; }
            set { this.authoritySpecifiedField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "com.evtenia\\msys\\csc")]
    [System.Xml.Serialization.XmlRootAttribute("CompRes", Namespace = "com.evtenia\\msys\\csc", IsNullable = false)]
    public partial class CompRes
    {

        private ComparisonResult resField;

        private bool resSpecifiedField;

        private string revIDField;

        private int policyTypeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ComparisonResult Res
        {
            get { return this.resField; }
            set { this.resField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResSpecified
        {
            get { return this.resSpecifiedField; }
            set { this.resSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RevID
        {
            get { return this.revIDField; }
            set { this.revIDField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int policyType
        {
            get { return this.policyTypeField; }
            set { this.policyTypeField = value; }
        }
    }
}
