using System.Xml.Schema;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Protocol.TamperProtection
{
    /// <summary>Converts between a tamper protection XML policy and its Entity Model representation (EM&lt;=&gt;Xml).</summary>
    /// <seealso cref="XmlResources.Schemas.TamperProtectionPolicy">The XML Schema for Tamper Protection Policies.</seealso>
    public class TamperProtectionPolicyScribe : DocumentScribe<policy>
    {
        /// <summary>
        /// Only the common and tamper protection policy schemas, so this scribe checks documents
        /// against the policy schema alone rather than all schemas.
        /// </summary>
        private static readonly XmlSchemaSet schemas;

        static TamperProtectionPolicyScribe()
        {
            schemas = new XmlSchemaSet();
            schemas.Add(XmlResources.Schemas.Common);
            schemas.Add(XmlResources.Schemas.TamperProtectionPolicy);

            // Compiled once per process; all instances share this set.
            schemas.Compile();
        }

        /// <summary>
        /// Defaults to UTF-16 (Encoding.Unicode) when no encoding is given.
        /// </summary>
        public TamperProtectionPolicyScribe() :
            base(TamperProtectionPolicyScribe.schemas, System.Text.Encoding.Unicode)
        {
        }

        public TamperProtectionPolicyScribe(System.Text.Encoding encoding) :
            base(TamperProtectionPolicyScribe.schemas, encoding)
        {
        }
    }
}
