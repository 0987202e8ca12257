using System;
using System.Threading;

using Evtenia.Management.Protocol;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Common;
using SourceSite = Evtenia.Management.Protocol.Parser.SourceSite;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Runs one verification at a time: the result, the failure info and the current ticket are
    /// single fields shared by every call.
    /// </summary>
    internal sealed class NetworkConnectionVerifier : INetworkConnectionVerifier
    {
        internal IServerMessageReceiver Sender { get; set; }
        internal ISddmaService Service { get; set; }

        /// <summary>
        /// The maximum amount of time that network connection verification can take.
        /// </summary>
        public const int MaxTimeout = 120;

        /// <summary>
        /// Written by the reply callback and read by the waiting caller once a handle is signalled
        /// or the wait times out.
        /// </summary>
        private NetworkConnectionVerificationResult result;

        private AutoResetEvent cancelledEvent;
        private AutoResetEvent doneEvent;

        private ProtocolExceptionInfo protocolExceptionInfo;
        private string currentRequestTicket;
        private readonly object ticketLock = new object();

        private NetworkConnectionVerifier()
        {
            doneEvent = new AutoResetEvent(false);
            cancelledEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// Called when the reply indicates a failure.
        /// </summary>
        private void Failed(Evtenia.Management.Protocol.Parser.Exception exception)
        {
            // A success code must not arrive as an exception item; successful replies take the
            // other branch.
            Contract.Assert(exception.code != "SDDM_WAREHOUSE_CHECK_SUCCESS");

            protocolExceptionInfo = new ProtocolExceptionInfo(exception);
            result = NetworkConnectionVerificationResult.VerificationFailure;
            doneEvent.Set();
        }

        /// <summary>
        /// Processes the reply to the warehouse availability check request.
        /// </summary>
        public bool ProcessReply(string ticket, Reply message)
        {
            // Replies whose ticket does not match the outstanding request, including late replies
            // after a timeout, are ignored.
            lock (ticketLock)
            {
                if (ticket != currentRequestTicket)
                {
                    return false;
                }
                // Cleared at once so that a duplicate reply with the same ticket is not processed
                // twice.
                currentRequestTicket = null;
            }
            CheckWarehouseAvailabilityReply reply = message as CheckWarehouseAvailabilityReply;
            Contract.Requires(reply != null);

            // A reply without an item leaves the waiter blocked until cancel or timeout, and the
            // result stays RequestTimedOut.
            if (reply.Item == null)
            {
                return false;
            }

            if (reply.Item is Evtenia.Management.Protocol.Parser.Exception)
            {
                Failed(reply.Item as Evtenia.Management.Protocol.Parser.Exception);
            }
            else
            {
                result = NetworkConnectionVerificationResult.VerificationSuccess;
                doneEvent.Set();
            }

            return true;
        }
        
        /// <summary>
        /// Called to verify a parent network connection by trying to contact another SDCS endpoint.
        /// </summary>
        /// <param name="endpointAddress">The destination endpoint to contact.</param>
        /// <param name="locationSpec">The specification to the source location/server from which to check the connection.</param>
        /// <param name="timeoutSeconds">The timeout for network connection verification.</param>
        /// <returns>One of the result values of <see cref="Evtenia.Management.Sddma.NetworkConnectionVerificationResult" />.</returns>
        public NetworkConnectionVerificationResult VerifyNetworkConnection(string endpointAddress, ILocationSpecification locationSpec, int timeoutSeconds)
        {
            // The timeout is bounded to 1..120 seconds; 120 gives a wait of 120000 milliseconds.
            Contract.Requires(timeoutSeconds > 0 && timeoutSeconds <= MaxTimeout);
            Contract.Assert(Service != null);
            Contract.Assert(Sender != null);

            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            IServerRepository serverRepository = Service.CreateServerRepository(unitOfWork);
            ILocationRepository sourceSiteRepository = Service.CreateLocationRepository(unitOfWork);

            Endpoint destinationEndpoint = null;
            // Without an endpoint address the check is sent to the local server's own endpoint.
            if (!string.IsNullOrEmpty(endpointAddress))
            {
                destinationEndpoint = new Endpoint(endpointAddress);
            }
            else
            {
                IServer localServer = serverRepository.GetLocalServer();
                Contract.Assert(localServer != null);
                destinationEndpoint = new Endpoint(localServer.EndpointAddress);
            }
            Contract.Assert(destinationEndpoint != null);

            // The default holds unless a reply arrives before the wait ends, so a timeout needs no
            // extra handling.
            result = NetworkConnectionVerificationResult.TimeoutError;
            protocolExceptionInfo = null;

            // Cancel comes before done: if both are signalled, WaitAny returns the cancel handle,
            // which has the lower index.
            WaitHandle[] handles = new WaitHandle[] { cancelledEvent, doneEvent };
            foreach (WaitHandle handle in handles)
            {
                (handle as AutoResetEvent).Reset();
            }

            CheckParentWarehouseAvailability request = new CheckParentWarehouseAvailability();

            // Generate a source site object derived from location.
            SourceSite sourceSite = new SourceSite();
            SourceSiteObjectUpdater updater = new SourceSiteObjectUpdater(sourceSiteRepository, false);
            updater.UpdateDataFromObject(sourceSite, locationSpec);

            // The unit of work is used only for reading the source site, so it is discarded rather
            // than committed.
            unitOfWork.Discard();
            Contract.Assert(sourceSite != null);
            Contract.Assert(sourceSite.Item != null);
            request.Item = sourceSite.Item;

            // The ticket is stored before the wait so the callback can match it; a reply arriving
            // before the assignment completes waits on the lock until the ticket is stored.
            lock (ticketLock)
            {
                currentRequestTicket = Sender.SendRequest(destinationEndpoint, request, ProcessReply);
            }

            // The result is read whatever ended the wait; on cancel it stays RequestTimedOut
            // unless a reply was already processed.
            WaitHandle.WaitAny(handles, 1000 * timeoutSeconds, true);

            // Ignore any later reply to the request.
            currentRequestTicket = null;

            return result;
        }

        /// <summary>
        /// Contains failure information.
        /// </summary>
        public ITranslatable FailureInfo
        {
            get
            {
                // Null unless the last reply was a protocol exception.
                return protocolExceptionInfo;
            }
        }

        /// <summary>
        /// Cancels the function if it is in process. Call this function even if the target function
        /// has completed.
        /// </summary>
        public void Cancel()
        {
            cancelledEvent.Set();
        }
    }
}
