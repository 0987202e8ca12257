/*
 * Handles status messages from endpoints for the auto-update feature. Each status stream is first
 * screened for documents in the older status namespace, which are logged and dropped; any other
 * stream is deserialized with the inherited scribe into a status object. When that status carries
 * an AutoUpdateStatus with a non-empty endpoint id, the sender's address, the reported version and
 * that id are written through the stored procedure dbo.StatusSauUpdate in a transaction. The
 * connection comes from the inherited DatabaseSessionHolder.
 */
using System.IO;
using System.Xml;
using log4net;
using Evtenia.Management.Data;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Services.Messaging;

namespace Evtenia.Management.Services.AutoUpdate
{
    internal sealed class MessageReceiver : MessageReceiverBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MessageReceiver));

        #region IMessageReceiver

        public override void StatusChanged(Endpoint endpoint, Stream statusData)
        {
            Contract.Requires(endpoint != null);
            Contract.Requires(!string.IsNullOrEmpty(endpoint.Address));

            log.Debug("Received status from " + endpoint.Address);

            if (statusData == null || statusData.Length == 0)
            {
                log.Debug("Received status from " + endpoint.Address + " but status was null");
                return;
            }

            // Save the original stream position
            var streamPosition = statusData.Position;

            // Reading to the end moves the stream position, which is why the stream is sought back
            // below before deserializing. Both the Length check and the Seek call need a seekable
            // stream.
            var text = new StreamReader(statusData).ReadToEnd();
            // The substring test is a cheap pre-filter. The document is skipped only when its root
            // element itself is in that namespace, so a mention anywhere else falls through to
            // normal parsing.
            if (text.Contains("http://www.evtenia.com/EE/EESauStatus"))
            {
                var doc = new XmlDocument();
                doc.LoadXml(text);
                if (doc.DocumentElement != null && doc.DocumentElement.NamespaceURI == "http://www.evtenia.com/EE/EESauStatus")
                {
                    log.DebugFormat("Skipping AutoUpdate status from endpoint {0} as it is in the older namespace http://www.evtenia.com/EE/EESauStatus.", endpoint.Address);
                    return;
                }
            }
            statusData.Seek(streamPosition, SeekOrigin.Begin);

            var parserStatus = scribe.FromXml<status>(statusData);

            Contract.Assert(parserStatus != null);

            var parserAUStatus = parserStatus.Item as AutoUpdateStatus;

            if (parserAUStatus != null && parserAUStatus.endpoint != null && !string.IsNullOrEmpty(parserAUStatus.endpoint.id))
            {
                // A missing version element or an empty number is stored as an empty string rather
                // than null.
                var version = parserStatus.version != null && !string.IsNullOrEmpty(parserStatus.version.number) ? parserStatus.version.number : string.Empty;
                var commandMetaData = new GeneralCommandMetadata("dbo.StatusSauUpdate");
                commandMetaData.AddParameter("@RmsAddress", endpoint.Address);
                commandMetaData.AddParameter("@SauVersion", version);
                commandMetaData.AddParameter("@EndpointIdentityTag", parserAUStatus.endpoint.id);
                var sqlConnectionContext = ((IPersistSessionContext)DatabaseSessionHolder.PersistSession).SqlConnectionContext;
                var cmd = new GeneralCommand(sqlConnectionContext, commandMetaData);
                cmd.ExecuteWithTransaction();
            }
        }

        #endregion
    }
}
