namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/msys/sddm/common.xsd")]
    public enum AttributeName
    {

        /// <remarks/>
        Line,

        /// <remarks/>
        Version,

        /// <remarks/>
        Name,

        /// <remarks/>
        MajorVersion,

        /// <remarks/>
        EMLVersion,

        /// <remarks/>
        DefaultHomeFolder,

        /// <remarks/>
        Features,

        /// <remarks/>
        Lifestage,

        /// <remarks/>
        Platforms,

        /// <remarks/>
        PublicationTime,

        /// <remarks/>
        ReleaseTags,

        /// <remarks/>
        Resubscriptions,

        /// <remarks/>
        Roles,

        /// <remarks/>
        Supplements,

        /// <remarks/>
        TargetTypes,

        /// <remarks/>
        SAVLine,

        /// <remarks/>
        SAVVersion,

        /// <remarks/>
        VirusEngineVersion,

        /// <remarks/>
        VirusDataVersion,

        /// <remarks/>
        IdentityTag,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "com.evtenia\\msys\\csc")]
    public enum ComparisonResult
    {

        /// <remarks/>
        Same,

        /// <remarks/>
        Diff,

        /// <remarks/>
        NoRef,

        /// <remarks/>
        Failure,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    public enum ConfigurationType
    {

        /// <remarks/>
        unknownConfiguration,

        /// <remarks/>
        primary,

        /// <remarks/>
        secondary,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    public enum DestinationTypeType
    {

        /// <remarks/>
        unknownDestinationType,

        /// <remarks/>
        device,

        /// <remarks/>
        application,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    public enum DirectionType
    {

        /// <remarks/>
        unknownDirection,

        /// <remarks/>
        @in,

        /// <remarks/>
        @out,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/msys/sddm/common.xsd")]
    public enum DistributionFormat
    {

        /// <remarks/>
        CID,

        /// <remarks/>
        SDF,

        /// <remarks/>
        REP,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd")]
    public enum MacProtocol
    {

        /// <remarks/>
        useDefault,

        /// <remarks/>
        afp,

        /// <remarks/>
        smb,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/msys/sddm/common.xsd")]
    public enum MetadataType
    {

        /// <remarks/>
        product,

        /// <remarks/>
        text,

        /// <remarks/>
        license,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public enum MigrationResult
    {

        /// <remarks/>
        NotAvailable,

        /// <remarks/>
        NotRequired,

        /// <remarks/>
        Abandoned,

        /// <remarks/>
        Success,

        /// <remarks/>
        PartialSuccess,

        /// <remarks/>
        RecoverableFailure,

        /// <remarks/>
        Failure,

        /// <remarks/>
        SuccessWithSuccessfulFirstUpdate,

        /// <remarks/>
        SuccessWithFailedFirstUpdate,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "com.evtenia\\msys\\csc")]
    public enum PolicyAuthority
    {

        /// <remarks/>
        Central,

        /// <remarks/>
        ThirdParty,

        /// <remarks/>
        Local,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    public enum ProcessRoleType
    {

        /// <remarks/>
        unknownProcessRole,

        /// <remarks/>
        launcher,

        /// <remarks/>
        launched,

        /// <remarks/>
        modifier,

        /// <remarks/>
        modified,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationreport.xsd")]
    public enum ProcessingErrorType
    {

        /// <remarks/>
        Unknown,

        /// <remarks/>
        FailedToSendMigrationCheckRequest,

        /// <remarks/>
        FailedToReceiveMigrationCheckReply,

        /// <remarks/>
        FailedToSendDeleteDataMigrationRequest,

        /// <remarks/>
        FailedToReceiveDeleteMigrationDataReply,

        /// <remarks/>
        FailedToSendUpdateNowRequest,

        /// <remarks/>
        TimedOutWaitingForProductReleasesData,

        /// <remarks/>
        TimedOutProcessingMigrationData,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/subscriptionpolicy.xsd")]
    public enum ProductReleaseType
    {

        /// <remarks/>
        absolute,

        /// <remarks/>
        generic,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    public enum SCFSubType
    {

        /// <remarks/>
        unknownSCFSubType,

        /// <remarks/>
        newApp,

        /// <remarks/>
        modifiedApp,

        /// <remarks/>
        hiddenProcess,

        /// <remarks/>
        eventMemory,

        /// <remarks/>
        eventRawsocket,

        /// <remarks/>
        appRule,

        /// <remarks/>
        globalRule,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    public enum ScanningStateAttribute
    {

        /// <remarks/>
        on,

        /// <remarks/>
        off,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/msys/sddm/common.xsd")]
    public enum ScheduleComplexity
    {

        /// <remarks/>
        simple,

        /// <remarks/>
        complex,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/genericEventMessage.xsd")]
    public enum TamperTargetTypeType
    {

        /// <remarks/>
        unknownTamperTargetType,

        /// <remarks/>
        uninstall,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/devicecontrol.xsd")]
    public enum TypeAccess
    {

        /// <remarks/>
        readOnly,

        /// <remarks/>
        allowed,

        /// <remarks/>
        blocked,

        /// <remarks/>
        blockBridged,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/updatingpolicy.xsd")]
    public enum UpdateLoggingLogLevel
    {

        /// <remarks/>
        Normal,

        /// <remarks/>
        Verbose,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public enum Weekday
    {

        /// <remarks/>
        mon,

        /// <remarks/>
        tue,

        /// <remarks/>
        wed,

        /// <remarks/>
        thu,

        /// <remarks/>
        fri,

        /// <remarks/>
        sat,

        /// <remarks/>
        sun,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public enum desktopMessageName
    {

        /// <remarks/>
        block,

        /// <remarks/>
        overridableBlock,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public enum ruleAction
    {

        /// <remarks/>
        block,

        /// <remarks/>
        overridableBlock,

        /// <remarks/>
        alertOnly,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/datacontrol.xsd")]
    public enum scanningStateAttribute
    {

        /// <remarks/>
        on,

        /// <remarks/>
        off,
    }
}
