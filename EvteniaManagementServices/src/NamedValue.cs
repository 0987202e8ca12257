/*
 * Holds one text pair that XmlSerializer writes as two attributes, n and v, on one element. The
 * public parameterless constructor and settable properties are what XmlSerializer needs to create
 * and fill it.
 */
using System;
using System.Xml.Serialization;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// A name/value pair serialized as XML attributes.
    /// </summary>
    [Serializable]
    public class NamedValue
    {
        public NamedValue()
        {
        }

        [XmlAttribute]
        public string n
        {
            get
            {
                return nField;
            }
            set
            {
                nField = value;
            }
        }

        [XmlAttribute]
        public string v
        {
            get
            {
                return vField;
            }
            set
            {
                vField = value;
            }
        }

        /// <summary>
        /// Both fields stay null until set, so an element missing an attribute deserializes with
        /// that property null.
        /// </summary>
        private string nField;
        private string vField;
    }
}
