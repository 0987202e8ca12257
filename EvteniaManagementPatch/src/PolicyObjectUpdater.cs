using System.IO;
using System.Xml.Serialization;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Patch
{
    /// <summary>
    /// Updates a <see cref="PatchPolicy"/> from the <see cref="PatchConfiguration"/> block of its
    /// policy XML, and the inverse. The schema leaves the block's content open, so the policy keeps
    /// the whole block, serialised, as its blob.
    /// </summary>
    public class PolicyObjectUpdater : IObjectUpdater<PatchPolicy, PatchConfiguration>
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(PatchConfiguration));

        public void UpdateObjectFromData(PatchPolicy domainObject, PatchConfiguration data)
        {
            var writer = new StringWriter();
            Serializer.Serialize(writer, data);
            domainObject.Blob = writer.ToString();
        }

        public void UpdateDataFromObject(PatchConfiguration data, PatchPolicy domainObject)
        {
            if (domainObject.Blob.Length == 0)
            {
                return;
            }

            var stored = (PatchConfiguration)Serializer.Deserialize(new StringReader(domainObject.Blob));
            data.Any = stored.Any;
            data.AnyAttr = stored.AnyAttr;
        }
    }
}
