//------------------------------------------------------------------------------
// Classes of GenericEventMessage.xsd (the generic event notification).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("notification", Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd", IsNullable = false)]
    public partial class NotificationType
    {

        private UserType userField;

        private NotificationEventType[] eventField;

        private string timestampField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public UserType user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("event")]
        public NotificationEventType[] @event
        {
            get { return this.eventField; }
            set { this.eventField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string timestamp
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    public partial class UserType
    {

        private string domainField;

        private string userIdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string domain
        {
            get { return this.domainField; }
            set { this.domainField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string userId
        {
            get { return this.userIdField; }
            set { this.userIdField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    public partial class NotificationEventType
    {

        private ItemType[] itemField;

        private TrafficType trafficField;

        private string typeField;

        private string actionField;

        private int subTypeField;

        private SCFSubType scfSubTypeField;

        private int scanTypeField;

        private ConfigurationType configField;

        private string idField;

        private string idSourceField;

        private string nameField;

        private string ruleIdsField;

        private string ruleIdField;

        private string sourcePathField;

        private string fileTypeField;

        private long fileSizeField;

        private DestinationTypeType destinationTypeField;

        private string destinationValueField;

        private string destinationPathField;

        private string deviceTypeField;

        private string deviceIdField;

        private string instanceIdField;

        private string descriptionField;

        private TamperTargetTypeType tamperTargetTypeField;

        private bool tamperTargetTypeSpecifiedField;

        private string tamperTargetField;

        private string referringUrlField;

        private string blockedSiteField;

        public NotificationEventType()
        {
            this.subTypeField = 0;
            this.scfSubTypeField = SCFSubType.unknownSCFSubType;
            this.scanTypeField = 0;
            this.configField = ConfigurationType.unknownConfiguration;
            this.fileSizeField = 0;
            this.destinationTypeField = DestinationTypeType.unknownDestinationType;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("item")]
        public ItemType[] item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public TrafficType traffic
        {
            get { return this.trafficField; }
            set { this.trafficField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string action
        {
            get { return this.actionField; }
            set { this.actionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int subType
        {
            get { return this.subTypeField; }
            set { this.subTypeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(SCFSubType.unknownSCFSubType)]
        public SCFSubType scfSubType
        {
            get { return this.scfSubTypeField; }
            set { this.scfSubTypeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int scanType
        {
            get { return this.scanTypeField; }
            set { this.scanTypeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(ConfigurationType.unknownConfiguration)]
        public ConfigurationType config
        {
            get { return this.configField; }
            set { this.configField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string idSource
        {
            get { return this.idSourceField; }
            set { this.idSourceField = value; }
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
        public string ruleIds
        {
            get { return this.ruleIdsField; }
            set { this.ruleIdsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ruleId
        {
            get { return this.ruleIdField; }
            set { this.ruleIdField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sourcePath
        {
            get { return this.sourcePathField; }
            set { this.sourcePathField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string fileType
        {
            get { return this.fileTypeField; }
            set { this.fileTypeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(long), "0")]
        public long fileSize
        {
            get { return this.fileSizeField; }
            set { this.fileSizeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(DestinationTypeType.unknownDestinationType)]
        public DestinationTypeType destinationType
        {
            get { return this.destinationTypeField; }
            set { this.destinationTypeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string destinationValue
        {
            get { return this.destinationValueField; }
            set { this.destinationValueField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string destinationPath
        {
            get { return this.destinationPathField; }
            set { this.destinationPathField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string deviceType
        {
            get { return this.deviceTypeField; }
            set { this.deviceTypeField = value; }
        }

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
        public string description
        {
            get { return this.descriptionField; }
            set { this.descriptionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TamperTargetTypeType tamperTargetType
        {
            get { return this.tamperTargetTypeField; }
            set { this.tamperTargetTypeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tamperTargetTypeSpecified
        {
            get { return this.tamperTargetTypeSpecifiedField; }
            set { this.tamperTargetTypeSpecifiedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string tamperTarget
        {
            get { return this.tamperTargetField; }
            set { this.tamperTargetField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string referringUrl
        {
            get { return this.referringUrlField; }
            set { this.referringUrlField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string blockedSite
        {
            get { return this.blockedSiteField; }
            set { this.blockedSiteField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    public partial class ItemType
    {

        private ProcessRoleType roleField;

        private string fileField;

        private string pathField;

        private string commandLineField;

        private string checksumField;

        private string versionField;

        private string desktopField;

        private string sessionField;

        public ItemType()
        {
            this.roleField = ProcessRoleType.unknownProcessRole;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(ProcessRoleType.unknownProcessRole)]
        public ProcessRoleType role
        {
            get { return this.roleField; }
            set { this.roleField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string file
        {
            get { return this.fileField; }
            set { this.fileField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string path
        {
            get { return this.pathField; }
            set { this.pathField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string commandLine
        {
            get { return this.commandLineField; }
            set { this.commandLineField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string checksum
        {
            get { return this.checksumField; }
            set { this.checksumField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version
        {
            get { return this.versionField; }
            set { this.versionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string desktop
        {
            get { return this.desktopField; }
            set { this.desktopField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string session
        {
            get { return this.sessionField; }
            set { this.sessionField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    public partial class TrafficType
    {

        private DirectionType directionField;

        private string localAddressField;

        private string localPortField;

        private string remoteAddressField;

        private string remotePortField;

        private string ipProtocolField;

        public TrafficType()
        {
            this.directionField = DirectionType.unknownDirection;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(DirectionType.unknownDirection)]
        public DirectionType direction
        {
            get { return this.directionField; }
            set { this.directionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string localAddress
        {
            get { return this.localAddressField; }
            set { this.localAddressField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string localPort
        {
            get { return this.localPortField; }
            set { this.localPortField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string remoteAddress
        {
            get { return this.remoteAddressField; }
            set { this.remoteAddressField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string remotePort
        {
            get { return this.remotePortField; }
            set { this.remotePortField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ipProtocol
        {
            get { return this.ipProtocolField; }
            set { this.ipProtocolField = value; }
        }
    }
}
