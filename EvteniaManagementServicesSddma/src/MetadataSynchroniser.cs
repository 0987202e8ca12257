using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using Evtenia.Management.Common;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Base for one metadata kind: sends update requests, tracks them by ticket in send order, and
    /// on a successful reply stores the request's signature under this kind's name in the settings
    /// registry.
    /// </summary>
    internal abstract class MetadataSynchroniser : IMetadataSynchroniser
    {
        #region Implementation details
        /// <summary>
        /// Data name for database storage of our signature list.
        /// </summary>
        public const string SignatureDataName = "MetadataSignatures";

        /// <summary>
        /// For mutual exclusion.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// Time of last successful update.
        /// </summary>
        private DateTime receivedTimeStamp = DateTime.MinValue;

        /// <summary>
        /// The sent requests are stored here together with an associated MetadataSignature.
        /// Multiple identical requests can be sent simultaneously.
        /// </summary>
        private OrderedDictionary pendingRequests = new OrderedDictionary();

        /// <summary>
        /// Signature of last send request.
        /// </summary>
        private string lastRequestSignature = string.Empty;

        /// <summary>
        /// SDDMA service.
        /// </summary>
        private Management.Sddma.ISddmaService service;

        /// <summary>
        /// Object used to send requests.
        /// </summary>
        private IServerMessageReceiver sender;

        /// <summary>
        /// Translation service.
        /// </summary>
        private ITranslationService translationService;

        /// <summary>
        /// Settings registry service.
        /// </summary>
        private ISettingsRegistryService settingsRegistryService;
        #endregion

        #region Metadata type-specific overridables
        /// <summary>
        /// Get a new request message for this type of metadata.
        /// The request can be modified afterwards.
        /// </summary>
        protected abstract Protocol.Parser.Request GetRequestMessage();

        /// <summary>
        /// Process reply for this type of metadata.
        /// </summary>
        /// <returns>true if and only if processing was successful</returns>
        /// <param name="message">the new reply message</param>
        protected abstract bool ProcessReply(Protocol.Parser.Reply message);

        /// <summary>
        /// Its "G" string form is the key under which this kind's signature is stored.
        /// </summary>
        public abstract MetadataType MetadataType { get; }

        /// <summary>
        /// Clear database of metadata of this type
        /// </summary>
        public abstract void ClearMetadata();
        #endregion

        /// <summary>
        /// SDDMA service, for accessing database and sending local events
        /// </summary>
        /// <remarks>
        /// internal, as it is accessed by Spring.NET directly.
        /// Other code should use the Init method to initialise this.
        /// </remarks>
        internal Management.Sddma.ISddmaService Service
        {
            get { return service; }
            [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
            set { service = value; }
        }

        /// <summary>
        /// Object used to send Requests to an endpooint
        /// </summary>
        /// <remarks>
        /// internal, as it is accessed by Spring.NET directly.
        /// Other code should use the Init method to initialise this.
        /// </remarks>
        internal IServerMessageReceiver Sender
        {
            get { return sender; }
            [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
            set { sender = value; }
        }

        /// <summary>
        /// Used for getting translations
        /// </summary>
        /// <remarks>
        /// internal, as it is accessed by Spring.NET directly.
        /// Other code should use the Init method to initialise this.
        /// </remarks>
        internal ITranslationService TranslationService
        {
            get { return translationService; }

            [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
            set { translationService = value; }
        }

        /// <remarks>
        /// internal, as it is accessed by Spring.NET directly.
        /// Other code should use the Init method to initialise this.
        /// </remarks>
        internal ISettingsRegistryService SettingsRegistryService
        {
            get { return settingsRegistryService; }

            [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
            set { settingsRegistryService = value; }
        }

        internal bool IsPending(string ticket)
        {
            return pendingRequests.Contains(ticket);
        }

        /// <summary>
        /// Number of pending requests
        /// </summary>
        internal int NumPending
        {
            get { return pendingRequests.Count; }
        }

        /// <summary>
        /// Sends a request to update information.
        /// </summary>
        /// <param name="endpoint">Endpoint to be connected to.</param>
        /// <param name="newSignature">New signature. Must not be null</param>
        public void SendRequest(Management.Endpoint endpoint, string newSignature)
        {
            Contract.Requires(!(endpoint == null));
            Contract.Requires(!(newSignature == null));

            Protocol.Parser.Request request = GetRequestMessage();
            Contract.Assert(!(request == null));

            lock(locker)
            {
                // HandleReply is passed as the callback, so replies are matched to requests by the
                // returned ticket.
                string ticket = Sender.SendRequest(endpoint, request, HandleReply);

                // Remembered so the single-argument overload can send the same signature again.
                lastRequestSignature = newSignature;

                // Add throws if the sender returns a ticket already pending.
                pendingRequests.Add(ticket, newSignature);
            }
        }

        /// <summary>
        /// Sends a request with the last known signature.
        /// </summary>
        public void SendRequest(Management.Endpoint endpoint)
        {
            // Before any signature-carrying request this sends an empty string, and an empty
            // signature is never saved.
            SendRequest(endpoint, lastRequestSignature);
        }

        /// <summary>
        /// Last time the database was synchronized with the server.
        /// </summary>
        public DateTime LastReceivedTime
        {
            get
            {
                return receivedTimeStamp;
            }
            protected set
            {
                receivedTimeStamp = value;
            }
        }

        /// <summary>
        /// Clear our signature.
        /// </summary>
        public void ClearSignature()
        {
            // Holds the same lock as HandleReply, so clearing cannot interleave with saving a new
            // signature.
            lock(locker)
            {
                Contract.Assert(!(SettingsRegistryService == null));

                Management.DomainInfrastructure.IUnitOfWork unitOfWork = SettingsRegistryService.CreateUnitOfWork();
                Contract.Assert(!(unitOfWork == null));

                Common.ISettingsRegistryRepository repository = SettingsRegistryService.CreateSettingsRegistryRepository(unitOfWork);
                Contract.Assert(!(repository == null));

                Common.ISettingsRegistry registry = repository.GetByName(SignatureDataName);
                Contract.Assert(!(registry == null));

                string metadataTypeString = MetadataType.ToString("G");
                // Commits only when a key was removed; otherwise the unit of work is discarded, so
                // nothing is written.
                if (registry.Dictionary.ContainsKey(metadataTypeString))
                {
                    registry.Dictionary.Remove(metadataTypeString);
                    unitOfWork.Commit();
                }
                else
                {
                    unitOfWork.Discard();
                }
            }
        }

        internal bool HandleReply(string ticket, Protocol.Parser.Reply message)
        {
            Contract.Requires(!string.IsNullOrEmpty(ticket));
            Contract.Requires(!(message == null));

            lock(locker)
            {
                // Replies for unknown tickets, or for tickets already closed by a later reply, are
                // ignored and report false.
                if (!IsPending(ticket))
                    return false;

                // Delegate handling of this specific reply, to the derived class.
                bool processingResult = ProcessReply(message);

                // Close all pending requests
                // get the one with ticket
                string signature = ClosePendingRequests(ticket);
                Contract.Assert(!(signature == null));

                // An empty signature counts as "nothing to record", so the stored value is left
                // unchanged.
                if (processingResult && signature.Length > 0)
                {
                    SaveSignature(ticket, signature);
                }

                return processingResult;
            }
        }

        // Save signature to settings registry, keyed by our metadata type string
        private void SaveSignature(string ticket, string signature)
        {
            Contract.Requires(!string.IsNullOrEmpty(signature));

            Contract.Assert(!(SettingsRegistryService == null));

            Management.DomainInfrastructure.IUnitOfWork unitOfWork = SettingsRegistryService.CreateUnitOfWork();
            Contract.Assert(!(unitOfWork == null));

            Common.ISettingsRegistryRepository repository = SettingsRegistryService.CreateSettingsRegistryRepository(unitOfWork);
            Contract.Assert(!(repository == null));

            Common.ISettingsRegistry registry = repository.GetByName(SignatureDataName);
            Contract.Assert(!(registry == null));

            // SetAt overwrites any earlier signature for this metadata kind; one entry per kind.
            registry.Dictionary.SetAt(MetadataType.ToString("G"), signature);

            unitOfWork.Commit();
        }

        /// <summary>
        /// Closes all pending requests up to and including the one with the ticket.
        /// Returns the signature of the pending request that was found.
        /// </summary>
        private string ClosePendingRequests(string ticket)
        {
            Contract.Requires(!string.IsNullOrEmpty(ticket));
            Contract.Requires(IsPending(ticket));

            string result = null;

            // Counts the entries up to and including the match; e.g. matching the third pending
            // ticket gives 3.
            int numRequests = 1;
            for (System.Collections.IDictionaryEnumerator iter = pendingRequests.GetEnumerator(); iter.MoveNext(); ++numRequests)
            {
                if (object.Equals(iter.Key, ticket))
                {
                    result = (string)iter.Value;
                    break;
                }
            }

            Contract.Assert(!(result == null));

            // Delete the found request and all earlier ones
            for (int i = 0; i < numRequests; ++i)
            {
                // Removing at index 0 repeatedly deletes the oldest entries first, so requests
                // sent before the answered one are closed with it.
                pendingRequests.RemoveAt(0);
            }

            Contract.Ensures(!(result == null));
            return result;
        }
    }
}
