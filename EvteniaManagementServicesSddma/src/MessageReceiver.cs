using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Evtenia.Management.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Data.Sddma;
using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Evtenia.Management.Sddma.Dali;
using Evtenia.Management.Security;
using Evtenia.Management.Services.Messaging;
using Evtenia.Management.Utils;
using Spring.Objects.Factory;
using log4net;
using Action = Evtenia.Management.Protocol.Parser.action;

namespace Evtenia.Management.Services.Sddma {
    /// <summary>
    /// This is the server-side client for SDDMA messages.
    /// </summary>
    internal sealed class MessageReceiver : IServerMessageReceiver, IMessageReceiver, IInitializingObject {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public MessageReceiver() : this(true) {
        }

        /// <summary>
        /// Constructor used by unit tests.
        /// </summary>
        /// <param name="extraConstraintChecking">true to enable extra constraint checking.</param>
        public MessageReceiver(bool extraConstraintChecking) {
            // Each message type has its own scribe, all using UTF-8. Calls on them are always made
            // under the shared lock.
            entityEventScribe = new SddmaScribe<EntityEvent>(Encoding.UTF8, extraConstraintChecking);
            statusScribe = new SddmaScribe<status>(Encoding.UTF8, extraConstraintChecking);
            doActionScribe = new SddmaScribe<DoAction>(Encoding.UTF8, extraConstraintChecking);
            // This table is keyed by correlation ID and holds one handler per outstanding request.
            messageCallbacks = new Dictionary<string, DoActionReplyHandler>();
            // The outer key is the identity tag, with an empty tag meaning all servers; the inner
            // key is the observer ticket.
            statusCallbacks = new Dictionary<string, Dictionary<string, StatusHandler>>();
        }

        #region IMessageReceiver Members

        /// <summary>
        /// Event that is fired when a request is made for SDDMA on the endpoint to apply a policy.
        /// </summary>
        public event EventHandler<EndpointMessageEventArgs> OnApplyPolicy;

        /// <summary>
        /// Event that is fired when there is a request for SDDMA on the endpoint to perform an action.
        /// </summary>
        public event EventHandler<EndpointMessageEventArgs> OnDoAction;

        #endregion

        internal ISddmaService Service {
            get;
            set;
        }

        internal IReceiveNewMetadataAvailableEvents NewMetadataAvailableEventHandler {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the monitor that receives all status messages.
        /// </summary>
        /// <value>The catch all status monitor.</value>
        internal IStatusMonitor CatchAllStatusMonitor {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the specially named monitor that updates the server data.
        /// </summary>
        /// <value>The server data monitor.</value>
        internal IServerDataMonitor ServerDataMonitor {
            get;
            set;
        }
        #region IInitializingObject Implementation

        /// <summary>
        /// Receive notification when Spring has set all properties
        /// </summary>
        public void AfterPropertiesSet() {
            // Monitor all status updates.
            CatchAllStatusMonitor.Start(String.Empty);
        }

        #endregion

        #region IMessageReceiver members

        public void StatusChanged(Endpoint endpoint, Stream stream) {
            Contract.Requires(endpoint != null);
            
            // An empty or missing status is ignored without touching the database.
            if (stream == null || stream.Length == 0) {
                log.Debug("Received null status from " + endpoint.Address);
                return;
            }
            log.Debug("Received status from " + endpoint.Address);
            // Lock wait is included in the save phase, so these times can exceed the actual
            // database work.
            long overAllTime = 0;
            Stopwatch statusStopwatch = Stopwatch.StartNew();
            status status = ParseStatusStream(stream);
            log.DebugFormat("Took {0}ms to parse the status message.", statusStopwatch.ElapsedMilliseconds);
            overAllTime += statusStopwatch.ElapsedMilliseconds;
            statusStopwatch.Reset();
            statusStopwatch.Start();
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            IServerRepository serverRepository = Service.CreateServerRepository(unitOfWork);
            Contract.Assert(serverRepository != null);
            IServer server = null;
            bool newServer = false, renamedServer = false;
            try {
                server = serverRepository.GetByEndpointAddress(endpoint.Address);
                Contract.Assert(server != null);
                newServer = false;
                // A server counts as renamed when its current and last host names differ. Renaming
                // reruns the default checks below and ticks the server tree clock.
                renamedServer = !Server.AreSameHostName(server.Name, server.LastName);
            } catch (ObjectNotFoundException) {
                // Hasn't been discovered yet.
                server = new Server(endpoint.Address);
                serverRepository.Add(server);
                newServer = true;
            }
            lock (locker) {
                // Credentials are swapped for tickets before the status is copied into the server
                // object, so the data that gets saved holds tickets only.
                SaveDefaultShareCredentialsAndReplaceWithTickets(status, server, newServer);
                ServerObjectUpdater serverObjectUpdater = new ServerObjectUpdater();
                serverObjectUpdater.UpdateObjectFromData(server, status);
                // The received time is UTC.
                server.Status.ReceivedTime = DateTime.UtcNow;
                // The commit happens before the refresh and the default checks, so the server row
                // exists even if the steps below fail. Repeating them on a later status does no
                // harm.
                unitOfWork.Commit();
                log.DebugFormat("Took {0}ms to save status to DB.", statusStopwatch.ElapsedMilliseconds);
                overAllTime += statusStopwatch.ElapsedMilliseconds;
                if (newServer || renamedServer) {
                    // These parts are necessary to finish discovery. We allow dispatcher
                    // to restart this work if it runs into problems.
                    // We commit first before refreshing to ensure to have a record in the 
                    // database and to move past any crash that we might encounter.
                    // This method is idempotent in the sense that a crash between the 
                    // commit and the save will cause no trouble.
                    statusStopwatch.Reset();
                    statusStopwatch.Start();
                    // The refreshed instance comes from a separate unit of work that is discarded
                    // straight away. Later steps use this fresh copy, not the entity from the
                    // committed unit of work.
                    server = RefreshServer(server);
                    Service.EnsureServerHasPredefinedLocations(server);
                    Service.EnsureServerHasPolicies(server);
                    log.DebugFormat(
                        "Took {0}ms to ensure the {1} server has defaults.",
                        statusStopwatch.ElapsedMilliseconds,
                        newServer ? "new" : "renamed");
                    overAllTime += statusStopwatch.ElapsedMilliseconds;
                }
                if (renamedServer) {
                    // A rename changes how the server appears in the tree, so the tree clock is
                    // ticked as well.
                    Service.ClockTicker.Tick(ClockName.ServerTreeChanged);
                }
                // The server data monitor gets the refreshed instance when defaults were ensured.
                ServerDataMonitor.UpdateData(server);

                statusStopwatch.Reset();
                statusStopwatch.Start();
                // ToList takes snapshots of both levels. The lock is re-entrant on the same
                // thread, so a handler that unregisters itself does not break the enumeration.
                statusCallbacks.Where(delegate(KeyValuePair<string, Dictionary<string, StatusHandler>> pair) {
                            return pair.Key == server.IdentityTag;
                        }).ToList().ForEach(delegate(KeyValuePair<string, Dictionary<string, StatusHandler>> match) {
                                                match.Value.ToList().ForEach(delegate(KeyValuePair<string, StatusHandler> pair) {
                                                                                 pair.Value.Invoke(pair.Key, server,
                                                                                                   status);
                                                                             });
                                            });
                // This indexer throws KeyNotFoundException unless a catch-all observer is
                // registered under the empty tag. A server whose IdentityTag is itself empty also
                // matched the loop above, so the catch-all handler runs twice for it.
                statusCallbacks[String.Empty][CatchAllTicket].Invoke(
                    CatchAllTicket,
                    server,
                    status);
                log.DebugFormat(
                    "Took {0}ms to further process the status message.", statusStopwatch.ElapsedMilliseconds);
                overAllTime += statusStopwatch.ElapsedMilliseconds;
            }
            log.DebugFormat("Took {0}ms in total to handle status.", overAllTime);
        }

        /// <summary>
        /// Replace the status message's credentials for the default share with 
        /// secret store tickets. If the credentials cannot be found refuse to
        /// proceed.
        /// </summary>
        /// <param name="status">the message that was parsed.</param>
        /// <param name="server">the server the message was sent from.</param>
        /// <param name="newServer">true if the server object was created by receiving a new status message.</param>
        /// <exception cref="GeneralException">Thrown if the default share credentials are missing or inconsistent.</exception>
        private static void SaveDefaultShareCredentialsAndReplaceWithTickets(
            status status, IServer server, bool newServer) {
            Contract.Requires(status != null, "status cannot be null");
            Contract.Requires(server != null, "server cannot be null.");
            // This method only used to apply to endpoint events that contain default share credentials but
            // older clients expose this information under update-manager statuses as well and
            // this is returned as part of every status message. Location discovery will send enquire data.  
            // There can be changes from either endpoint. Antivirus does not depend on this so we retain older 
            // behaviour for that. We need sddmaMetadata here for this and non-sddma status does not have this.
            UpdateManagerStatus updateManager = status.Item as UpdateManagerStatus;
            // Statuses that are not update-manager statuses carry no default share, so they pass
            // through unchanged.
            if (updateManager == null) {
                log.Warn("SUM status not found.");
                return;
            }
            Contract.Assert(updateManager != null);
            ISecretStore secretStore = new RegistrySecretStore();
            string ticket = server.DefaultShareCredentials.Password;
            string user = server.DefaultShareCredentials.UserName;
            // A new server must report its credentials or the whole status is rejected by the
            // exception below. An existing server falls back to the credentials already on record.
            if (updateManager.defaultShare == null || String.IsNullOrEmpty(updateManager.defaultShare.user)) {
                // This set of credentials should have been sent in the status messages
                if (newServer) {
                    string error = string.Format(
                        "The status message from the newly discovered server {0} is missing the default share credentials.",
                        server.IdentityTag);
                    log.Error(error);
                    throw new GeneralException(error);
                }
                log.WarnFormat(
                    "Got a status message from the existing server {0} without the default share credentials. Injecting these now.",
                    server.IdentityTag);
                // Both checks below only log; injection goes ahead only when the ticket is
                // non-empty and resolves to a non-empty secret. If it does not, the message is
                // left without default share credentials.
                if (String.IsNullOrEmpty(user)) {
                    log.ErrorFormat(
                        "Injection failed. The username to access the default share of the existing server {0} is unexpectedly empty.",
                        server.IdentityTag);
                }
                if (String.IsNullOrEmpty(ticket)) {
                    log.ErrorFormat(
                        "Injection failed. The secret store ticket for the password to access the default share of the existing server {0} is unexpectedly empty.",
                        server.IdentityTag);
                } else if (String.IsNullOrEmpty(secretStore.RetrieveSecret(ticket))) {
                    log.ErrorFormat(
                        "Injection failed. The default share password for the existing server {0} is empty or cannot be located in the secret store. The ticket {1} may be invalid.",
                        server.IdentityTag, ticket);
                } else {
                    updateManager.defaultShare = new DefaultShare();
                    updateManager.defaultShare.user = user;
                    updateManager.defaultShare.password = ticket;
                    log.DebugFormat(
                        "Injected the default share credentials of the existing server {0} into its status message. Username {1}, ticket {2}.",
                        server.IdentityTag, user, ticket);
                }
                return;
            }
            Contract.Assert(!String.IsNullOrEmpty(updateManager.defaultShare.user));
            log.DebugFormat(
                "Processing default share credentials for {0} server {1}.",
                newServer ? "new" : "existing",
                server.IdentityTag);
            // The secret store receives the Base64 of the UTF-8 password bytes, not the plain
            // text; a missing password is stored as the Base64 of an empty string. For example, a
            // password of "ab" is stored as "YWI=".
            string secret = Convert.ToBase64String(Encoding.UTF8.GetBytes(updateManager.defaultShare.password ?? String.Empty));
            bool add = true;
            if (!newServer) {
                if (String.IsNullOrEmpty(user)) {
                    log.WarnFormat(
                        "The username to access the default share of the existing server is invalid..",
                        server.IdentityTag);
                } else if (user != updateManager.defaultShare.user) {
                    log.WarnFormat(
                        "The username to access the default share of the existing server {0} has changed from {1} to {2}.",
                        server.IdentityTag, user, updateManager.defaultShare.user);
                } else if (String.IsNullOrEmpty(ticket)) {
                    log.WarnFormat(
                        "The secret store ticket for the default share password for the existing server {0} is unexpectedly empty.",
                        server.IdentityTag);
                } else {
                    string currentPassword = secretStore.RetrieveSecret(ticket);
                    if (String.IsNullOrEmpty(currentPassword)) {
                        log.WarnFormat(
                            "The default share password for the existing server {0} is empty or cannot be located in the secret store. The ticket {1} may be invalid.",
                            server.IdentityTag, ticket);
                    } else {
                        if (currentPassword == updateManager.defaultShare.password) {
                            // Nothing to do
                            log.DebugFormat(
                                "The credentials to access the default share of the existing server {0} have not changed. Nothing to do.",
                                server.IdentityTag);
                            // Even when nothing changed, the password in the message is replaced
                            // with the existing ticket, so the status saved to the database never
                            // carries the plain password.
                            updateManager.defaultShare.password = ticket;
                            return;
                        }
                        log.WarnFormat(
                            "The password to access the default share of the existing server {0} has changed.",
                            server.IdentityTag);
                        // A known user with a valid ticket whose password differs is updated in
                        // place under the same ticket. Every other path for an existing server
                        // falls through to adding a new secret.
                        add = false;
                    }
                }
            }
            if (add) {
                if (!newServer) {
                    log.WarnFormat(
                        "Adding new default share credentials for server {0} instead of updating the existing ones.",
                        server.IdentityTag);
                }
                // AddSecret issues a new ticket, which replaces the server's old one from here on.
                // The old ticket is not updated.
                ticket = secretStore.AddSecret(secret, false);
            } else {
                secretStore.UpdateSecret(ticket, secret, false);
            }
            // The message's password is swapped for the ticket only when reading the ticket back
            // returns the password the message carried. Otherwise the message keeps the value it
            // arrived with, and only an error is logged.
            if (secretStore.RetrieveSecret(ticket) != updateManager.defaultShare.password) {
                log.ErrorFormat(
                    "Unable to {0} the default share password of server {1}. Ticket {2} is invalid.",
                    add ? "add" : "update", server.IdentityTag, ticket);
            } else {
                updateManager.defaultShare.password = ticket;
                log.DebugFormat(
                    "{0} the default share password of the server {1} to the secret store. Ticket is {2}.",
                    add ? "Added" : "Updated", server.IdentityTag, ticket);
            }
        }

        /// <summary>
        /// Set the isActivityInProgress property of an <seealso cref="IServer"/> instance 
        /// with the specified endpoint address.
        /// </summary>
        /// <param name="endpointAddress">The endpoint address of the server to be updated.</param>
        /// <param name="activityIndicator">The activity indicator.</param>
        private void SetActivityIndicator(string endpointAddress, ActivityIndicator activityIndicator) {
            Contract.Requires(!String.IsNullOrEmpty(endpointAddress));
            Contract.Assert(Service != null);
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            IDaoFactory daoFactory = new DaoFactory(unitOfWork.DatabaseSessionHolder.PersistSession);
            IServerDao serverDao = daoFactory.ServerDao;
            Contract.Assert(serverDao != null);
            // The indicator is stored as its integer enum value.
            serverDao.SetActivityIndicatorValue(endpointAddress, (int)activityIndicator);
            log.InfoFormat("Set activity indicator to {0} for the server with endpoint address {1}.",
                activityIndicator.ToString("G"),
                endpointAddress);
            unitOfWork.Commit();
            // The clock ticks only after the commit, so anything watching it reads the new value.
            Service.ClockTicker.Tick(ClockName.ServerDataChanged);
        }

        /// <summary>
        /// Pass <see cref="NewMetadataAvailable"/> event to the Metadata monitor.
        /// </summary>
        /// <param name="newMetadataAvailable">The new metadata available event.</param>
        /// <param name="endpoint">The endpoint of the event sender.</param>
        private bool HandleNewMetadataAvailableEvent(NewMetadataAvailable newMetadataAvailable,
                                                     Endpoint endpoint) {
            Contract.Requires(endpoint != null);
            if (newMetadataAvailable == null)
                return false;
            // A metadata event is handed on without any database work in this class.
            NewMetadataAvailableEventHandler.Handle(newMetadataAvailable, endpoint);
            return true;
        }

        /// <summary>
        /// Set the IsActivityInProgress of <see cref="IServer"/> based on <see cref="UpdateStatus"/> event value.
        /// </summary>
        /// <param name="updateStatus">The update status event.</param>
        /// <param name="endpoint">The endpoint of the event sender.</param>
        private bool HandleUpdateStatusEvent(UpdateStatus updateStatus, Endpoint endpoint) {
            Contract.Requires(endpoint != null);
            if (updateStatus == null)
                return false;
            // The indicator only moves between in progress and no activity.
            SetActivityIndicator(endpoint.Address, updateStatus.isUpdating
                                                       ? ActivityIndicator.Updating
                                                       : ActivityIndicator.Idle);
            return true;
        }

        public void EventReceived(Endpoint endpoint, Stream eventDetails) {
            Contract.Requires(endpoint != null);
            log.Debug("Received Event from " + endpoint.Address);
            if (eventDetails == null || eventDetails.Length == 0) {
                log.Info("Event from " + endpoint.Address + " has null details");
                return;
            }
            EntityEvent entityEvent;
            try {
                lock (locker) {
                    entityEvent = entityEventScribe.FromXml(eventDetails);
                }
            } catch (InvalidOperationException e) {
                // Malformed XML surfaces as GeneralException with the parser error as its inner
                // exception.
                throw new GeneralException("Unexpected/malformed entity event message received.", e);
            }

            Contract.Assert(entityEvent != null);
            // The handlers are tried in order and the first that returns true wins. Each one
            // returns false when the item is not its type.
            if (HandleReply(entityEvent.Item as Reply) ||
                HandleNewMetadataAvailableEvent(entityEvent.Item as NewMetadataAvailable, endpoint) ||
                HandleUpdateStatusEvent(entityEvent.Item as UpdateStatus, endpoint)) {
                log.Debug(string.Format("Handled entity event message {0}", entityEvent.Item.ToString()));
            } else {
                log.Warn(string.Format(
                             "Unexpected type in entity event message {0}",
                             entityEvent.Item.ToString()));
            }
        }

        public string RegisterStatusObserver(string identityTag, StatusHandler callback) {
            Contract.Requires(identityTag != null, "identityTag cannot be null.");
            Contract.Requires(callback != null);
            // Registering with an empty identity tag always yields the fixed catch-all ticket, so
            // a second catch-all registration makes Dictionary.Add throw on the duplicate key.
            string ticket = identityTag.Length == 0 ? CatchAllTicket : Guid.NewGuid().ToString();
            lock (locker) {
                if (!statusCallbacks.ContainsKey(identityTag)) {
                    statusCallbacks.Add(identityTag, new Dictionary<string, StatusHandler>());
                }
                statusCallbacks[identityTag].Add(ticket, callback);
            }
            return ticket;
        }

        public void UnregisterStatusObserver(string identityTag, string ticket) {
            Contract.Requires(identityTag != null, "identityTag cannot be null.");
            Contract.Requires(!String.IsNullOrEmpty(ticket));
            lock (locker) {
                // These preconditions are checked inside the lock, so no other thread can change
                // the table between the check and the removal.
                Contract.Requires(statusCallbacks.ContainsKey(identityTag));
                Contract.Requires(statusCallbacks[identityTag].ContainsKey(ticket));
                statusCallbacks[identityTag].Remove(ticket);
                // An identity tag with no observers left is removed entirely, so the status
                // dispatch never scans empty entries.
                if (statusCallbacks[identityTag].Count == 0) {
                    statusCallbacks.Remove(identityTag);
                }
            }
        }

        public void SendPolicy(Endpoint endpoint, PolicyType policyType) {
            Contract.Assert(endpoint != null);
            EndpointMessageEventArgs e = new EndpointMessageEventArgs();
            EndpointData endpointData = new EndpointData();
            // The policy travels as the 4 bytes of the enum's int value in the machine's byte
            // order. For example, a value of 2 becomes 02 00 00 00 on a little-endian host.
            endpointData.Data = new MemoryStream(BitConverter.GetBytes((int)policyType));
            endpointData.Endpoint = endpoint;
            e.Items.Add(endpointData);
            OnApplyPolicy(this, e);
        }

        public string SendRequest(Endpoint endpoint, Request message, DoActionReplyHandler callback) {
            Contract.Requires(endpoint != null);
            Contract.Requires(message != null);
            // The returned ticket doubles as the correlation ID that a reply must echo back to
            // reach the callback.
            string ticket = Guid.NewGuid().ToString();
            message.action = new Action();
            message.action.correlationID = ticket;
            // Without a callback, nothing is recorded, and a reply carrying this ticket is not
            // treated as handled.
            if (callback != null) {
                lock (locker) {
                    messageCallbacks.Add(ticket, callback);
                }
            }
            SendMessage(endpoint, message);
            return ticket;
        }
        #endregion

        #region Private Members

        private void SendMessage(Endpoint endpoint, Request message) {
            Contract.Requires(endpoint != null);
            Contract.Requires(message != null);
            EndpointData ed = new EndpointData();
            ed.Endpoint = endpoint;
            try {
                DoAction doAction = null;
                lock (locker) {
                    doAction = new DoAction();
                    doAction.Item = message;
                    string retValue = doActionScribe.ToXml(doAction);
                    string preamble =
                        doActionScribe.Encoding.GetString(doActionScribe.Encoding.GetPreamble());
                    // UTF-8's byte order mark decodes to the single character U+FEFF. It is
                    // stripped so the bytes sent start directly with the XML.
                    if (retValue.StartsWith(preamble)) {
                        retValue = retValue.Substring(preamble.Length);
                    }
                    ed.Data = new MemoryStream(doActionScribe.Encoding.GetBytes(retValue));
                }
            } catch (InvalidOperationException e) {
                // On a serialization failure, the request is logged and dropped, and no DoAction
                // event is raised.
                log.Error(string.Format(
                              "Error converting message of type {0} to XML.", message.action.GetType()), e);
                return;
            }
            EndpointMessageEventArgs e1 = new EndpointMessageEventArgs();
            e1.Items.Add(ed);
            OnDoAction.Invoke(this, e1);
        }

        private bool HandleReply(Reply reply) {
            if (reply == null || reply.actionReply == null)
                return false;
            string ticket = reply.actionReply.correlationID;
            DoActionReplyHandler messageCallback = null;
            // The handler is looked up and removed under the lock, so each correlation ID is
            // answered at most once. The handler itself then runs outside the lock.
            lock (locker) {
                // A reply with an unknown correlation ID returns false, so EventReceived goes on
                // to try the other handlers.
                if (!messageCallbacks.ContainsKey(ticket))
                    return false;
                messageCallback = messageCallbacks[ticket];
                messageCallbacks.Remove(ticket);
            }
            Contract.Assert(messageCallback != null);
            return messageCallback(ticket, reply);
        }

        /// <summary>
        /// Parse the status message from the specified stream and return an object that
        /// represents the data that is contained.
        /// </summary>
        /// <param name="stream">The stream that contains the XML representation of the status message.</param>
        /// <returns>An instance of the <see cref="status"/> class which represents the status of the endpoint that the message was
        /// received from.</returns>
        /// <exception cref="GeneralException">If there are any errors converting the message.</exception>
        private status ParseStatusStream(Stream stream) {
            Contract.Requires(stream != null, "stream cannot be null.");
            // The position is saved so a failed parse can rewind and log the raw XML. This needs a
            // seekable stream, which the Length check in StatusChanged already assumes.
            long currentPosition = stream.Position;
            status status = null;
            try {
                lock (locker) {
                    status = statusScribe.FromXml(stream);
                }
            } catch (InvalidOperationException ex) {
                // Dump the XML
                stream.Seek(currentPosition, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(stream);
                string xml = reader.ReadToEnd();
                log.Error("InvalidOperationException parsing status XML\n" + xml);
                throw new GeneralException("Error parsing status XML", ex);
            }
            // A successful parse never yields null, because failures throw above.
            Contract.Ensures(status != null);
            return status;
        }

        /// <summary>
        /// Refresh the server in its own unit of work.
        /// </summary>
        /// <param name="server">The server to be refreshed.</param>
        /// <returns>A new server instance.</returns>
        private IServer RefreshServer(IServer server) {
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            IServerRepository serverRepository = Service.CreateServerRepository(unitOfWork);
            Contract.Assert(serverRepository != null);
            IServer returnedServer = serverRepository.GetByIdentityTag(server.IdentityTag);
            Contract.Assert(returnedServer != null);
            unitOfWork.Discard();
            return returnedServer;
        }
        #endregion

        #region Private Fields

        #region Logging
        /// <summary>
        /// The logger for this class.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(MessageReceiver));
        #endregion Logging

        /// <summary>
        /// The ticket under which the catch all status monitor is registered.
        /// </summary>
        private const string CatchAllTicket = "{61469E79-AFF5-495c-964D-8A78EDE5F604}";

        /// <summary>
        /// The lock is static and shared by all instances. It serializes the scribes, both callback
        /// tables and the whole save-and-notify phase of StatusChanged.
        /// </summary>
        private static Object locker = new Object();
        private SddmaScribe<EntityEvent> entityEventScribe;
        private SddmaScribe<status> statusScribe;
        private SddmaScribe<DoAction> doActionScribe;
        private Dictionary<String, DoActionReplyHandler> messageCallbacks;
        private Dictionary<string, Dictionary<string, StatusHandler>> statusCallbacks;
        #endregion
    }
}
