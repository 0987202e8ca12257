/*
 * Handles the encryption traffic between the management server and its endpoints: it stores
 * endpoint status reports, records encryption events, and drives key backup sessions.
 * StatusChanged parses a status envelope and its inner XML, then writes one EncryptionStatus row
 * through EncryptionStatusSql. EventReceived loads the event XML and routes it by root element:
 * Data Exchange responses go to HandleDataExchangeEvent, which passes backup, complete and fail
 * messages to the Process methods that update session state. Entity events go to
 * HandleEntityEvent, which stores each data section as an encryption event. SendBackupRequest
 * opens a session and SendAcknowledge continues it, and both record the session state through
 * KeyBackupService, which must be assigned before any of these session paths run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using log4net;

using Evtenia;
using Evtenia.Management;
using Evtenia.Management.Dali;
using Evtenia.Management.Utils;
using Evtenia.Management.DataControl;
using Evtenia.Management.Data;
using Evtenia.Management.Data.Encryption;
using Evtenia.Management.Encryption;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Encryption;
using Evtenia.Management.Services.Messaging;


namespace Evtenia.Management.Services.Encryption
{
    /// <summary>
    /// Overrides the two inbound hooks of MessageReceiverBase and adds the outbound key backup
    /// requests; database access goes through the persist session that is current when each call
    /// runs.
    /// </summary>
    class MessageReceiver : MessageReceiverBase
    {
        /// <summary>
        /// Dereferenced without a null check by both send methods and by the backup, complete and
        /// fail handlers, so it must be set through the property before any of those run.
        /// </summary>
        private KeyBackupService m_KeyBackupService;
        private Notifications.NotificationsService m_NotificationsService;

        public KeyBackupService KeyBackupService
        {
            get { return m_KeyBackupService; }
            set { m_KeyBackupService = value; }
        }


        public Notifications.NotificationsService NotificationsService
        {
            get { return m_NotificationsService; }
            set { m_NotificationsService = value; }
        }


        private static readonly ILog Log = LogManager.GetLogger(typeof(MessageReceiver));


        /// <summary>
        /// Read again on every access, so each SQL helper is built against whatever persist session
        /// DatabaseSessionHolder holds at that moment; that session must implement
        /// IPersistSessionContext for the result to be usable.
        /// </summary>
        private ISqlConnectionContext SqlConnectionContext
        {
            get
            {
                IPersistSessionContext sessionContext =
                    DatabaseSessionHolder.PersistSession as IPersistSessionContext;

                return sessionContext.SqlConnectionContext;
            }
        }


        /// <summary>
        /// Parse failures and a wrong message type are thrown to the caller as
        /// InvalidOperationException, while database failures are only logged. A null stream is
        /// logged at debug level and ignored, and a protocol version other than 1.0 only produces a
        /// warning, so the message is still stored.
        /// </summary>
        public override void StatusChanged(Endpoint endpoint, Stream statusData)
        {
            Contract.Requires(endpoint != null, "endpoint cannot be null.");

            Log.Debug("Received status from " + endpoint.Address);
            if (statusData == null)
            {
                Log.Debug("There is no status data");
                return;
            }

            // Parse the Encryption message.
            EndpointStatus es = null;
            try
            {
                // Wrapping XmlException gives callers one exception type for malformed status
                // data; exceptions of any other type from the parser are not wrapped and propagate
                // unchanged.
                es = StatusParser.Parse(statusData);
            }
            catch (XmlException xe)
            {
                throw new System.InvalidOperationException(
                    "Error parsing Encryption status message.", xe);
            }
            Contract.Assert(es != null, "es is unexpectedly null.");

            // A wrong type stops processing with an exception, whereas the version check below
            // only warns and lets the status be saved anyway.
            if (es.Type != "Encryption")
            {
                throw new System.InvalidOperationException(String.Format(
                    CultureInfo.InvariantCulture,
                    "Status data is of unexpected type '{0}' instead of 'Encryption'.",
                    es.Type));
            }

            if (es.ProtocolVersion != "1.0")
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Protocol mismatch; expected {0}, found {1}.",
                    "1.0", es.ProtocolVersion);
            }

            // Get the root and <uma> elements.
            XElement root = null;
            XElement uma = null;
            Contract.Assert(!String.IsNullOrEmpty(es.Data),
                "Status data is unexpectedly null or empty.");
            try
            {
                // The envelope carries the inner status as a string, so it is re-encoded as UTF-8
                // bytes to give EncryptionStatusParser the stream it takes; the uma child must be
                // in the encryption schema namespace, or Element returns null.
                using (MemoryStream reader = new MemoryStream(Encoding.UTF8.GetBytes(es.Data)))
                {
                    EncryptionStatusParser parser = new EncryptionStatusParser(reader);
                    root = parser.Root;
                    uma  = parser.Root.Element(XName.Get("uma",
                        XmlResources.Schemas.Encryption.TargetNamespace));
                }
            }
            catch (XmlException xe)
            {
                throw new System.InvalidOperationException(
                    "Error parsing Encryption status message.", xe);
            }
            Contract.Assert(root != null, "root is unexpectedly null.");
            Contract.Assert(uma != null, "uma is unexpectedly null.");


            // Update Encryption status data in database.
            try
            {
                // UserMachineAssignments keeps the whole uma element as unformatted XML text
                // rather than parsed values, and EncryptionState is mapped to an integer that
                // falls back to 0 for unknown names.
                EncryptionStatus encryptionStatus = new EncryptionStatus()
                {
                    AgentVersion             = root.Attribute("agentVersion", String.Empty),
                    Ready                    = root.Attribute("ready", false),
                    PowerOnAuthenticationEnabled = root.Attribute("poaEnabled", false),
                    HardwareEncryptionEnabled    = root.Attribute("hardwareEncryption", false),
                    WakeOnLanEnabled         = root.Attribute("wolEnabled", false),
                    EncryptionState          = EncryptionStateToInt(
                                                    root.Attribute("encryptionState", String.Empty)),
                    EncryptedVolumes         = root.Attribute("encryptedVolumes", String.Empty),
                    UnencryptedVolumes       = root.Attribute("unencryptedVolumes", String.Empty),
                    UserMachineAssignments   = uma.ToString(SaveOptions.DisableFormatting)
                };

                EncryptionStatusSql sql = new EncryptionStatusSql(SqlConnectionContext);
                // A timestamp equal to DateTime.MinValue is treated as "not supplied" and replaced
                // by DefaultValues.DbDateTime before it reaches the database.
                sql.AddOrUpdateEncryptionStatus(endpoint.Address, es.SoftwareVersion,
                    es.Timestamp == DateTime.MinValue ? DefaultValues.DbDateTime : es.Timestamp,
                    encryptionStatus);
                Log.Debug("Successfully updated Encryption status data for " + endpoint.Address);
            }
            catch (ObjectNotFoundException)
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Endpoint with address {0} was not found.", endpoint.Address);
            }
            catch (Evtenia.Management.Dali.TimeoutException e)
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Database connection timed out saving status from endpoint with address {0}. Details:\n{1}.",
                    endpoint.Address, e);
            }
            catch (SPException e)
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Database error saving status from endpoint with address {0}. Details:\n{1}.",
                    endpoint.Address, e);
            }
            catch (Exception e)
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Unknown error when saving status from endpoint with address {0}. Details:\n{1}.",
                    endpoint.Address, e);
            }
        }

        /// <summary>
        /// Root names are compared as full namespace-qualified names, so a response or event
        /// element in any other namespace falls through to the warning branch and is dropped.
        /// </summary>
        public override void EventReceived(Endpoint endpoint, Stream eventData)
        {
            Contract.Requires(endpoint != null, "endpoint cannot be null.");

            Log.Debug("Received event from " + endpoint.Address);
            if (eventData == null)
            {
                Log.Debug("There is no event data");
                return;
            }

            // An XmlException from malformed event data is not caught here and propagates to the
            // caller of EventReceived.
            XDocument doc = XDocument.Load(XmlReader.Create(eventData), LoadOptions.None);

            if (doc.Root.Name == XName.Get("response",
                XmlResources.Schemas.DataExchange.TargetNamespace))
            {
                // The event must be of the Data Exchange protocol variety.
                HandleDataExchangeEvent(endpoint, doc);
            }
            else if (doc.Root.Name == XName.Get("event",
                XmlResources.Schemas.Event.TargetNamespace))
            {
                // The event must be of the Entity Event protocol variety.
                HandleEntityEvent(endpoint, doc);
            }
            else
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Unexpected top-level not in entity event");
            }
        }


        /// <summary>
        /// Starts a key backup session with a fresh GUID and returns true once the request is sent
        /// and RequestSent is recorded with message type Get. If either step throws, the session is
        /// marked Failed, a FailedToSendGet error is logged against the endpoint, and false is
        /// returned.
        /// </summary>
        public Boolean SendBackupRequest(String endpointAddress)
        {
            String dxNs  = XmlResources.Schemas.DataExchange.TargetNamespace;
            String encNs = XmlResources.Schemas.Encryption.TargetNamespace;

            DateTime timestamp = DateTime.UtcNow;
            // The GUID is sent as the sessionId attribute; the endpoint's responses carry it back,
            // and HandleDataExchangeEvent uses it to find this session.
            String sessionGuid = Guid.NewGuid().ToString();

            // Data Exchange protocol message
            XElement request =
                new XElement(XName.Get("request", dxNs),
                    new XAttribute("type", "Encryption"),
                    new XElement(XName.Get("meta", dxNs),
                        new XAttribute("protocolVersion", "1.0"),
                        new XAttribute("softwareVersion", Version.ProductVersion),
                        new XAttribute("timestamp", timestamp),
                        new XAttribute("sessionId", sessionGuid)),
                    new XElement(XName.Get("data", dxNs),
                        new XElement(XName.Get("get", encNs)).ToString(SaveOptions.DisableFormatting)));


            EndpointData endpointData = new EndpointData();
            endpointData.Endpoint = new Endpoint(endpointAddress);

            // The stream is disposed when the using block ends, so SendDoActionMessage must finish
            // reading endpointData.Data before it returns.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(
                    request.ToString(SaveOptions.DisableFormatting))))
            {
                endpointData.Data = stream;
                try
                {
                    Log.InfoFormat(CultureInfo.InvariantCulture,
                        "Sending Get request to endpoint with address {1} in the context of key backup session {0}.",
                        sessionGuid, endpointAddress);

                    // The state is saved only after sending, so a session exists in RequestSent
                    // only for a request that was actually handed over.
                    SendDoActionMessage(endpointData);

                    m_KeyBackupService.SaveSessionState(sessionGuid, endpointAddress,
                        KeyBackupSessionState.RequestSent,
                        messageType: KeyBackupMessageType.Get,
                        messageTimestamp: timestamp);
                }
                catch
                {
                    Log.WarnFormat(CultureInfo.InvariantCulture,
                        "Failed to send Get request to endpoint with address {1} in the context of key backup session {0}.",
                        sessionGuid, endpointAddress);

                    m_KeyBackupService.SaveSessionState(sessionGuid, endpointAddress,
                        KeyBackupSessionState.Failed);

                    m_KeyBackupService.LogErrorAgainstEndpoint(
                        sessionGuid, endpointAddress, DateTime.UtcNow,
                        KeyBackupErrorCode.FailedToSendGet);

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends an acknowledge within an existing session, reusing the caller's session GUID, and
        /// on success records AcknowledgeSent with message type Acknowledge. It builds the message
        /// like SendBackupRequest, except that its meta element has no protocolVersion attribute,
        /// and on failure it records Failed and FailedToSendAcknowledge and returns false.
        /// </summary>
        public Boolean SendAcknowledge(String sessionGuid, String endpointAddress)
        {
            String dxNs  = XmlResources.Schemas.DataExchange.TargetNamespace;
            String encNs = XmlResources.Schemas.Encryption.TargetNamespace;

            DateTime timestamp = DateTime.UtcNow;

            // Data Exchange protocol message
            XElement request =
                new XElement(XName.Get("request", dxNs),
                    new XAttribute("type", "Encryption"),
                    new XElement(XName.Get("meta", dxNs),
                        new XAttribute("softwareVersion", Version.ProductVersion),
                        new XAttribute("timestamp", timestamp),
                        new XAttribute("sessionId", sessionGuid)),
                    new XElement(XName.Get("data", dxNs),
                        new XElement(XName.Get("acknowledge", encNs)).ToString(SaveOptions.DisableFormatting)));


            EndpointData endpointData = new EndpointData();
            endpointData.Endpoint = new Endpoint(endpointAddress);

            // As in SendBackupRequest, the request is sent as unformatted UTF-8 XML, and the
            // stream is disposed once the using block ends.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(
                    request.ToString(SaveOptions.DisableFormatting))))
            {
                endpointData.Data = stream;
                try
                {
                    Log.InfoFormat(CultureInfo.InvariantCulture,
                        "Sending Acknowledge to endpoint with address {1} in the context of key backup session {0}.",
                        sessionGuid, endpointAddress);

                    SendDoActionMessage(endpointData);

                    m_KeyBackupService.SaveSessionState(sessionGuid, endpointAddress,
                        KeyBackupSessionState.AcknowledgeSent,
                        messageType: KeyBackupMessageType.Acknowledge,
                        messageTimestamp: timestamp);
                }
                catch
                {
                    Log.WarnFormat(CultureInfo.InvariantCulture,
                        "Failed to send Acknowledge to endpoint with address {1} in the context of key backup session {0}.",
                        sessionGuid, endpointAddress);

                    m_KeyBackupService.SaveSessionState(sessionGuid, endpointAddress,
                        KeyBackupSessionState.Failed);

                    m_KeyBackupService.LogErrorAgainstEndpoint(
                        sessionGuid, endpointAddress, DateTime.UtcNow,
                        KeyBackupErrorCode.FailedToSendAcknowledge);

                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Encapsulate the DoAction method for unit testing
        /// </summary>
        /// <param name="endpointData"></param>
        public virtual void SendDoActionMessage(EndpointData endpointData)
        {
            this.DoAction(endpointData);
        }


        /// <summary>
        /// Given a user-friendly string, presumably the name of the EncryptionState enumeration
        /// value, convert it to an integer.
        /// </summary>
        /// <param name="encryptionState">The user-friendly EncryptionState enumeration value,
        /// as a string.</param>
        /// <returns>The integer value of the enumeration value, or 0 if it can't be converted.
        /// </returns>
        private static Int32 EncryptionStateToInt(string encryptionState)
        {
            try
            {
                // Enum.Parse is case-sensitive and also accepts numeric strings, so "3" parses to
                // 3 whether or not a member has that value; an empty string throws
                // ArgumentException, which is logged below and gives 0.
                return (int)(Evtenia.Management.Encryption.EncryptionState)Enum.Parse(
                    typeof(Evtenia.Management.Encryption.EncryptionState), encryptionState);
            }
            catch (System.ArgumentException)
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "The string '{0}' is not a known EncryptionState enumeration value.",
                    encryptionState);
            }
            return 0;
        }


        /// <summary>
        /// Unlike HandleEntityEvent, a wrong message type throws here. Empty data or a missing
        /// session ID is logged and dropped without any session update; otherwise the inner message
        /// is parsed and its root local name selects the backup, complete or fail handler.
        /// </summary>
        private void HandleDataExchangeEvent(Endpoint endpoint, XDocument eventXML)
        {
            DataExchangeParser parser = new DataExchangeParser(eventXML);

            if (parser.Type != "Encryption")
            {
                throw new System.InvalidOperationException(String.Format(
                    CultureInfo.InvariantCulture,
                    "Event data is of unexpected type '{0}' instead of 'Encryption'.",
                    parser.Type));
            }

            if (parser.ProtocolVersion != "1.0")
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Data exchange protocol version smismatch; expected {0}, found {1}.",
                    "1.0", parser.ProtocolVersion);
            }

            // Both data and session ID are required because every handler below identifies the key
            // backup session by this ID.
            if (String.IsNullOrEmpty(parser.Data))
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Not handling Encryption message as it contains no data.");
                return;
            }

            if (String.IsNullOrEmpty(parser.SessionId))
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Not handling Encryption message session ID '{0}' is invalid.",
                    parser.SessionId);
                return;
            }

            // The session ID is the key backup session ID.
            string sessionGuid = parser.SessionId;

            // The data is trimmed first because an XML declaration preceded by whitespace makes
            // XmlReader fail to load the document.
            using (MemoryStream inputStream = new MemoryStream(Encoding.UTF8.GetBytes(parser.Data.Trim())))
            {
                // Create a document from the data and determine the type of message.
                XDocument messageXML = XDocument.Load(
                    XmlReader.Create(inputStream), LoadOptions.None);
                String ns = XmlResources.Schemas.Encryption.TargetNamespace;

                XElement root = messageXML.Root;
                Contract.Assert(root != null, "Message data is missing root element.");
                Contract.Assert(root.Name.Namespace.NamespaceName == ns,
                                "Message XML namespace is invalid.");

                // The match is on the local name only and is case-sensitive, so "Backup" or
                // "COMPLETE" falls to the default branch and is only logged.
                switch (root.Name.LocalName)
                {
                    // Handle "Backup" message
                    case "backup":
                        // The timestamp passed on is the envelope's timestamp from the endpoint,
                        // not the server's receive time.
                        ProcessBackupMessage(root, sessionGuid, endpoint.Address, parser.Timestamp);
                        break;

                    // Handle "complete" message.
                    case "complete":
                        ProcessCompleteMessage(sessionGuid, endpoint.Address, parser.Timestamp);
                        break;

                    // Handle "fail" message
                    case "fail":
                        ProcessFailedMessage(root, sessionGuid, endpoint.Address, parser.Timestamp, ns);
                        break;

                    default:
                        Log.WarnFormat(CultureInfo.InvariantCulture,
                            "Received an unrecognized message from endpoint with address {1} during key backup session {0}. Details:\n{2}",
                            sessionGuid,
                            endpoint.Address,
                            messageXML.ToString(SaveOptions.DisableFormatting));
                        break;
                }
            }
        }


        /// <summary>
        /// Entity events of another type are logged and ignored rather than thrown. Each data
        /// section is parsed and validated on its own, and a section without an ID, with an Unknown
        /// message level, or without a message code is skipped while the rest continue. A missing
        /// user or domain is only logged at debug level.
        /// </summary>
        private void HandleEntityEvent(Endpoint endpoint, XDocument eventXML)
        {
            Evtenia.Management.Protocol.Encryption.EventParser parser = new EventParser(eventXML);

            // We should only be looking at Encryption events.
            if (parser.Type != "Encryption")
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Not handling Encryption message because it has type \"{0}\".", parser.Type);
                return;
            }

            if (parser.ProtocolVersion != "1.0")
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Encryption event protocol version mismatch; expected {0}, found {1}.",
                    "1.0", parser.ProtocolVersion);
            }

            if (string.IsNullOrEmpty(parser.SoftwareVersion))
            {
                Log.DebugFormat(CultureInfo.InvariantCulture,
                    "Encryption message does not contain a software version.");
            }

            // Data is read as a collection here, so the parser must return an empty collection,
            // not null, when there are no sections.
            if (parser.Data.Count == 0)
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Not handling Encryption message as it does not contain any data sections.");
                return;
            }

            foreach (String data in parser.Data)
            {
                // With DTD processing prohibited, a section containing a DOCTYPE throws
                // XmlException, and the null resolver means no external resources are fetched;
                // such an exception is not caught in the loop, so the remaining sections are not
                // processed.
                TextReader tr   = new StringReader(data.Trim());
                XDocument messageXML = XDocument.Load(
                    XmlReader.Create(tr, new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Prohibit,
                        IgnoreWhitespace = true,
                        XmlResolver = null
                    }),
                    LoadOptions.None);

                Evtenia.Management.Protocol.Encryption.EncryptionEventParser parser2 =
                    new EncryptionEventParser(messageXML);

                // Check validity of portions of the XML we haven't yet examined. Note that
                // only the message ID and a valid message level are seen as requirements
                // for saving an event. Everything else can be replaced with default
                // values if it is missing.
                if (string.IsNullOrEmpty(parser2.Id))
                {
                    Log.WarnFormat(CultureInfo.InvariantCulture,
                        "Not handling encryptionEvent message as it does not contain a message ID.");
                    continue;
                }

                if (string.IsNullOrEmpty(parser2.User))
                {
                    Log.DebugFormat(CultureInfo.InvariantCulture,
                        "encryptionEvent message does not contain a user name.");
                }

                if (string.IsNullOrEmpty(parser2.Domain))
                {
                    Log.DebugFormat(CultureInfo.InvariantCulture,
                        "encryptionEvent message does not contain a domain name.");
                }

                if (parser2.MessageLevel == EncryptionEventMessageLevel.Unknown)
                {
                    Log.WarnFormat(CultureInfo.InvariantCulture,
                        "Not handling encryptionEvent message as it contains an unknown message level.");
                    continue;
                }

                if (string.IsNullOrEmpty(parser2.MessageCode))
                {
                    Log.WarnFormat(CultureInfo.InvariantCulture,
                        "Not handling encryptionEvent message as it does not contain a message code.");
                    continue;
                }

                // A new SQL helper is created for each section that passes validation, so it picks
                // up the current persist session.
                EncryptionEventSql sql =
                    new Evtenia.Management.Data.Encryption.EncryptionEventSql(SqlConnectionContext);

                String encryptionUser = parser2.User ?? String.Empty;
                String encryptionDomain = String.Empty; // default value
                if (encryptionUser.Length > 0)
                {
                    encryptionDomain = parser2.Domain ?? String.Empty;
                }

                String userDomainSeparators =
                    (encryptionUser.Length > 0 && encryptionDomain.Length > 0) ? "\\" : String.Empty;
                try
                {
                    // As with status data, a MinValue event timestamp means "not supplied" and is
                    // replaced by DefaultValues.DbDateTime.
                    sql.AddEncryptionEvent(endpoint.Address,
                        parser2.Timestamp != DateTime.MinValue ?
                            parser2.Timestamp : DefaultValues.DbDateTime,
                        parser2.Id,
                        encryptionDomain + userDomainSeparators + encryptionUser,
                        parser2.MessageCode,
                        (int)parser2.MessageLevel,
                        parser2.Message);
                    Log.DebugFormat(CultureInfo.InvariantCulture,
                        "Successfully added Encryption event id={1} for endpoint with address {0}",
                        endpoint.Address, parser2.Id);
                }
                catch (ObjectNotFoundException)
                {
                    Log.WarnFormat(CultureInfo.InvariantCulture,
                        "Endpoint with address {0} was not found when logging encryption event id={1}.",
                        endpoint.Address, parser2.Id);
                }
                catch (Evtenia.Management.Dali.TimeoutException e)
                {
                    Log.WarnFormat(CultureInfo.InvariantCulture,
                        "Database connection timed out when logging encryption event id={1} for endpoint {0}. Details:\n{2}",
                        endpoint.Address, parser2.Id, e);
                }
                catch (SPException e)
                {
                    Log.WarnFormat(CultureInfo.InvariantCulture,
                        "Database error when logging encryption event id={1} for endpoint {0}. Details:\n{2}",
                        endpoint.Address, parser2.Id, e);
                }
                catch (Exception e)
                {
                    Log.WarnFormat(CultureInfo.InvariantCulture,
                        "Unknown error when logging encryption event id={1} for endpoint {0}. Details:\n{2}",
                        endpoint.Address, parser2.Id, e);
                }
            }
        }

        /// <summary>
        /// Stores the endpoint's key in the session that the server opened. An empty key marks the
        /// session Failed with NoBackupData, and a key whose session is not found marks it Failed
        /// with UnsolicitedBackup.
        /// </summary>
        private void ProcessBackupMessage(XElement root, String sessionGuid,
                                          String endpointAddress, DateTime timestamp)
        {
            Log.InfoFormat(CultureInfo.InvariantCulture,
                "Received Backup from endpoint with address {1} during key backup session {0}.",
                sessionGuid, endpointAddress);

            // Value joins all descendant text of the backup element, so a key split across child
            // elements is taken together; trimming means whitespace alone counts as empty.
            String key = root.Value.Trim();
            if (String.IsNullOrEmpty(key))
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Key backup data received from endpoint with address {1} during key backup session {0} was empty.",
                    sessionGuid, endpointAddress);

                m_KeyBackupService.SaveSessionState(
                    sessionGuid, endpointAddress,
                    KeyBackupSessionState.Failed);

                m_KeyBackupService.LogErrorAgainstEndpoint(
                    sessionGuid, endpointAddress, DateTime.UtcNow,
                    KeyBackupErrorCode.NoBackupData);

                return;
            }

            // Look up the session, assuming the server requested a backup.
            // (This will fail if the backup was unsolicited.)
            int sessionNum = m_KeyBackupService.SaveSessionState(
                sessionGuid, endpointAddress,
                key, timestamp);

            // A return of -1 from the key-storing overload is taken to mean that no matching
            // session existed, so the same session ID is then recorded as Failed.
            if (sessionNum == -1)
            {
                // If key backup session wasn't found, then maybe the backup
                // was unsolicited.
                m_KeyBackupService.SaveSessionState(
                    sessionGuid, endpointAddress,
                    KeyBackupSessionState.Failed);

                m_KeyBackupService.LogErrorAgainstEndpoint(
                    sessionGuid, endpointAddress, DateTime.UtcNow,
                    KeyBackupErrorCode.UnsolicitedBackup);
            }
        }

        /// <summary>
        /// Marks the session Completed with message type Complete, using the endpoint's timestamp.
        /// When the state update returns -1, only an informational message is logged and earlier
        /// errors stay in place.
        /// </summary>
        private void ProcessCompleteMessage(String sessionGuid,
                                            String endpointAddress, DateTime timestamp)
        {
            Log.InfoFormat(CultureInfo.InvariantCulture,
                "Received Complete from endpoint with address {1} during key backup session {0}.",
                sessionGuid, endpointAddress);

            // Close this session.
            int result = m_KeyBackupService.SaveSessionState(
                sessionGuid, endpointAddress,
                KeyBackupSessionState.Completed,
                KeyBackupMessageType.Complete,
                timestamp);

            // If the session was closed successfully, then we can clear the errors
            // for the endpoint.
            if (result == -1)
            {
                Log.InfoFormat("Session {0} with the endpoint with address {1} " +
                    "may be auto-completed in the future.",
                    sessionGuid, endpointAddress);
            }
            else
            {
                // Clearing is by endpoint address alone, so it removes errors logged against this
                // endpoint by any session, not just the one that completed.
                m_KeyBackupService.ClearErrorsLoggedAgainstEndpoint(endpointAddress);
            }
        }

        /// <summary>
        /// A fail message without an error element is only logged; the session state is then left
        /// unchanged. Otherwise the session is marked Failed with message type Fail, and an error
        /// record is written with the endpoint's code and inserts. For example, error code "E1"
        /// with one insert name="drive" value="C:" logs code "E1" with the pair ("drive", "C:").
        /// </summary>
        private void ProcessFailedMessage(XElement root, String sessionGuid, String endpointAddress,
                                          DateTime timestamp, String ns)
        {
            Log.InfoFormat(CultureInfo.InvariantCulture,
                "Received Fail from endpoint with address {1} during key backup session {0}.",
                sessionGuid, endpointAddress);

            // We have errors to log, but first we must extract the error message and
            // error inserts from the message.
            XElement error = root.Element(XName.Get("error", ns));
            if (error == null)
            {
                Log.WarnFormat(CultureInfo.InvariantCulture,
                    "Fail message is missing the 'error' element.");
                return;
            }

            // Unlike the send paths, which use fixed KeyBackupErrorCode values, the code stored
            // here is whatever string the endpoint sent in its code attribute.
            String errorCode = error.Attribute("code", String.Empty);

            // Gather the inserts.
            var inserts =
                from insert in error.Elements(XName.Get("insert", ns))
                select new KeyValuePair<String, String>(
                    insert.Attribute("name", String.Empty),
                    insert.Attribute("value", String.Empty));

            Log.WarnFormat(CultureInfo.InvariantCulture,
                "Endpoint with address {1} has sent a Fail message during key backup session {0}. Details:\n{2}.",
                sessionGuid,
                endpointAddress,
                error.ToString(SaveOptions.DisableFormatting));

            // Close the session (setting the state to error)
            m_KeyBackupService.SaveSessionState(
                sessionGuid, endpointAddress,
                KeyBackupSessionState.Failed,
                KeyBackupMessageType.Fail,
                timestamp);

            // Create the key backup error record.
            m_KeyBackupService.LogErrorAgainstEndpoint(
                sessionGuid, endpointAddress, timestamp,
                errorCode, inserts.ToArray());
        }
    }
}
