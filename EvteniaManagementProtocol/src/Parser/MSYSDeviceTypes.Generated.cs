namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.evtenia.com/xml/msys/devicetypes.xsd")]
    public enum Accessibility
    {

        /// <remarks/>
        allowed,

        /// <remarks/>
        readOnly,

        /// <remarks/>
        blocked,

        /// <remarks/>
        blockBridged,
    }
}
