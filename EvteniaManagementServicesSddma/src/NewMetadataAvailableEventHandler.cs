/*
 * Reacts to new-metadata-available indicators from the authoritative server. It records the
 * received timestamp and signatures, stores the timestamp and any license string, reloads the
 * saved signatures from the settings registry, and asks each synchroniser whose signature changed
 * to fetch fresh data. Spring injects the services and the two synchronisers, which
 * AfterPropertiesSet appends to the list. Handle, ClearMetadata, InitiateMetadataExchange and
 * LastReceivedTime each run under one lock, because they share the received and saved signature
 * maps and timestamps. A license string that differs, ignoring case, from a non-empty stored value
 * raises a stored alert and an email.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using log4net;
using Spring.Objects.Factory;
using Evtenia.Management.Collections;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Notifications;
using Evtenia.Management.Sddma;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Common;
using Evtenia.Management.Services;
using Error = Evtenia.Management.Notifications.Error;
using Exception = System.Exception;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Receives New metadata available indicator messages.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate",
                    Justification = "Must match naming specified by Spring.Net IoC container")]
    internal sealed class NewMetadataAvailableEventHandler : IReceiveNewMetadataAvailableEvents, IManageWarehouseMetadata, IInitializingObject
    {
        /// <summary>
        /// Used only to find the local server for the license-changed alert; NotificationsService,
        /// TranslationService and EmailAlertSender below likewise serve only that alert path.
        /// </summary>
        internal ISddmaService Service { get; set; }

        internal Evtenia.Management.Notifications.INotificationsService NotificationsService { get; set; }
        internal ITranslationService TranslationService { get; set; }
        internal IEmailAlertSender EmailAlertSender { get; set; }

        /// <summary>
        /// These two synchronisers are appended to the list in AfterPropertiesSet; the selector
        /// decides which server counts as authoritative for Handle and InitiateMetadataExchange.
        /// </summary>
        internal WarehouseAttributesSynchroniser WarehouseAttributesSynchroniser { get; set; }
        internal ProductReleasesSynchroniser ProductReleasesSynchroniser { get; set; }
        internal IAuthoritativeServerSelector AuthoritativeServerSelector { get; set; }        
        /// <summary>
        /// Backs both the MetadataSignatures registry read by LoadSignatures and the customer
        /// settings registry where the license string is kept.
        /// </summary>
        internal ISettingsRegistryService SettingsRegistryService { get; set; }

        private static ILog log = LogManager.GetLogger(typeof(NewMetadataAvailableEventHandler));
        /// <summary>
        /// Name of the settings registry that holds the license string under the key LicenseString.
        /// </summary>
        private static string CustomerSettingsDataName = "CustomerSettings";
        /// <summary>
        /// Key in the MetadataSignatures registry that stores the timestamp; LoadSignatures reads
        /// every other key there as a MetadataType name.
        /// </summary>
        private static string LastReceivedTimestampKey = "LastReceivedTimestamp";

        /// <summary>
        /// Handle, LastReceivedTime, InitiateMetadataExchange and ClearMetadata lock on this
        /// object, so each excludes the others.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="NewMetadataAvailableEventHandler"/> class.
        /// </summary>
        public NewMetadataAvailableEventHandler()
        {
            // Received and saved state start empty with DateTime.MinValue, so until the first
            // indicator IsUpdateRequired returns false for lack of a received signature.
            synchronisers            = new List<IMetadataSynchroniser>();
            receivedSignatures       = new Dictionary<MetadataType, string>();
            receivedTimeStamp        = DateTime.MinValue;
            savedSignatures          = new Dictionary<MetadataType, string>();
            savedTimeStamp           = DateTime.MinValue;
        }

        /// <summary>
        /// Register a synchroniser that must be notified when a new metadata available indicator is received with a
        /// signature value for its <see cref="MetadataType"/>.
        /// </summary>
        /// <param name="synchroniser">
        /// The synchroniser that must respond to new metadata available indicator messages.
        /// </param>
        public void RegisterSynchroniser(IMetadataSynchroniser synchroniser)
        {
            // Adds with no duplicate check, so registering the same synchroniser twice makes it
            // get each request twice.
            Contract.Requires(synchroniser != null);

            synchronisers.Add(synchroniser);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller that adds to it goes around
        /// RegisterSynchroniser and the lock.
        /// </summary>
        public System.Collections.Generic.IList<IMetadataSynchroniser> MetadataSynchronisers
        {
            get
            {
                Contract.Ensures(this.synchronisers != null);
                return this.synchronisers;
            }
        }

        private List<IMetadataSynchroniser> synchronisers;

        /// <summary>
        /// Builds a new Endpoint from the selected server's address on each read; null means no
        /// authoritative server is known, which Handle and InitiateMetadataExchange treat
        /// differently.
        /// </summary>
        private Endpoint AuthoritativeServerEndpoint
        {
            get
            {
                Contract.Assert(AuthoritativeServerSelector != null);
                IServer server = AuthoritativeServerSelector.GetServer();
                return (server == null) ? null : new Endpoint(server.EndpointAddress);
            }
        }

        /// <summary>
        /// Loads metadata signatures from the database into saved variables.
        /// </summary>
        /// <remarks>
        /// One wouldn't normally load from the database except when initialising
        /// to the last known state of the management node, however we could not
        /// get the received metadata signatures elements to build up by deserialization,
        /// instead they start empty which overwrites the timestamp and signature
        /// keys so that the MNS restarts to recover metadata each time.
        /// This eliminates that (minor) problem and still saves us from saving the
        /// down each time a signature is received.
        /// </remarks>
        private void LoadSignatures()
        {
            // The unit of work is opened only to read and is discarded afterwards, so nothing is
            // written back.
            Contract.Assert(SettingsRegistryService != null);
            IUnitOfWork unitOfWork = SettingsRegistryService.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            ISettingsRegistryRepository repository = SettingsRegistryService.CreateSettingsRegistryRepository(unitOfWork);
            ISettingsRegistry registry = repository.GetByName("MetadataSignatures");
            Contract.Assert(registry != null);
            unitOfWork.Discard();
            // Saved state is reset before the loop, so a stored timestamp that fails to parse
            // leaves it at DateTime.MinValue, and a type absent from the registry no longer has a
            // saved signature.
            savedTimeStamp = DateTime.MinValue;
            savedSignatures.Clear();
            foreach (string key in registry.Dictionary.Keys)
            {
                string value = registry.Dictionary.ItemAt(key);
                if (key == LastReceivedTimestampKey)
                {
                    try
                    {
                        savedTimeStamp = DateTime.Parse(value);
                    }
                    catch (FormatException exception)
                    {
                        NewMetadataAvailableEventHandler.log.Warn(string.Format("Could not parse {0} as DateTime.", value), exception);
                    }
                }
                else
                {
                    MetadataType metadataType;
                    try
                    {
                        // Enum.Parse with this overload is case-sensitive; a key that names no
                        // MetadataType member is logged and skipped rather than stopping the load.
                        metadataType = (MetadataType)Enum.Parse(typeof(MetadataType), key);
                    }
                    catch (ArgumentException e)
                    {
                        NewMetadataAvailableEventHandler.log.Warn(string.Format("Could not parse {0} as a MetaDataType value.", key), e);
                        continue;
                    }
                    savedSignatures[metadataType] = value;
                }
            }
        }

        /// <summary>
        /// Writes the received timestamp into MetadataSignatures and, for a license entry among the
        /// received signatures, the trimmed license text into customer settings, all in one unit of
        /// work; received signatures of other types are not written here.
        /// </summary>
        private void SaveTimestampAndLicenseString()
        {
            Contract.Assert(SettingsRegistryService != null);

            IUnitOfWork unitOfWork = SettingsRegistryService.CreateUnitOfWork();
            ISettingsRegistryRepository repository = SettingsRegistryService.CreateSettingsRegistryRepository(unitOfWork);

            ISettingsRegistry registryMetadata = repository.GetByName("MetadataSignatures");
            Contract.Assert(registryMetadata != null);

            ISettingsRegistry registryCustomer = repository.GetByName(CustomerSettingsDataName);
            Contract.Assert(registryCustomer != null);

            registryMetadata.Dictionary.SetAt(LastReceivedTimestampKey, this.receivedTimeStamp.ToString());

            foreach (MetadataType type in receivedSignatures.Keys)
            {
                string value = receivedSignatures[type];
                // Only the license type is stored; its signature value is the license description
                // text.
                if (type == MetadataType.license)
                {
                    const string key = "LicenseString";
                    value = value.Trim();

                    // An empty or whitespace-only description is logged and skipped, leaving the
                    // stored license unchanged.
                    if (value.Length <= 0)
                    {
                        log.Warn("License description is an empty string, license description was not stored.");
                        continue;
                    }

                    string oldLicenseValue = registryCustomer.Dictionary.ItemAt(key);
                    // The alert fires only when an earlier non-empty license exists and differs
                    // ignoring case: stored "Gold" against received " gold " trims to "gold" and
                    // raises nothing, while a first-time license is stored without an alert.
                    if ((oldLicenseValue != null) && (oldLicenseValue.Length > 0) && (oldLicenseValue.ToLower() != value.ToLower()))
                    {
                        RaiseLicenseChangedAlert(value, oldLicenseValue);
                    }

                    registryCustomer.Dictionary.SetAt(key, value);
                }
            }

            // Nothing is committed if an exception escapes before this point; savedTimeStamp is
            // updated only after the commit returns.
            unitOfWork.Commit();
            this.savedTimeStamp = this.receivedTimeStamp;
        }

        /// <summary>
        /// Looks up the local server in a Sddma unit of work and discards it, then stores an error
        /// notification in a separate notifications unit of work, and finally sends an email. Any
        /// exception on the way is logged and swallowed, so a failed alert does not abort the
        /// caller's save of the license string.
        /// </summary>
        private void RaiseLicenseChangedAlert(string newLicenseValue, string oldLicenseValue)
        {
            log.Info("About to raise license has changed notifications");

            try
            {
                Contract.Assert(!string.IsNullOrEmpty(newLicenseValue));
                IUnitOfWork unitOfWork = this.Service.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null, "Could not create unit of work.");

                IServerRepository serverRepository = this.Service.CreateServerRepository(unitOfWork);
                Contract.Assert(serverRepository != null, "Could not create server repository.");

                IServer localServer = serverRepository.GetLocalServer();
                unitOfWork.Discard();

                unitOfWork = this.NotificationsService.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null, "Could not create unit of work.");

                IErrorRepository repository = this.NotificationsService.CreateErrorRepository(unitOfWork);
                Contract.Assert(repository != null, "Could not create error repository");

                var message = LicenseChangedMessage.LicenseDescriptionHasChanged;

                ITranslatable translatable = new TranslatableEntity(message.ToString(), "LicenseChange");
                translatable.Inserts.Add("FromLicense", oldLicenseValue);
                translatable.Inserts.Add("ToLicense", newLicenseValue);
                // The error is tied to the local server's endpoint id, with code SDDMALERT, the
                // translatable group, the current UTC time and the numeric value of the message
                // enum; the FromLicense and ToLicense inserts carry the old and new text.
                IError error = new Error(localServer.EndpointId, "SDDMALERT", translatable.Group, DateTime.UtcNow, string.Empty, (int)message, translatable, true);
                repository.Add(error);
                unitOfWork.Commit();

                log.InfoFormat("Raised alert: {0} {1}", translatable.Token, translatable.Inserts.ItemAt("body"));

                // The email goes out only after the notification commit succeeds; an exception
                // before this line skips it.
                this.SendEmail(message, newLicenseValue, oldLicenseValue);
            }
            catch (Exception ex)
            {
                log.Error("Caught exception while raising notifications. Suppressing.", ex);
            }
        }

        /// <summary>
        /// Translates the email body template and fills {0} with the old license and {1} with the
        /// new one under the invariant culture; for example a template "from {0} to {1}" with old
        /// "A" and new "B" gives "from A to B".
        /// </summary>
        private void SendEmail(LicenseChangedMessage message, string newLicenseValue, string oldLicenseValue)
        {
            const string LicenseHasChangedAlert = "LicenseHasChanged";
            IStringDictionary args = new StringDictionary();
            args.Add("1", string.Empty);
            var translation = this.TranslationService.Translate("EmailBodyLicenseHasChanged", "LicenseChange", null);
            args.Add("body", string.Format(CultureInfo.InvariantCulture, translation, new object[] { oldLicenseValue, newLicenseValue }));
            // Initialize is called on every send, immediately before SendAlert.
            this.EmailAlertSender.Initialize();
            this.EmailAlertSender.SendAlert(LicenseHasChangedAlert, args);
            log.InfoFormat("Sent email: {0}", LicenseHasChangedAlert);
        }

        /// <summary>
        /// Decide whether an update is required by comparing the saved with the received signature
        /// for the given <see cref="MetadataType"/>.
        /// </summary>
        /// <param name="metadataType">
        /// The <see cref="MetadataType"/> that identifies the signature types to compare.
        /// </param>
        /// <returns>
        /// Return <c>true</c> if the received signature is not empty and does not match the saved signature
        /// otherwise return <c>false</c>.
        /// </returns>
        private bool IsUpdateRequired(MetadataType metadataType)
        {
            // Returns false when no non-empty signature was received for the type, so a missing or
            // empty entry never triggers a request.
            if (!receivedSignatures.ContainsKey(metadataType) ||
                string.IsNullOrEmpty(receivedSignatures[metadataType])
               )
            {
                return false;
            }

            // A non-empty received signature with no saved one counts as a change.
            if (!savedSignatures.ContainsKey(metadataType) ||
                string.IsNullOrEmpty(savedSignatures[metadataType])
               )
            {
                return true;
            }
            
            // Comparison ignores case under the invariant culture: received "AB12" against saved
            // "ab12" gives false, and against "ab13" gives true.
            return (string.Compare(receivedSignatures[metadataType], savedSignatures[metadataType], true, CultureInfo.InvariantCulture) != 0);
        }

        /// <summary>
        /// Process a new metadata available indicator packet.
        /// </summary>
        /// <param name="indicator">Indicator packet to handle.</param>
        private void ProcessIndicator(NewMetadataAvailable indicator)
        {
            Contract.Requires(indicator != null);
            
            this.receivedTimeStamp = DateTime.UtcNow;

            // The indicator's own timestamp, not the local clock, is what gets stored.
            this.receivedTimeStamp = indicator.timestamp;
            // Clearing first means a type absent from this indicator loses its received signature,
            // so IsUpdateRequired returns false for it; if a type appears twice, the later value
            // wins.
            this.receivedSignatures.Clear();
            if (indicator.signature != null)
            {
                foreach (MetadataSignature signature in indicator.signature)
                {
                    receivedSignatures[signature.type] = signature.value;
                }
            }
        }

        #region IReceiveNewMetadataAvailableEvents Members

        /// <summary>
        /// Triggered when an interested LSM node should respond to
        /// a new metadata available indication message.
        /// </summary>
        /// <param name="indicator">
        /// The new metadata available indicator detail.
        /// </param>
        /// <param name="endpoint">
        /// The endpoint that sent the indicator message.
        /// </param>
        public void Handle(NewMetadataAvailable indicator, Endpoint endpoint)
        {
            // Only handle one message at a time since the signature test
            // and the subsequent transfer request need to be executed
            // consecutively without, for instance, receiving a new metadata
            // available message in between.
            lock (locker)
            {
                Contract.Requires(indicator != null);
                Contract.Requires(endpoint != null);
                Contract.Requires(!string.IsNullOrEmpty(endpoint.Address));
                // Read once under the lock, so the sender check and every request below use the
                // same endpoint.
                Endpoint authoritativeServerEndpoint = AuthoritativeServerEndpoint;

                if (authoritativeServerEndpoint == null)
                {
                    log.WarnFormat("No authoritative server is present so assuming we should get data from the one that sent the NewMetadataAvailable message {0}.", endpoint.Address);
                    // With no authoritative server known, the sender of the message is used as the
                    // source; otherwise only a sender whose address matches is handled.
                    authoritativeServerEndpoint = endpoint;
                }
                else if (endpoint.Address != authoritativeServerEndpoint.Address)
                {
                    log.WarnFormat("Not handling NewMetadataAvailable message from {0} as it is not the authoritative server endpoint ({1}).", endpoint.Address, authoritativeServerEndpoint.Address);
                    // The addresses are compared with exact, case-sensitive string equality.
                    return;
                }

                // The received state must be set before it is saved, and the saved signatures are
                // reloaded after the save, so the comparison below uses what the registry now
                // holds.
                ProcessIndicator(indicator);
                SaveTimestampAndLicenseString();
                LoadSignatures();

                // Compare received and saved signatures and send update
                // request if they differ. 
                foreach (var metadataSync in this.synchronisers)
                {
                    Contract.Assert(metadataSync != null);

                    // Each synchroniser is checked for its own MetadataType, and its SendRequest
                    // gets the new signature.
                    if (this.IsUpdateRequired(metadataSync.MetadataType))
                    {
                        string newSignature = receivedSignatures[metadataSync.MetadataType];
                        Contract.Assert(!string.IsNullOrEmpty(newSignature));
                        Contract.Assert(authoritativeServerEndpoint != null);
                        try
                        {
                            metadataSync.SendRequest(authoritativeServerEndpoint, newSignature);
                        }
                        catch (SECException exception)
                        {
                            // An SECException from one synchroniser is logged and the loop goes
                            // on, so the other types still get their requests; other exception
                            // types propagate out of Handle.
                            log.WarnFormat(
                                "Failed to send metadata request for type {0} to endpoint {1}, having received new signature {2}. Caught exception:\n{3}",
                                metadataSync.MetadataType.ToString("G"),
                                authoritativeServerEndpoint.Address,
                                newSignature,
                                exception);
                        }
                    }
                }
            }
        }

        #endregion

        #region IManageWarehouseMetadata Members

        /// <summary>
        /// Returns the earliest LastReceivedTime among the synchronisers, so the metadata counts as
        /// only as fresh as its oldest type.
        /// </summary>
        public DateTime LastReceivedTime
        {
            get
            {
                Contract.Requires(this.synchronisers.Count > 0);

                lock (locker)
                {
                    // Starts at DateTime.MaxValue and keeps the minimum: with times 10:00 and
                    // 09:00 the result is 09:00, and with an empty list MaxValue is left.
                    DateTime time = DateTime.MaxValue;
                    foreach (IMetadataSynchroniser metadataSynchroniser in this.synchronisers)
                    {
                        Contract.Assert(metadataSynchroniser != null);
                        if (metadataSynchroniser.LastReceivedTime < time)
                            time = metadataSynchroniser.LastReceivedTime;
                    }

                    Contract.Ensures(time < DateTime.MaxValue);

                    return time;
                }
            }
        }

        /// <summary>
        /// Triggered when the metadata needs to be reset. This
        /// includes removing the current metadata and continually
        /// attempting to download the signatures.
        /// </summary>
        public void ClearMetadata()
        {
            lock (locker)
            {
                foreach (IMetadataSynchroniser metadataSynchroniser in this.synchronisers)
                {
                    Contract.Assert(metadataSynchroniser != null);
                    // Each synchroniser drops its own data first.
                    metadataSynchroniser.ClearMetadata();
                }
                // Resetting the received state and then saving writes DateTime.MinValue as the
                // stored timestamp; with no received signatures, the license string in customer
                // settings is left as it is.
                this.receivedTimeStamp = DateTime.MinValue;
                Contract.Assert(this.receivedSignatures != null);
                this.receivedSignatures.Clear();
                this.SaveTimestampAndLicenseString();
                // Reloading brings the saved signatures back in line with the registry after the
                // reset.
                this.LoadSignatures();
            }
        }

        #endregion

        /// <summary>
        /// Sends a metadata request from each registered synchroniser
        /// to the authoritative server.
        /// </summary>
        public void InitiateMetadataExchange()
        {
            lock (locker)
            {
                // Unlike Handle, there is no fallback to the sender, so nothing is sent when the
                // selector finds no server.
                Endpoint authoritativeServerEndpoint = AuthoritativeServerEndpoint;
                if (authoritativeServerEndpoint == null)
                {
                    log.Warn("Not sending synchroniser requests as no authoritative server is present.");
                    return;
                }

                foreach (IMetadataSynchroniser metadataSynchroniser in this.synchronisers)
                {
                    Contract.Assert(metadataSynchroniser != null);
                
                    Contract.Assert(authoritativeServerEndpoint != null);
                    try
                    {
                        // Requests go out without a signature, whether or not signatures have
                        // changed; an SECException is logged and the next synchroniser still runs.
                        metadataSynchroniser.SendRequest(authoritativeServerEndpoint);
                    }
                    catch (SECException exception)
                    {
                        log.WarnFormat(
                            "Failed to send metadata request for type {0} to endpoint {1}. Caught exception:\n{2}",
                            metadataSynchroniser.MetadataType.ToString("G"),
                            authoritativeServerEndpoint.Address,
                            exception);
                    }
                }
            }
        }

        #region IInitializingObject Members

        /// <summary>
        /// Called by Spring after property injection. It appends the two injected synchronisers and
        /// asserts that the list was empty before and holds exactly two after, so any registration
        /// before this point conflicts with those checks.
        /// </summary>
        public void AfterPropertiesSet()
        {
            Contract.Assert(this.synchronisers != null);
            Contract.Assert(this.synchronisers.Count == 0);
            this.synchronisers.Add(this.WarehouseAttributesSynchroniser);
            this.synchronisers.Add(this.ProductReleasesSynchroniser);
            Contract.Ensures(this.synchronisers.Count == 2);
        }

        #endregion

        /// <summary>
        /// Latest signatures by type from the last indicator, filled by ProcessIndicator and read
        /// by IsUpdateRequired and SaveTimestampAndLicenseString.
        /// </summary>
        private readonly Dictionary<MetadataType, string> receivedSignatures;
        private DateTime receivedTimeStamp;

        /// <summary>
        /// Signatures as last loaded from the MetadataSignatures registry, replaced in full by each
        /// LoadSignatures call.
        /// </summary>
        private readonly Dictionary<MetadataType, string> savedSignatures;
        private DateTime savedTimeStamp;
    }
}
