//------------------------------------------------------------------------------
// Classes of Event.xsd (the event envelope).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/event.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("event", Namespace = "http://www.evtenia.com/xml/msys/event.xsd", IsNullable = false)]
    public partial class EventType
    {

        private EventTypeMeta metaField;

        private EventTypeData[] dataField;

        private string typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public EventTypeMeta meta
        {
            get { return this.metaField; }
            set { this.metaField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("data")]
        public EventTypeData[] data
        {
            get { return this.dataField; }
            set { this.dataField = value; }
        }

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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/event.xsd")]
    public partial class EventTypeMeta
    {

        private string protocolVersionField;

        private string softwareVersionField;

        private System.DateTime timestampField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string protocolVersion
        {
            get { return this.protocolVersionField; }
            set { this.protocolVersionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string softwareVersion
        {
            get { return this.softwareVersionField; }
            set { this.softwareVersionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime timestamp
        {
            get { return this.timestampField; }
            set { this.timestampField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/event.xsd")]
    public partial class EventTypeData
    {

        private string[] textField;

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text
        {
            get { return this.textField; }
            set { this.textField = value; }
        }
    }
}
