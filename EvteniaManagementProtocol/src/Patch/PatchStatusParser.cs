using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Schema;

using Evtenia.Management.Patch;
using Evtenia.Management.Protocol.Parser.Policy;

namespace Evtenia.Management.Protocol.Patch
{
    public class PatchStatusParser : StatusDataParserBase
    {
        static PatchStatusParser()
        {
            // The schema set is stored on the shared base class, so loading this type replaces
            // whatever schema set another parser type placed there before it.
            StatusDataParserBase.Schemas = new XmlSchemaSet();
            StatusDataParserBase.Schemas.Add(XmlResources.Schemas.Patch);
        }
        
		/// <summary>
		/// Gets the type of the status.
		/// </summary>
		/// <value>The type of the status.</value>
		public static string StatusTypeName
		{
			get { return "patch"; }
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="PatchStatusParser"/> class.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <exception cref="XmlException"> if the incoming xml is not valid against patch status schema</exception>
        /// <exception cref="InvalidDataException">if there is no status element in the xml data</exception>
        public PatchStatusParser(Stream stream)
            : base(stream)
        {
            string patchNamespace = XmlResources.Schemas.Patch.TargetNamespace;
            
            // The wua element is optional; when it is absent the version strings become empty and
            // both flags become false.
            XElement wuaElement = Root.Element(XName.Get("wua", patchNamespace));
            
            // Each root attribute that is absent falls back to the default given here, so a status
            // carrying only the root element still builds a complete object.
            this.EndpointPatchStatus = new EndpointPatchStatus
            {
                AgentVersion = Root.Attribute("agentVersion", string.Empty),
                IsServiceRunning = Root.Attribute("serviceRunning", false),
                IsAssessmentEnabled = Root.Attribute("assessmentEnabled", false),
                WindowsUpdateAgentStatus = new WindowsUpdateAgentStatus
                {
                    CurrentVersion = wuaElement == null ? string.Empty : wuaElement.Attribute("currentVersion", string.Empty),
                    RequiredVersion = wuaElement == null ? string.Empty : wuaElement.Attribute("requiredVersion", string.Empty),
                    IsInstalled = wuaElement != null && wuaElement.Attribute("installed", false),
                    IsCompatible = wuaElement != null && wuaElement.Attribute("compatible", false)
                }
            };            
        }

        public EndpointPatchStatus EndpointPatchStatus { get; private set; }   
    }
}
