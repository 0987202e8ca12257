//------------------------------------------------------------------------------
// Classes of ServerSummaryData.xsd (one summary row per update manager server).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/serversummarydata.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ServerSummaryData", Namespace = "http://www.evtenia.com/xml/msys/serversummarydata.xsd", IsNullable = false)]
    public partial class ServerSummaryData
    {

        private ServerSummaryDataElement[] sField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("s")]
        public ServerSummaryDataElement[] s
        {
            get { return this.sField; }
            set { this.sField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/serversummarydata.xsd")]
    public partial class ServerSummaryDataElement
    {

        private int idField;

        private int eIdField;

        private string tagField;

        private string nField;

        private string eAdrField;

        private string vField;

        private System.DateTime chkField;

        private System.DateTime updField;

        private int confField;

        private int actField;

        private int mStField;

        private int mResField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int eId
        {
            get { return this.eIdField; }
            set { this.eIdField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string tag
        {
            get { return this.tagField; }
            set { this.tagField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string n
        {
            get { return this.nField; }
            set { this.nField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string eAdr
        {
            get { return this.eAdrField; }
            set { this.eAdrField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string v
        {
            get { return this.vField; }
            set { this.vField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime chk
        {
            get { return this.chkField; }
            set { this.chkField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime upd
        {
            get { return this.updField; }
            set { this.updField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int conf
        {
            get { return this.confField; }
            set { this.confField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int act
        {
            get { return this.actField; }
            set { this.actField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int mSt
        {
            get { return this.mStField; }
            set { this.mStField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int mRes
        {
            get { return this.mResField; }
            set { this.mResField = value; }
        }
    }
}
