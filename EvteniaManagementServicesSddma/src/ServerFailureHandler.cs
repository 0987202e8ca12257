using System;
using Evtenia.Management.Common;
using Evtenia.Management.Notifications;
using Evtenia.Management.Sddma;
using Evtenia.Management.DomainInfrastructure;
using log4net;

namespace Evtenia.Management.Services.Sddma
{
    
    /// <summary>
    ///   Handles storing update errors for an <see cref="IServer">.
    /// </summary>
    internal sealed class ServerFailureHandler
    {
        /// <summary>
        ///   SDDM's application name in error messages.
        /// </summary>
        private const string ApplicationName = "SDDM";

        /// <summary>
        ///   Update status's group name in the format error messages.
        /// </summary>
        private const string GroupName = "SUMStatus";

        /// <summary>
        ///   Logging.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (ServerFailureHandler));

        /// <summary>
        ///   Create a new ServerFailureHandler.
        /// </summary>
        public ServerFailureHandler()
        {
        }

        #region ctor helpers 
        /// <summary>
        ///   Initialize <see cref="ServerFailureHandler"/>, to sanity check our 
        ///   assumptions.
        /// </summary>
        static ServerFailureHandler()
        {
            // sanity checks of ASSUMPTIONS! these *should* NEVER fail if developers did their job right.
            //
            // This is mostly a runtime version check requirement to make sure that developers keep working 
            // on the logic here or the logic on the endpoint (or elsewhere)
            //
            // You trigger these by adding or removing values into the relevant enumerations in the
            // endpoint. You also do that by adding or removing them in the enumerations **here**.
            //
            // The code below checks that enumeration values that the endpoint sends to us are what **we** honestly expect.

            Contract.Assert(Enum.GetValues(typeof(UpdateOperationResult)).Length == 6,
                            "** Enumerations out of sync **");
            // These counts must match the switch statements below; a new enumeration value added
            // without a matching case would reach the default branch and be reported as an unknown
            // result.
            Contract.Assert(Enum.GetValues(typeof(DistributionDeliveryResult)).Length == 9,
                            "** Enumerations out of sync **");
        }
        #endregion

        #region Helper methods
        /// <summary>
        ///   Figure out error type for programs update result.
        /// </summary>
        /// <param name="result">The <see cref="UpdateOperationResult">.</param>
        /// <returns>Proper <see cref="ErrorType"/>.</returns>
        private static ErrorType ProblemWithPrograms(UpdateOperationResult result)
        {
            // Callers filter out CompletedSuccessfully and CompletedNoSignificantChange first, so
            // only the three failure values listed here are expected; of the six values, that
            // leaves just these three.
            switch (result)
            {
                case UpdateOperationResult.PartialFailure:
                    return ErrorType.ProgramsPartialFailure;
                case UpdateOperationResult.TotalFailure:
                    return ErrorType.ProgramsTotalFailure;
                case UpdateOperationResult.UnknownResult:
                    return ErrorType.ProgramsUnknownResult;
                default:
                    // After the assert, any other value is reported as an unknown result instead
                    // of being dropped.
                    Contract.Assert(false,
                                    String.Format("Unexpected enumeration value {0} of type {1} passed in.", result,
                                                  result.GetType()));
                    return ErrorType.ProgramsUnknownResult;
            }
        }

        /// <summary>
        ///   Figure out error type for supplements update result.
        /// </summary>
        /// <param name="result">The <see cref="UpdateOperationResult">.</param>
        /// <returns>Proper <see cref="ErrorType"/>.</returns>
        private static ErrorType ProblemWithSupplements(UpdateOperationResult result)
        {
            // Same filtering rule as for programs: success values are removed by the caller before
            // this switch is reached.
            switch (result)
            {
                case UpdateOperationResult.PartialFailure:
                    return ErrorType.SupplementsPartialFailure;
                case UpdateOperationResult.TotalFailure:
                    return ErrorType.SupplementsTotalFailure;
                case UpdateOperationResult.UnknownResult:
                    return ErrorType.SupplementsUnknownResult;
                default:
                    Contract.Assert(false,
                                    String.Format("Unexpected enumeration value {0} of type {1} passed in.", result,
                                                  result.GetType()));
                    return ErrorType.SupplementsUnknownResult;
            }
        }

        /// <summary>
        ///   Figure out error type for distribution update result.
        /// </summary>
        /// <param name="result">The <see cref="DistributionDeliveryResult">.</param>
        /// <returns>Proper <see cref="ErrorType"/>.</returns>
        private static ErrorType ProblemWithDistributions(DistributionDeliveryResult result)
        {
            // Of the nine delivery results, the two success values are filtered out by the caller
            // and the remaining seven should each map to one case here.
            switch (result)
            {
                case DistributionDeliveryResult.CannotReadSourceFailure:
                    return ErrorType.DistributionCannotReadSourceFailure;
                case DistributionDeliveryResult.CannotReadSrcByProxyFailure:
                    return ErrorType.DistributionCannotReadSrcByProxyFailure;
                case DistributionDeliveryResult.CannotWriteDstFailure:
                    return ErrorType.DistributionCannotWriteDstFailure;
                case DistributionDeliveryResult.InvalidDstDataFailure:
                    return ErrorType.DistributionInvalidDstDataFailure;
                case DistributionDeliveryResult.InvalidSrcDataFailure:
                    return ErrorType.DistributionInvalidSrcDataFailure;
                case DistributionDeliveryResult.UnknownResult:
                    return ErrorType.DistributionUnknownResult;
                default:
                    Contract.Assert(false,
                                    String.Format("Unexpected enumeration value {0} of type {1} passed in.", result,
                                                  result.GetType()));
                    return ErrorType.DistributionUnknownResult;
            }
        }
        #endregion

        #region Helper types
        /// <summary>
        ///   The error code enumeration, per event type.
        /// </summary>
        private enum ErrorType
        {
            /// <summary>
            ///   Programs error, partial failure.
            /// </summary>
            ProgramsPartialFailure = unchecked((int) 0x80040400),

            /// <summary>
            ///   Programs error, total failure.
            /// </summary>
            ProgramsTotalFailure = unchecked((int) 0x80040401),

            /// <summary>
            ///   Programs error, unknown result.
            /// </summary>
            ProgramsUnknownResult = unchecked((int) 0x80040402),

            /// <summary>
            ///   Supplements error, partial failure.
            /// </summary>
            SupplementsPartialFailure = unchecked((int) 0x80040403),

            /// <summary>
            ///   Supplements error, total failure.
            /// </summary>
            SupplementsTotalFailure = unchecked((int) 0x80040404),

            /// <summary>
            ///   Supplements error, unknown result.
            /// </summary>
            SupplementsUnknownResult = unchecked((int) 0x80040405),

            /// <summary>
            ///   Distribution error, cannot read source.
            /// </summary>
            DistributionCannotReadSourceFailure = unchecked((int) 0x80040406),

            /// <summary>
            ///   Distribution error, cannot read by proxy.
            /// </summary>
            DistributionCannotReadSrcByProxyFailure = unchecked((int) 0x80040407),

            /// <summary>
            ///   Distribution error, cannot write destination.
            /// </summary>
            DistributionCannotWriteDstFailure = unchecked((int) 0x80040408),

            /// <summary>
            ///   Distribution error, invalid destination data.
            /// </summary>
            DistributionInvalidDstDataFailure = unchecked((int) 0x80040409),

            /// <summary>
            ///   Distribution error, invalid source data.
            /// </summary>
            DistributionInvalidSrcDataFailure = unchecked((int) 0x80040410),

            /// <summary>
            ///   Distribution error, unknown result.
            /// </summary>
            DistributionUnknownResult = unchecked((int) 0x80040411),
        }
        #endregion

        #region Properties
        /// <summary>
        ///   The <see cref="ISddmaService"/> object.
        /// </summary>
        internal ISddmaService Service { get; set; }

        /// <summary>
        ///   The <see cref="INotificationsService"/> object.
        /// </summary>
        internal INotificationsService NotificationsService { get; set; }

        /// <summary>
        ///   The <see cref="IClockTicker"/> object.
        /// </summary>
        internal IClockTicker ClockTicker { get; set; }

        #endregion

        #region Methods
        /// <summary>
        ///   Create new <see cref="Evtenia.Management.Notifications.IError" />, add it to the repository and log a message.
        /// </summary>
        /// <param name="repository">The <see cref="IErrorRepository">.</param>
        /// <param name="server">The <see cref="IServer">.</param>
        /// <param name="error">The corresponding <see cref="ErrorType"/>.</param>
        /// <param name="timestamp">The timestamp in UTC time.</param>
        /// <returns>Newly created Error instance.</returns>
        private static IError CreateError(IErrorRepository repository, IServer server, ErrorType error,
                                          DateTime timestamp)
        {
            // The error type name is the translation key, so renaming an ErrorType member changes
            // which message text is looked up.
            ITranslatable message = new TranslatableEntity(error.ToString(), GroupName);
            message.Inserts.Add("ServerName", server.Name);
            // DateTime.MinValue means no finish time was reported, so the timestamp inserts are
            // left out instead of showing a meaningless date.
            if (timestamp != DateTime.MinValue)
            {
                // The local-time insert is converted with the server process's time zone, not the
                // endpoint's.
                message.Inserts.Add("TimestampLocal",
                                    timestamp.ToLocalTime().ToString());
                message.Inserts.Add("TimestampUtc",
                                    timestamp.ToUniversalTime().ToString());
            }

            // The numeric ErrorType value is stored as the error code, so those values must stay
            // stable once errors have been recorded with them.
            IError error_ = new Evtenia.Management.Notifications.Error(
                server.EndpointId,
                ApplicationName,
                GroupName,
                timestamp,
                string.Empty /* solution */,
                (int) error,
                message,
                true /* InsertRebootMessage */);

            // The error is only added to the repository; it is stored when the caller commits the
            // notification unit of work.
            repository.Add(error_);
            log.InfoFormat("Adding error of type {0}, application {1}, group {2}, received from endpoint {3}.",
                           error, ApplicationName, GroupName, server.EndpointId);
            return error_;
        }

        /// <summary>
        ///   Collect errors related to programs update.
        /// </summary>
        /// <param name="repository">The <see cref="IErrorRepository">.</param>
        /// <param name="server">The <see cref="IServer">.</param>
        /// <returns>Number of newly recorded events.</returns>
        private static int CollectProgramsUpdateErrors(IErrorRepository repository, IServer server)
        {
            var status = server.Status;
            var errors = 0;

            // Both success outcomes count as no error; every other available result creates
            // exactly one error, so this returns 0 or 1.
            if (status.IsProgramsUpdateOperationResultAvailable
                &&
                status.ProgramsUpdateOperationResult != UpdateOperationResult.NonNullSuccess
                &&
                status.ProgramsUpdateOperationResult != UpdateOperationResult.NullSuccess
                )
            {
                // The programs finish time is passed through as is; if it is DateTime.MinValue,
                // the error has no timestamp inserts.
                CreateError(repository, server, ProblemWithPrograms(status.ProgramsUpdateOperationResult),
                            status.ProgramsUpdateFinishedTime);
                ++errors;
            }
            return errors;
        }

        /// <summary>
        ///   Collect errors related to supplements update.
        /// </summary>
        /// <param name="repository">The <see cref="IErrorRepository">.</param>
        /// <param name="server">The <see cref="IServer">.</param>
        /// <returns>Number of newly recorded events.</returns>
        private static int CollectSupplementsUpdateErrors(IErrorRepository repository, IServer server)
        {
            var status = server.Status;
            var errors = 0;
            
            // Same rule as for programs: an unavailable result or a success outcome records
            // nothing.
            if (status.IsSupplementsUpdateOperationResultAvailable
                &&
                status.SupplementsUpdateOperationResult != UpdateOperationResult.NonNullSuccess
                &&
                status.SupplementsUpdateOperationResult != UpdateOperationResult.NullSuccess
                )
            {
                CreateError(repository, server, ProblemWithSupplements(status.SupplementsUpdateOperationResult),
                            status.SupplementsUpdateFinishedTime);
                ++errors;
            }
            return errors;
        }

        /// <summary>
        ///   Collect errors related to distributions.
        /// </summary>
        /// <param name="repository">The <see cref="IErrorRepository">.</param>
        /// <param name="server">The <see cref="IServer">.</param>
        /// <param name="distribution">The <see cref="IDistribution">.</param>
        /// <returns>Number of newly recorded events.</returns>
        private int CollectErrorsFromDistribution(IErrorRepository repository, IServer server,
                                                  IDistribution distribution)
        {
            var status = server.Status;
            var errors = 0;

            if (status.IsDistributionDeliveryResultAvailable(distribution))
            {
                var result = status.GetDistributionDeliveryResult(distribution);
                if (result != DistributionDeliveryResult.NonNullSuccess
                    &&
                    result != DistributionDeliveryResult.NullSuccess
                    )
                {
                    // A failed delivery is recorded even without a finish time; MinValue makes
                    // CreateError leave out the timestamp inserts.
                    var time = DateTime.MinValue;
                    if (status.IsDistributionDeliveryFinishedTimeAvailable(distribution))
                    {
                        time = status.GetDistributionDeliveryFinishedTime(distribution);
                    }

                    var error = CreateError(repository, server, ProblemWithDistributions(result), time);
                    // Inserts are added after CreateError, so they go onto the same message object
                    // the new error holds, before the repository is committed.
                    error.Message.Inserts.Add("FailedTarget", distribution.TargetSite.Location.Address);
                    // This depends on ScanStatusForErrors having set the default tag first; the
                    // default policy gets a translated generic name instead of its stored name.
                    if (distribution.SubscriptionPolicy.IdentityTag == defaultSubscriptionIdentityTag)
                    {
                        error.Message.Inserts.Add("SubscriptionPolicy",
                                                      new TranslatableEntity("DefaultSubscriptionPolicyName", "Other").
                                                          ToString());
                    }
                    else
                    {
                        error.Message.Inserts.Add("SubscriptionPolicy",
                                                  distribution.SubscriptionPolicy.Name);
                    }
                    
                    ++errors;
                }
            }
            return errors;
        }

        /// <summary>
        /// This is set on every scan and read by the distribution helpers, so concurrent scans on
        /// one handler instance would share it.
        /// </summary>
        internal string defaultSubscriptionIdentityTag;

        /// <summary>
        ///   Scans the given <see cref="IServer">'s status message to detect
        ///   the update status. If an error condition is detected, the
        ///   NotificationSubsystem is used to recognize the outstanding
        ///   failures.
        /// </summary>
        /// <param name="server">Server to scan.</param>
        public void ScanStatusForErrors(IServer server)
        {
            Contract.Requires(server != null, "server cannot be null.");

            log.InfoFormat("Scanning status message from server {0} for updating errors.", server.Name);

            Contract.Assert(Service != null);
            // This unit of work is used only to read the default subscription tag and the server's
            // subscription policy, and is discarded without committing.
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);

            // figure out the default subscription policy..., we don't keep track of this on the client...

            // I know these add clutter here, but it is a bit convoluted to make a IServer.IDefaultSubscriptionPolicy :(
            // I do this now because this might go away soon when we introduce the server group policy thingy.
            defaultSubscriptionIdentityTag  = Service.CreateSubscriptionPolicyRepository(unitOfWork).GetDefault().IdentityTag;
            IServerSubscriptionPolicyRepository subscriptionPolicyRepository = Service.CreateServerSubscriptionPolicyRepository(unitOfWork);
            Contract.Assert(subscriptionPolicyRepository != null);
            IServerSubscriptionPolicy policy = subscriptionPolicyRepository.GetByServer(server);

            // The policy is still used after the discard; its distributions must stay readable
            // once the unit of work is gone.
            unitOfWork.Discard();

            // clear errors now..
            ClearOutstandingErrors(server);

            IUnitOfWork notificationUnitOfWork = NotificationsService.CreateUnitOfWork();
            Contract.Assert(notificationUnitOfWork != null);
            IErrorRepository repository = NotificationsService.CreateErrorRepository(notificationUnitOfWork);
            Contract.Assert(repository != null);

            // Errors go into a separate notification unit of work, committed only if at least one
            // error was added.
            var modified = ScanServerForErrors(server, repository, policy);
            
            if (modified)
            {
                notificationUnitOfWork.Commit();
                // The tick only happens after a commit, so a scan with no failures does not signal
                // new errors.
                ClockTicker.Tick(ClockName.SddmErrorsInserter);
            }
            else
            {
                notificationUnitOfWork.Discard();
            }
        }

        /// <summary>
        ///   Clears any outstanding updating errors for the given 
        ///   <see cref="IServer"/> from the NotificationsSubsystem.
        /// </summary>
        /// <param name="server">Server to clear errors for.</param>
        public void ClearOutstandingErrors(IServer server)
        {
            Contract.Requires(server != null, "server cannot be null.");

            log.InfoFormat("Clearing outstanding updating errors for server {0}.", server.Name);

            Contract.Assert(NotificationsService != null);

            // Clearing is scoped by endpoint, application name and group name, so errors from
            // other groups of the same endpoint are kept.
            NotificationsService.ClearOutstandingErrors(
                server.EndpointId,
                ApplicationName,
                GroupName);
        }

        private bool SupplementsUpdateIsMoreRecentThanProgramsUpdate(IServer server)
        {
            var status = server.Status;

            // This is false unless both results are available; equal finish times also count as
            // not more recent.
            var moreRecent = 
                    status.IsSupplementsUpdateOperationResultAvailable
                    && status.IsProgramsUpdateOperationResultAvailable
                    && status.SupplementsUpdateFinishedTime > status.ProgramsUpdateFinishedTime;

            log.InfoFormat("Checking if supplements update is more recent than programs update - result = {0}", moreRecent);

            return moreRecent;
        }

        /// <summary>
        ///   Scans the given <see cref="IServer"/> for errors related to incomplete
        ///   updates or updates with errors.
        /// </summary>
        /// <param name="server">The <see cref="IServer">.</param>
        /// <param name="repository">The <see cref="IErrorRepository">.</param>
        /// <returns>True if new errors were discovered.</returns>
        private bool ScanServerForErrors(IServer server, IErrorRepository repository, IServerSubscriptionPolicy policy)
        {
            log.Info("Scanning for indication of updating errors in the status message.");
            var modified = false;

            var programsErrors = CollectProgramsUpdateErrors(repository, server);
            modified |= programsErrors > 0;
            log.InfoFormat("Found {0} programs update errors.", programsErrors);

            // Supplements errors are only reported when programs also failed or the supplements
            // update finished later, so an older supplements result is not reported after a newer
            // successful programs update.
            if (programsErrors > 0 || SupplementsUpdateIsMoreRecentThanProgramsUpdate(server))
            {
                var supplementsErrors = CollectSupplementsUpdateErrors(repository, server);

                modified |= supplementsErrors > 0;
                log.InfoFormat("Found {0} supplements update errors.", supplementsErrors);
            }
            else
            {
                log.Info("Ignoring any supplements update errors.");
            }

            log.Info("Scanning for indication of distribution errors in the status message.");
            var distributionErrors = 0;

            // A policy with no distributions is treated as an empty list instead of failing.
            foreach (IDistribution distribution in (policy.Distributions ?? new IDistribution[0]))
            {
                var errors = CollectErrorsFromDistribution(repository, server, distribution);
                distributionErrors += errors;

                log.InfoFormat("Found {0} errors related to " +
                               "distribution of the subscription named '{1}' to the target location '{2}'.",
                               errors,
                               distribution.SubscriptionPolicy.IdentityTag == defaultSubscriptionIdentityTag ? "Recommended" : distribution.SubscriptionPolicy.Name,
                               distribution.TargetSite.Location.Address);
            }

            modified |= distributionErrors > 0;
            log.InfoFormat("Found a total of {0} distribution errors.", distributionErrors);

            return modified;
        }
        #endregion
    }

}
