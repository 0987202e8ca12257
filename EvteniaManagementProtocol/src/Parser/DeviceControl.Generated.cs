//------------------------------------------------------------------------------
// Classes of DeviceControl.xsd (the device control policy configuration).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("DeviceControlConfiguration", Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd", IsNullable = false)]
    public partial class DeviceControlConfiguration
    {

        private Scanning scanningField;

        private Messaging messagingField;

        private Type[] devicesField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Scanning scanning
        {
            get { return this.scanningField; }
            set { this.scanningField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Messaging messaging
        {
            get { return this.messagingField; }
            set { this.messagingField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("type", IsNullable = false)]
        public Type[] devices
        {
            get { return this.devicesField; }
            set { this.devicesField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    public partial class Scanning
    {

        private bool enabledField;

        private bool alertOnlyField;

        public Scanning()
        {
            this.alertOnlyField = false;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool enabled
        {
            get { return this.enabledField; }
            set { this.enabledField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool alertOnly
        {
            get { return this.alertOnlyField; }
            set { this.alertOnlyField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    public partial class Messaging
    {

        private Snmp snmpField;

        private Smtp smtpField;

        private Desktop desktopField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Snmp snmp
        {
            get { return this.snmpField; }
            set { this.snmpField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Smtp smtp
        {
            get { return this.smtpField; }
            set { this.smtpField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Desktop desktop
        {
            get { return this.desktopField; }
            set { this.desktopField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    public partial class Snmp
    {

        private bool enabledField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool enabled
        {
            get { return this.enabledField; }
            set { this.enabledField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    public partial class Smtp
    {

        private SmtpEmail[] emailSetField;

        private bool enabledField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("email", IsNullable = false)]
        public SmtpEmail[] emailSet
        {
            get { return this.emailSetField; }
            set { this.emailSetField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool enabled
        {
            get { return this.enabledField; }
            set { this.enabledField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    public partial class SmtpEmail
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    public partial class Desktop
    {

        private string messageField;

        private bool enabledField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string message
        {
            get { return this.messageField; }
            set { this.messageField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool enabled
        {
            get { return this.enabledField; }
            set { this.enabledField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    public partial class Type
    {

        private Exemption[] exemptionField;

        private string categoryField;

        private string valueField;

        private TypeAccess accessField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("exemption")]
        public Exemption[] exemption
        {
            get { return this.exemptionField; }
            set { this.exemptionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string category
        {
            get { return this.categoryField; }
            set { this.categoryField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TypeAccess access
        {
            get { return this.accessField; }
            set { this.accessField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    public partial class Exemption
    {

        private string deviceIdField;

        private string instanceIdField;

        private TypeAccess accessField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string deviceId
        {
            get { return this.deviceIdField; }
            set { this.deviceIdField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string instanceId
        {
            get { return this.instanceIdField; }
            set { this.instanceIdField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TypeAccess access
        {
            get { return this.accessField; }
            set { this.accessField = value; }
        }
    }
}
