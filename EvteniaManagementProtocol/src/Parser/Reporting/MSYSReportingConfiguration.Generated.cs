namespace Evtenia.Management.Protocol.Parser.Reporting
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/reportingconfiguration.xsd")]
    public enum groupByType
    {

        /// <remarks/>
        Group,

        /// <remarks/>
        Computer,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/reportingconfiguration.xsd")]
    public enum intervalType
    {

        /// <remarks/>
        Hour,

        /// <remarks/>
        Day,

        /// <remarks/>
        Week,

        /// <remarks/>
        Month,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/reportingconfiguration.xsd")]
    public enum locationType
    {

        /// <remarks/>
        AllComputers,

        /// <remarks/>
        OtherComputers
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/reportingconfiguration.xsd")]
    public enum numericTypeType
    {

        /// <remarks/>
        Numbers,

        /// <remarks/>
        Percentages,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/reportingconfiguration.xsd")]
    public enum periodType
    {

        /// <remarks/>
        Yesterday,

        /// <remarks/>
        Today,

        /// <remarks/>
        ThisYear,

        /// <remarks/>
        ThisWeek,

        /// <remarks/>
        ThisMonth,

        /// <remarks/>
        LastYear,

        /// <remarks/>
        LastWeek,

        /// <remarks/>
        Last2Months,

        /// <remarks/>
        Last3Months,

        /// <remarks/>
        Last6Months,

        /// <remarks/>
        LastMonth,

        /// <remarks/>
        Last4Months,

        /// <remarks/>
        Custom,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/reportingconfiguration.xsd")]
    public enum rankFilterType
    {

        /// <remarks/>
        TopN,

        /// <remarks/>
        Threshold,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/reportingconfiguration.xsd")]
    public enum reportType
    {

        /// <remarks/>
        AlertsByItemName,

        /// <remarks/>
        AlertsPerLocation,

        /// <remarks/>
        AlertsByTime,

        /// <remarks/>
        AlertHistory,

        /// <remarks/>
        PolicyNonComplianceByTime,

        /// <remarks/>
        ProtectionByTime,

        /// <remarks/>
        UpdateHierarchy,

        /// <remarks/>
        Summary,

        /// <remarks/>
        EventsPerUser,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/reportingconfiguration.xsd")]
    public enum sortType
    {

        /// <remarks/>
        AlertName,

        /// <remarks/>
        ComputerName,

        /// <remarks/>
        GroupName,

        /// <remarks/>
        UserName,

        /// <remarks/>
        DateAndTime,

        /// <remarks/>
        NumberOfItems,

        /// <remarks/>
        Location,
    }
}
