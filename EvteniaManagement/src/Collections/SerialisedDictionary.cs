namespace Evtenia.Management.Collections {
	using System.Xml.Serialization;
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.312")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.evtenia.com/msys/internal/SerialisedDictionary.xsd")]
	[System.Xml.Serialization.XmlRootAttribute("serialisedDictionary", Namespace="http://www.evtenia.com/msys/internal/SerialisedDictionary.xsd", IsNullable=false)]
	public class SerialisedDictionary {
		
		private KeyValuePair[] entryField;
		
        [System.Xml.Serialization.XmlElementAttribute("entry", Order=0)]
		public KeyValuePair[] entry {
			get { return this.entryField; }
			set { this.entryField = value; }
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.312")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.evtenia.com/msys/internal/SerialisedDictionary.xsd")]
	public class KeyValuePair {
		
		private string keyField;
		
		private string valueField;
		
        [System.Xml.Serialization.XmlAttribute()]
		public string key {
			get { return this.keyField; }
			set { this.keyField = value; }
		}
		
        [System.Xml.Serialization.XmlAttribute()]
		public string value {
			get { return this.valueField; }
			set { this.valueField = value; }
		}
	}
}
