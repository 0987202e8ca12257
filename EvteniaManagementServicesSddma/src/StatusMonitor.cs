namespace Evtenia.Management.Services.Sddma
{
    using System;
    using System.Linq;
    using Evtenia.Management;
    using Evtenia.Management.Common;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Notifications;
    using Evtenia.Management.Protocol.Parser;
    using Evtenia.Management.Sddma;
    using Spring.Objects.Factory;
    using log4net;
    using Evtenia.Management.Protocol;
    using Error = Evtenia.Management.Notifications.Error;
    using Exception = System.Exception;
using MigrationResult = Evtenia.Management.Sddma.MigrationResult;

    /// <summary>
    /// Monitors an update manager's status and other things.
    /// </summary>
    /// <remarks>
    /// If you want to get status for a registered update
    /// manager then you need to create a new
    /// <see cref="IStatusMonitor"/> object and start
    /// it to receive the status for that update manager.
    /// </remarks>
    internal sealed class StatusMonitor : IStatusMonitor, IObjectFactoryAware
    {
        /// <summary>
        /// Logging object.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(StatusMonitor));
        /// <summary>
        /// The identity of the management application (used in the registry).
        /// </summary>
        private static readonly string managementApplicationTag = "EvteniaMA";
        /// <summary>
        /// The XML infoset tag names used to indicate updating success.
        /// </summary>
        private static readonly string[] SuccessResults = new string[]
        {
            "NullSuccess",
            "NonNullSuccess"
        };
        /// <summary>
        /// The release Id (subscription Id) for Evtenia Management Application.
        /// </summary>
        private static string evteniaMAReleaseId = string.Empty;
        /// <summary>
        /// The catch-all monitoring ticket.
        /// </summary>
        public const string CatchAllMonitorTicket = "{61469E79-AFF5-495c-964D-8A78EDE5F604}";
        /// <summary>
        /// Object that updates server entity objects from status messages.
        /// </summary>
        private readonly ServerObjectUpdater objectUpdater = new ServerObjectUpdater();
        /// <summary>
        /// Object used for locking.
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusMonitor"/> class.
        /// </summary>
        public StatusMonitor()
        {
            // Defaults to the catch-all ticket so a monitor is treated as catch-all until Start
            // registers it and replaces the ticket with the one the receiver returns.
            this.Ticket = CatchAllMonitorTicket;
        }
        /// <summary>
        /// Gets the state of the latest status recevied that belongs to the server
        /// specified by the identity tag passed to the Start method.
        /// </summary>
        /// <value>
        /// null if no status messages have arrived or if the monitor is
        /// the catch all status monitor.
        /// </value>
        public IServerStatus LatestStatus
        {
            get;
            private set;
        }
        /// <summary>
        /// Provides access to the factory used to create various components.
        /// </summary>
        public IObjectFactory ObjectFactory
        {
            private get;
            set;
        }
        /// <summary>
        /// Gets or sets an object that provides access to the Predefined Subscriptions infoset (dsc file).
        /// </summary>
        /// <value>The predefined subscriptions provider.</value>
        internal IPredefinedSubscriptionsProvider PredefinedSubscriptionsProvider
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets an object that provides access to lower level details of
        /// SDDMA Messaging.
        /// </summary>
        internal IServerMessageReceiver MessageReceiver
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the explicit service object.
        /// </summary>
        internal ISddmaService Service
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the explicit <see cref="IAuthoritativeServerSelector"/> object.
        /// </summary>
        internal IAuthoritativeServerSelector AuthoritativeServerSelector
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the supplemental data handler.
        /// </summary>
        internal ISupplementalDataHandler SupplementalDataHandler
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the notifications service.
        /// </summary>
        internal INotificationsService NotificationsService
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the failure handler object.
        /// </summary>
        internal ServerFailureHandler ServerFailureHandler
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the system environment.
        /// </summary>
        internal ISystemEnvironment SystemEnvironment
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the current ticket being used to monitor status.
        /// </summary>
        /// <value>null if no ticket is in use.</value>
        internal string Ticket
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets or sets the identity of the server being monitored.
        /// </summary>
        private string IdentityTag
        {
            get;
            set;
        }
        /// <summary>
        /// The handler for status messages.
        /// </summary>
        /// <param name="ticket">The ticket.</param>
        /// <param name="statusData">A status message.</param>
        /// <param name="server">The server.</param>
        public void HandleStatus(string ticket, IServer server, status statusData)
        {
            // The ticket must be the one this monitor registered; a message for another ticket
            // means the observer was wired to the wrong monitor.
            Contract.Requires(!string.IsNullOrEmpty(ticket), "ticket cannot be null or empty.");
            Contract.Requires(statusData != null, "statusData cannot be null.");

            Contract.Assert(!string.IsNullOrEmpty(this.Ticket));
            Contract.Assert((this.Ticket == ticket),
                string.Format("Called back with the wrong ticket ({0} instead of {1}).", ticket, this.Ticket));

            UpdateManagerStatus updateManagerStatus;
            // Status messages whose item is not an update manager status are dropped before
            // LatestStatus changes, so LatestStatus only ever reflects update manager messages.
            if (TryGetUpdateManagerStatus(statusData, out updateManagerStatus) == false)
            {
                log.Warn("Update manager status not found.");
                return;
            }
            Contract.Assert(updateManagerStatus != null);

            // A copy of the server status is taken here, before the catch-all check, so even a
            // server-specific monitor records the latest status.
            this.LatestStatus = new ServerStatus(server.Status);

            // All of the processing below runs only for the catch-all monitor; server-specific
            // monitors only record LatestStatus.
            if (this.Ticket == CatchAllMonitorTicket)
            {
                // Self-update packages are taken only from the local server's status, never from a
                // remote one.
                if (server.IsLocal == true)
                {
                    log.Info("Checking for self-update information in status message from the local server.");
                    if (!this.ExtractUpdateInfoAndRaiseEvent(updateManagerStatus))
                    {
                        log.Warn("Could not or did not extract self-update information.");
                    }
                }

                bool installingSus = false;
                // While the SusInstall variable reads true, only the single authoritative server
                // may supply currency data. If the variable is missing or false, any candidate
                // top-level server is accepted instead.
                if (this.SystemEnvironment.TryGetBoolValue(
                        Management.SystemVariableName.AcceptCurrencyDataOnlyFromAuthoritativeServer.ToString(),
                        out installingSus)
                    && installingSus == true)
                {
                    string sus = this.AuthoritativeServerSelector.GetServerIdentityTag();
                    // A null authoritative tag means no server is authoritative, so the currency
                    // data is ignored rather than accepted from any server.
                    if (sus == null || sus != server.IdentityTag)
                    {
                        log.Info("Ignoring currency data as server is not authoritative.");
                    }
                    else
                    {
                        log.Info("Accepting currency data as server is authoritative.");
                        this.ExtractCurrencyData(server, updateManagerStatus);
                    }
                }
                else
                {
                    string[] candidates = this.AuthoritativeServerSelector.GetCandidateServerIdentityTags();
                    Contract.Assert(candidates != null, "candidateServerIdentityTags is unexpectedly null.");
                    if (candidates.Contains(server.IdentityTag))
                    {
                        log.Info("Accepting currency data as server is top-level.");
                        this.ExtractCurrencyData(server, updateManagerStatus);
                    }
                    else
                    {
                        log.Info("Ignoring currency data as server is not top-level.");
                    }
                }

                // Since the catch-all monitor is also used by all update managers rather than
                // the authoritative update manager (for the self-update only), we can check
                // the overall result here.  Note it is better to use nested if-statements than
                // a series of LINQ components because:
                // 1) readability is greater
                // 2) Red Gate .Net Reflector (v6.5.1.878) hiccups on LINQ queries that are nested 3 or
                //    more levels deep which causes managed hosts to stop checking for updates.
                bool failureDetected;
                // A missing updateOperation array counts as a failure. Operations that have not
                // finished yet (a null finishedResult) are never counted as failures.
                if (updateManagerStatus.updateOperation == null
                    || updateManagerStatus.updateOperation.Any(
                        updateOperation =>
                            (updateOperation.finishedResult != null)
                            && (SuccessResults.Contains(updateOperation.finishedResult) == false)) == true)
                {
                    failureDetected = true;
                }
                else if (updateManagerStatus.distributionGroup != null
                         && updateManagerStatus.distributionGroup.Any(
                                distributionGroup =>
                                    (distributionGroup.distribution != null)
                                    && distributionGroup.distribution.Any(
                                        distribution =>
                                        (distribution.deliveryResult != null)
                                        && (SuccessResults.Contains(distribution.deliveryResult) == false))))
                {
                    failureDetected = true;
                }
                else
                {
                    failureDetected = false;
                }

                // Outstanding errors are always cleared first, so errors from an earlier status
                // disappear once a clean status arrives; they are re-raised only if this status
                // still fails.
                this.ServerFailureHandler.ClearOutstandingErrors(server);
                if (failureDetected == true)
                {
                    Contract.Assert(this.ServerFailureHandler != null);
                    this.ServerFailureHandler.ScanStatusForErrors(server);
                }

                // The reboot alert is re-evaluated on every status message: any pending alert is
                // cleared and raised again only if a reboot is still required.
                this.HandleRebootRequestIfPresent(server);

                // MCS indicates that we need to continue to support a situation where migration
                // is disabled at the client as we prepare for an eventual ramp-down.  The net
                // effect of this situation is that there needs to a bit of logic here to toggle
                // 'migration' as completed or not.  Eventually such toggling should be done closer
                // to where a migration might be triggered.
                if (!this.IsMigrationEnabled())
                {
                    log.Info("Migration is not enabled");
                    // A server with no migration, or with an incomplete one, is marked as
                    // completed, so later messages do not repeat this while its status stays
                    // Completed.
                    if (server.MigrationStatus == MigrationStatus.NotStarted
                        || server.MigrationResult == MigrationResult.NotAvailable)
                    {
                        this.SimulateMigrationCompleted(server.IdentityTag);
                    }
                }
                else
                {
                    log.Info("Migration is enabled.");
                    // Migration is started only for servers that have never begun one; servers
                    // that are already migrating or finished are left alone.
                    if (server.MigrationStatus == MigrationStatus.NotStarted)
                    {
                        IMigrationService migrationService =
                            this.ObjectFactory.GetObject("MigrationService") as IMigrationService;
                        Contract.Assert(migrationService != null);
                        migrationService.Start(server.IdentityTag);
                    }
                }
            }

            // else ignore:  this status arrived for some other monitor
        }
        /// <summary>
        /// Start monitoring status messages for a server specified by the unique identifier tag passed
        /// to this method.
        /// </summary>
        /// <param name="serverIdentityTagArg">Identity tag of a server to monitor.</param>
        /// <remarks>
        /// If the identity tag is an empty string, the status monitor will monitor the status messages
        /// from all servers.
        /// </remarks>
        public void Start(string serverIdentityTagArg)
        {
            Contract.Requires(serverIdentityTagArg != null, "serverIdentityTagArg cannot be null.");

            // An empty tag means all servers; the receiver is expected to hand back the catch-all
            // ticket for it, which the assert checks.
            if (serverIdentityTagArg.Length == 0)
            {
                this.IdentityTag = string.Empty;
                this.Ticket = this.MessageReceiver.RegisterStatusObserver(this.IdentityTag, this.HandleStatus);
                Contract.Assert(this.Ticket == CatchAllMonitorTicket);
                // LatestStatus is reset on every Start, so it never carries a status from an
                // earlier registration.
                this.LatestStatus = null;
                log.Info("Started the catch-all status monitor.");
            }
            else
            {
                this.IdentityTag = serverIdentityTagArg;
                this.Ticket = this.MessageReceiver.RegisterStatusObserver(this.IdentityTag, this.HandleStatus);
                this.LatestStatus = null;
                log.InfoFormat("Now monitoring server {0} for status changes.", serverIdentityTagArg);
            }
        }
        /// <summary>
        /// Stop monitoring, if and only if <see cref="Start"/> has previously been called.
        /// </summary>
        public void Stop()
        {
            // Unregisters using the tag and ticket from the last Start. Before Start is called,
            // the ticket is still the catch-all default.
            this.MessageReceiver.UnregisterStatusObserver(this.IdentityTag, this.Ticket);
        }
        /// <summary>
        /// Extract a self-update timestamp and location from an update manager status message.
        /// </summary>
        /// <param name="selfId">The subscription Id of a self-update.</param>
        /// <param name="statusItem">The status message from an update manager.</param>
        /// <param name="timeStamp">The timestamp of a successfully completed self-update.</param>
        /// <param name="location">The location of the package for a self-update.</param>
        /// <returns>True iff the status message contained information about the given self-update.</returns>
        private static bool ExtractSelfUpdateInfo(
            string selfId,
            UpdateManagerStatus statusItem,
            out DateTime timeStamp,
            out string location)
        {
            Contract.Requires(string.IsNullOrEmpty(selfId) == false);
            Contract.Requires(statusItem != null);

            // The outputs are initialized first so callers see MinValue and an empty location when
            // false is returned.
            location = string.Empty;
            timeStamp = DateTime.MinValue;

            DistributionGroupStatus[] distributionGroups = statusItem.distributionGroup ?? new DistributionGroupStatus[0];
            foreach (DistributionGroupStatus distributionGroup in distributionGroups)
            {
                Contract.Assert(distributionGroup != null);

                DistributionStatus[] distributions = distributionGroup.distribution ?? new DistributionStatus[0];
                foreach (DistributionStatus distribution in distributions)
                {
                    Contract.Assert(distribution != null);
                    Contract.Assert(distribution.subscriptionId != null);
                    // Only the first distribution that matches the subscription and has a
                    // parseable last non-null delivery time is used; the others are not examined.
                    if (distribution.subscriptionId == selfId
                        && string.IsNullOrEmpty(distribution.lastNonNullDeliveryAt) == false
                        && DateTime.TryParse(distribution.lastNonNullDeliveryAt, out timeStamp) == true)
                    {
                        Contract.Assert(distribution.distributionSite != null);
                        Contract.Assert(distribution.distributionSite.Item != null);
                        Contract.Assert(distribution.distributionSite.Item is Custom);
                        // The package location is the URI of the distribution site item, which the
                        // asserts require to be a Custom site.
                        location = ((Custom)distribution.distributionSite.Item).uri;

                        Contract.Ensures(timeStamp > DateTime.MinValue);
                        Contract.Ensures(!string.IsNullOrEmpty(location));
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Tries to get an update manager status from a given top-level status item.
        /// </summary>
        /// <param name="status">The top-level status item.</param>
        /// <param name="updateManagerStatus">Will be set to the <see cref="UpdateManagerStatus"/> object if it is found.</param>
        /// <returns>True iff the status item was found.</returns>
        private static bool TryGetUpdateManagerStatus(status status, out UpdateManagerStatus updateManagerStatus)
        {
            Contract.Requires(status != null);
            Contract.Requires(status.Item != null);

            // Any other item type yields null, which the caller treats as not found.
            updateManagerStatus = status.Item as UpdateManagerStatus;

            return updateManagerStatus != null;
        }
        /// <summary>
        /// Extract supplemental data updates from a status message and notify anyone listening of that update.
        /// </summary>
        /// <param name="updateManagerStatus">The status message.</param>
        /// <returns>True iff an update was successfully extracted and the notification was raised.</returns>
        private bool ExtractUpdateInfoAndRaiseEvent(UpdateManagerStatus updateManagerStatus)
        {
            Contract.Requires(updateManagerStatus != null, "updateManagerStatus cannot be null");

            if (this.SupplementalDataHandler == null)
            {
                log.Warn("No supplemental data handler to notify, so won't check the status message for self-update information.");
                return false;
            }

            DateTime timeStamp = DateTime.MinValue;
            string location = null;

            // Determine the release Id (subscription Id) from registry
            if (string.Compare(evteniaMAReleaseId, string.Empty) == 0)
            {
                Contract.Assert(this.PredefinedSubscriptionsProvider != null, @"Predefined subscriptions provider object has not been set");
                evteniaMAReleaseId = this.PredefinedSubscriptionsProvider.RetrieveReleaseIdByTag(managementApplicationTag);

                if (string.Compare(evteniaMAReleaseId, string.Empty, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    log.Info("Self-update release Id not found in registry.");
                    return false;
                }

                log.Info("Self-update release Id has been obtained from registry.");
            }

            // Get the information about the location of the self-update package.
            if (!ExtractSelfUpdateInfo(evteniaMAReleaseId, updateManagerStatus, out timeStamp, out location))
            {
                log.Info("Self-update information not found in status message.");
                return false;
            }

            Contract.Assert(timeStamp > DateTime.MinValue);
            Contract.Assert(!string.IsNullOrEmpty(location));

            log.Info("Self-update information found. Sending update notified event.");

            // A handler exception is logged and turned into a false return, so one bad self-update
            // does not stop the rest of status handling.
            try
            {
                this.SupplementalDataHandler.HandleSupplementalDataUpdate(location, timeStamp);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Supplemental data update failed.\nDetails: {0}", ex);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Extracts the currency data found in the update manager status message and stores it in the DB.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="updateManagerStatus">
        /// The currency data is taken from this object.
        /// </param>
        private void ExtractCurrencyData(IServer server, UpdateManagerStatus updateManagerStatus)
        {
            Contract.Requires(updateManagerStatus != null, "updateManagerStatus cannot be null.");

            IUnitOfWork unitOfWork = this.Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            ICurrencyEntityRepository currencyEntityRepository = this.Service.CreateCurrencyEntityRepository(unitOfWork);

            // A missing currency block, or one with a null entity list, stores nothing and leaves
            // the existing package information unexpired.
            CurrencyEntityStatus[] currencyEntities =
                updateManagerStatus.currency != null ? updateManagerStatus.currency.entity : new CurrencyEntityStatus[0];

            if (currencyEntities != null && currencyEntities.Length > 0)
            {
                // Existing package information for the endpoint is expired before the new entities
                // are added, and both happen in the same unit of work.
                currencyEntityRepository.ExpireCurrentPackageInformation(server.EndpointId);

                for (int x = 0; x < currencyEntities.Length; x++)
                {
                    CurrencyEntityStatus currencyStatus = currencyEntities[x];
                    log.Info(string.Format("Found currency entity for {0} {1}.", currencyStatus.line, currencyStatus.version));
                    ICurrencyEntity currencyEntity =
                        new CurrencyEntity(
                            server,
                            currencyStatus.line,
                            currencyStatus.version,
                            currencyStatus.engineVersion,
                            currencyStatus.virusDataVersion,
                            currencyStatus.idesChecksum,
                            currencyStatus.rollout);
                    currencyEntityRepository.Add(currencyEntity);
                }
            }

            // Commit runs even when no entities were found.
            unitOfWork.Commit();
        }
        /// <summary>
        /// Is migration enabled at the client.
        /// </summary>
        /// <returns>True if migration is enabled at client.</returns>
        private bool IsMigrationEnabled()
        {
            Contract.Assert(this.SystemEnvironment != null);
            bool result = false;
            // If the variable is missing or unreadable, migration is treated as disabled.
            this.SystemEnvironment.TryGetBoolValue(SystemVariableName.EnableMigration.ToString(), out result);
            return result;
        }
        /// <summary>
        /// Simulate a migration upon receipt of a status message from an update manager.
        /// </summary>
        /// <param name="identityTag">The unique identifier for a server.</param>
        private void SimulateMigrationCompleted(string identityTag)
        {
            IUnitOfWork unitOfWork = this.Service.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            IServerRepository repository = this.Service.CreateServerRepository(unitOfWork);
            Contract.Assert(repository != null);
            // The server is fetched again through this unit of work so that the migration changes
            // are committed through it.
            IServer server = repository.GetByIdentityTag(identityTag);
            Contract.Assert(server != null);
            server.MigrationStatus = MigrationStatus.Completed;
            server.MigrationResult = MigrationResult.Success;
            unitOfWork.Commit();
        }
        /// <summary>
        /// Handles the cases when SUM needs rebooting. This method checks
        /// whether it needs to clear a pending reboot request against SUM
        /// and/or create a new one if SUM needs rebooting.
        /// </summary>
        /// <param name="server">The server.</param>
        private void HandleRebootRequestIfPresent(IServer server)
        {
            Contract.Requires(server != null, "server cannot be null.");
            bool isRebootRequestPending = this.IsServerRebootPending(server);
            bool isRebootNowRequired = server.Status.RebootRequired;

            // Clearing happens before raising, so at most one fresh reboot alert exists per server
            // after this method.
            if (isRebootRequestPending == true)
            {
                log.InfoFormat("Clearing a pending reboot request for update manager host {0}.", server.Name);
                this.ClearRebootRequiredAlert(server);
            }

            if (isRebootNowRequired == true)
            {
                log.InfoFormat("The update manager host {0} now needs to be rebooted.", server.Name);
                this.RaiseRebootRequiredAlert(server);
            }
        }
        /// <summary>
        /// Determines whether an existing reboot request is already pending against SUM for a given server.
        /// </summary>
        /// <param name="server">The server to check reboot request against.</param>
        /// <returns>
        /// True if a reboot request is already pending against SUM for a given server.
        /// </returns>
        private bool IsServerRebootPending(IServer server)
        {
            Contract.Requires(server != null);
            log.InfoFormat(
                "Checking if a reboot required alert is pending against the update manager on {0}.",
                server.Name);
            Contract.Assert(this.NotificationsService != null);
            IUnitOfWork unitOfWork = this.NotificationsService.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            IErrorRepository errorRepository = this.NotificationsService.CreateErrorRepository(unitOfWork);
            Contract.Assert(errorRepository != null);
            const string AlertSource = "SDDMALERT";
            const string AlertProtocol = "SUMStatus";
            var existingAlertsOnServer =
                errorRepository.GetWorstErrorForEachEndpoint(
                    new[] { server.EndpointId }, 
                    AlertSource, 
                    AlertProtocol).Cast<IError>();
            // This code marks a reboot-required alert; the same value is used when the alert is
            // raised.
            bool isRebootRequestPending =
                existingAlertsOnServer.Any(match => match.Code == -2147220443);

            // Explicitly discarding the unit of work to be prefectly clear that this
            // method does not change any states.
            unitOfWork.Discard();

            log.InfoFormat(
                "There is {0} reboot request pending against the update manager on {1}.",
                isRebootRequestPending ? "a" : "no",
                server.Name);

            return isRebootRequestPending;
        }
        /// <summary>
        /// Raises a reboot required alert against SUM for a given server.
        /// </summary>
        /// <param name="server">The server to check reboot request against.</param>
        private void RaiseRebootRequiredAlert(IServer server)
        {
            Contract.Requires(server != null);
            log.InfoFormat(
                "Raising the reboot required alert against update manager on {0}.",
                server.Name);
            Contract.Assert(this.NotificationsService != null);
            IUnitOfWork unitOfWork = this.NotificationsService.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            IErrorRepository errorRepository = this.NotificationsService.CreateErrorRepository(unitOfWork);
            Contract.Assert(errorRepository != null);
            const string RebootRequiredNotificationName = "RebootRequired";
            const string SusStatusNotificationFeature = "SUMStatus";
            const string AlertSource = "SDDMALERT";
            const string AlertProtocol = "SUMStatus";
            ITranslatable errorTranslatable =
                new TranslatableEntity(
                    RebootRequiredNotificationName,
                    SusStatusNotificationFeature);
            // This error uses the same source, protocol and code that IsServerRebootPending looks
            // for.
            IError error =
                new Error(
                    server.EndpointId,
                    AlertSource,
                    AlertProtocol,
                    DateTime.UtcNow,
                    string.Empty,
                    -2147220443,
                    errorTranslatable,
                    true);
            errorRepository.Add(error);
            unitOfWork.Commit();

            Contract.Assert(this.Service != null);
            // Ticking the notification clock lets the new alert be picked up for notification.
            this.Service.ClockTicker.Tick(ClockName.Alert);
        }
        /// <summary>
        /// Clears a reboot required alert in SUM-Status protocol for a given server.
        /// </summary>
        /// <param name="server">The server to check reboot request against.</param>
        private void ClearRebootRequiredAlert(IServer server)
        {
            Contract.Requires(server != null);
            log.InfoFormat(
                "Clearing the reboot required alert against update manager on {0}.",
                server.Name);
            const string AlertSource = "SDDMALERT";
            const string AlertProtocol = "SUMStatus";
            Contract.Assert(this.NotificationsService != null);
            this.NotificationsService.ClearOutstandingErrors(
                server.EndpointId,
                AlertSource,
                AlertProtocol);
            Contract.Assert(this.Service != null);
            // Ticking the notification clock lets the cleared alert be reflected in notifications.
            this.Service.ClockTicker.Tick(ClockName.Alert);
        }
    }
}
