/*
 * Tracks one server-wide update run for a server picked by identity tag, and reports when that run
 * has finished. Start looks up the server, resets the run state, can send an UpdateNow request
 * whose reply comes back through HandleUpdateNowReply, and then starts the status monitor. Callers
 * then poll IsUpdating, which combines the reply with the latest server status to settle
 * UpdateResult. StatusMonitor, Service and Sender must be assigned before Start, and Stop must
 * follow Start before the monitor can be started again.
 */
using System;

using log4net;

using Evtenia.Management;
using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Sddma;

using Exception = Evtenia.Management.Protocol.Parser.Exception;


namespace Evtenia.Management.Services.Sddma
{
    sealed class UpdateMonitor : IUpdateMonitor
    {
        private static ILog log = LogManager.GetLogger(typeof(UpdateMonitor));
        
        /// <summary>
        /// Start, Stop and IsUpdating assert this is non-null, so it must be set before Start.
        /// </summary>
        internal IStatusMonitor StatusMonitor
        {
            get { return statusMonitor; }
            set { statusMonitor = value; }
        }


        internal ISddmaService Service
        {
            get { return service; }
            set { service = value; }
        }


        /// <summary>
        /// Start asserts this is set even when sendRequestArg is false, though only the request
        /// path uses it.
        /// </summary>
        internal IServerMessageReceiver Sender
        {
            get { return sender; }
            set { sender = value; }
        }


        public UpdateMonitor()
        {

        }

        
        /// <summary>
        /// Throws through the contracts if the tag is empty or a run is already active, because a
        /// non-empty IdentityTag marks the monitor as started.
        /// </summary>
        public void Start(string serverIdentityTagArg, bool sendRequestArg)
        {
            Contract.Requires(!string.IsNullOrEmpty(serverIdentityTagArg), "serverIdentityTagArg cannot be null or empty.");
            Contract.Assert(string.IsNullOrEmpty(IdentityTag), "Cannot call Start twice.");

            // The unit of work serves only this one read and is discarded at once, so the server
            // data used below is a snapshot taken at Start.
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            IServerRepository serverRepository = Service.CreateServerRepository(unitOfWork);
            IServer server = serverRepository.GetByIdentityTag(serverIdentityTagArg);
            unitOfWork.Discard();            

            IdentityTag = server.IdentityTag;

            // The -1 value marks a run with no outcome yet; IsUpdating ensures it has been
            // replaced before it reports the end of a run.
            UpdateResult = (UpdateResult) (-1);
            ReceivedUpdateNowReply = false;
            RequestSent = false;
            FailureInfo = null;

            Contract.Assert(StatusMonitor != null);
            Contract.Assert(Sender != null);

            if (sendRequestArg)
            {
                // Send the request!
                Sender.SendRequest(new Endpoint(server.EndpointAddress), new UpdateNow(), HandleUpdateNowReply);
                // RequestSentTime is the cutoff IsUpdating uses, so any status received before it
                // counts as stale.
                RequestSent = true;
                RequestSentTime = DateTime.UtcNow;
            }

            StatusMonitor.Start(server.IdentityTag);
        }


        public void Stop()
        {
            Contract.Assert(StatusMonitor != null);
            Contract.Assert(!string.IsNullOrEmpty(IdentityTag), "Cannot call Stop twice or before calling Start.");

            StatusMonitor.Stop();            
            // Clearing the tag lets Start run again and makes IsUpdating assert until it does.
            IdentityTag = null;
        }


        /// <summary>
        /// Runs as the Sender's reply callback and shares the lock with IsUpdating, so the reply
        /// flags and UpdateResult are never read half-written.
        /// </summary>
        public bool HandleUpdateNowReply(string ticket, Reply reply)
        {
            lock (locker)
            {
                // should not have received a reply already
                Contract.Assert(!ReceivedUpdateNowReply);
                
                UpdateNowReply updateNowReply = reply as UpdateNowReply;
                if (updateNowReply == null)
                {
                    throw new ArgumentException(
                        string.Format(
                        "Can only handle a reply of type {0}, got {1}.",
                        typeof(UpdateNowReply),
                         reply.GetType()),
                         "reply");
                }

                if (updateNowReply.Item is Exception)
                {
                    Exception exception = updateNowReply.Item as Exception;
                    
                    log.Error(string.Format("Received a product releases reply with exception code {0}.", exception.code));
                    // A null parameter list is logged as empty rather than failing.
                    foreach (Param param in (exception.param ?? new Param[0]))                    
                    {
                        log.Error(string.Format("    Exception parameter {0} was {1}.", param.id, param.val));                        
                    }

                    UpdateResult = (UpdateResult) (-2);
                    FailureInfo = new ProtocolExceptionInfo(exception);
                }

                // Set even after an exception reply, so IsUpdating stops waiting on the reply and
                // can see the -2 result.
                ReceivedUpdateNowReply = true;
                return true;
            }
        }


        /// <summary>
        /// Returns true while the run is still going. Once a request has been sent, an outstanding
        /// reply keeps it true, and a -2 reply ends it as false. After that, a missing or stale
        /// status keeps it true, and a failed policy check ends it with -3 or -4. If the programs
        /// update finished before the request, it stays true; otherwise the operation result
        /// decides Succeeded or Failed.
        /// </summary>
        public bool IsUpdating()
        {
            Contract.Assert(!string.IsNullOrEmpty(IdentityTag), "Cannot call IsUpdating before calling Start or after calling Stop.");

            lock (locker)
            {            
                IServerStatus latestStatus;

                if (RequestSent)
                {
                    if (!ReceivedUpdateNowReply)
                    {
                        return true;
                    }
                    else if (UpdateResult == (UpdateResult)(-2))
                    {
                        return false;
                    }
                }

                Contract.Assert(StatusMonitor != null);
                latestStatus = StatusMonitor.LatestStatus;

                // On a fresh instance with no request sent, RequestSentTime is DateTime.MinValue,
                // so any received status passes this check.
                if (latestStatus == null || latestStatus.ReceivedTime < RequestSentTime)
                {
                    return true;
                }

                if (!latestStatus.IsPolicyCompliant(PolicyType.UpdateManagerSubscription))
                {
                    UpdateResult = (UpdateResult)(-3);
                    return false;
                }

                if (!latestStatus.IsPolicyCompliant(PolicyType.UpdateManagerDownstream))
                {
                    UpdateResult = (UpdateResult)(-4);
                    return false;
                }

                // A finish time earlier than the request belongs to an older update, so the run
                // keeps waiting.
                if (latestStatus.ProgramsUpdateFinishedTime < RequestSentTime)
                {
                    return true;
                }

                Contract.Assert(latestStatus.IsProgramsUpdateOperationResultAvailable);

                if ((latestStatus.ProgramsUpdateOperationResult == UpdateOperationResult.NullSuccess) || 
                    (latestStatus.ProgramsUpdateOperationResult == UpdateOperationResult.NonNullSuccess))
                {                    
                    UpdateResult = UpdateResult.Succeeded;                    
                }
                else if ((latestStatus.ProgramsUpdateOperationResult == UpdateOperationResult.TotalFailure) ||
                         (latestStatus.ProgramsUpdateOperationResult == UpdateOperationResult.PartialFailure))
                {
                    UpdateResult = UpdateResult.Failed;
                }
                else
                {
                    Contract.Assert(false, "Unexpected UpdateOperationResult enumeration value.");
                }

                Contract.Ensures(UpdateResult != (UpdateResult) (-1));
                return false;
            }
        }


        public UpdateResult UpdateResult { get; private set; }

        public ITranslatable FailureInfo { get; private set; }
        
        
        /// <summary>
        /// Guards the reply state and UpdateResult, which the reply callback and the IsUpdating
        /// pollers share.
        /// </summary>
        readonly object locker = new object();
        IStatusMonitor statusMonitor;
        ISddmaService service;
        IServerMessageReceiver sender;
        string IdentityTag { get; set; }
        bool ReceivedUpdateNowReply { get; set; }
        DateTime RequestSentTime { get; set; }
        bool RequestSent { get; set; }                
    }
}
