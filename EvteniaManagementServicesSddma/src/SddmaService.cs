namespace Evtenia.Management.Services.Sddma
{
    using System;
    using System.Collections.Generic;

    using log4net;

    using Microsoft.Win32;

    using Spring.Objects.Factory;
    using Evtenia.Management.Auditing.Interfaces;
    using Evtenia.Management.Data.Sddma;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Sddma;
    using Evtenia.Management.Sddma.Dali;

    /// <summary>
    /// This class implements the SddmaService interface.
    /// </summary>
    internal sealed class SddmaService : ISddmaService, IObjectFactoryAware, IUserSessionAware
    {
        #region constants for server policy types

        /// <summary>
        /// These are the policy types every server carries; the ApplyAll, ResetAll and
        /// EnsureServerHasPolicies loops run in this order, and ResetPolicy accepts only types in
        /// this list.
        /// </summary>
        private static readonly List<PolicyType> ServerPolicyTypes = new List<PolicyType>
        {
            PolicyType.UpdateManagerUpstream,
            PolicyType.UpdateManagerDownstream,
            PolicyType.UpdateManagerSubscription,
            PolicyType.UpdateManagerGeneral,
            PolicyType.UpdateManagerSchedule
        };

        #endregion
        #region member variables

        /// <summary>
        /// A <see cref="ILog"/> object used for logging information.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SddmaService));

        // The following is an object for thread synchronization
        private static readonly object locker = new object();

        /// <summary>
        /// Stays null until Spring or a caller sets UserSession; while it is null, units of work
        /// keep their default user session and no audit events are written.
        /// </summary>
        private IUserSession userSession;

        private IObjectFactory objectFactory;

        /// <summary>
        /// The messaging agent for reaching other agents installed on the endpoints.
        /// </summary>
        private IServerMessageReceiver sender;
        /// <summary>
        /// An object for getting the date and time.
        /// </summary>
        private IClockTicker clockTicker;
        /// <summary>
        /// An object for getting locations of resources from the system.
        /// </summary>
        private ISystemEnvironment systemEnvironment;

        private IAuditEventFactory auditEventFactory;

        #endregion

        #region constructors

        /// <summary>
        /// Creates the SddmaService object.
        /// </summary>
        public SddmaService()
        {
        }

        #endregion

        #region java-esque accessors

        /// <summary>
        /// The object factory of the SDDMA service.
        /// </summary>
        /// <remarks>
        /// This property is required by Spring.
        /// </remarks>
        /// <value>An IObjectFactory object.</value>
        public IObjectFactory ObjectFactory
        {
            get
            {
                Contract.Ensures(this.objectFactory != null);
                return this.objectFactory;
            }

            set
            {
                Contract.Requires(value != null);
                this.objectFactory = value;
            }
        }

        /// <summary>
        /// The messaging agent for reaching other agents installed on endpoints.
        /// </summary>
        /// <value>The agent messaging interface.</value>
        internal IServerMessageReceiver Sender
        {
            get
            {
                return this.sender;
            }
            set
            {
                this.sender = value;
            }
        }

        /// <summary>
        /// An object for getting the date and time.
        /// </summary>
        /// <value>The clock ticker object.</value>
        public IClockTicker ClockTicker 
        { 
            get
            {
                return this.clockTicker;
            }

            internal set
            {
                this.clockTicker = value;
            }
        }

        /// <summary>
        /// An object for getting the locations of Evtenia resources.
        /// </summary>
        /// <value>The systemEnvironment object.</value>
        public ISystemEnvironment SystemEnvironment
        {
            get
            {
                return this.systemEnvironment;
            }

            internal set
            {
                this.systemEnvironment = value;
            }
        }

        /// <summary>
        /// The object factory for creating audit events.
        /// </summary>
        /// <value>The object for creating audit events.</value>
        public IAuditEventFactory AuditEventFactory
        {
            get
            {
                return this.auditEventFactory;
            }

            internal set
            {
                this.auditEventFactory = value;
            }
        }

        #endregion

        #region ISddmaService members

        /// <summary>
        /// Creates an object for accessing locations for updating within the SDDMA service.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="ILocationRepository"/></returns>
        public ILocationRepository CreateLocationRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new LocationRepository(unitOfWork, this.ClockTicker);
        }
        
        /// <summary>
        /// Creates an object for accessing servers within the SDDMA service.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="IServerRepository"/></returns>
        public IServerRepository CreateServerRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new ServerRepository(unitOfWork, this.ClockTicker);
        }

        /// <summary>
        /// Creates a new <see cref="IUnitOfWork"/> object.
        /// </summary>
        /// <returns>The new <see cref="IUnitOfWork"/> object</returns>
        public IUnitOfWork CreateUnitOfWork()
        {
            // Each call asks Spring for "UnitOfWork", so every caller gets its own unit of work to
            // commit or discard.
            var unitOfWork = (IUnitOfWork)this.ObjectFactory.GetObject("UnitOfWork");
            // Binding the user session routes the unit of work's database session to that user's
            // database.
            if (this.userSession != null)
            {
                unitOfWork.DatabaseSessionHolder.UserSession = this.userSession;
            }

            return unitOfWork;
        }

        /// <summary>
        /// Creates an object for accessing upstream policies.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="IUpstreamPolicyRepository"/></returns>
        public IUpstreamPolicyRepository CreateUpstreamPolicyRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new UpstreamPolicyRepository(unitOfWork, this);
        }

        /// <summary>
        /// A <see cref="IUpstreamPolicyFactory"/> object.
        /// </summary>
        /// <remarks>
        /// Use this object to get new upstream policy domain objects.
        /// </remarks>
        public IUpstreamPolicyFactory UpstreamPolicyFactory
        {
            get 
            { 
                return new UpstreamPolicyFactory();
            }
        }
        /// <summary>
        /// Creates an object for accessing downstream policies.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="IDownstreamPolicyRepository"/></returns>
        public IDownstreamPolicyRepository CreateDownstreamPolicyRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new DownstreamPolicyRepository(unitOfWork, this);
        }

        /// <summary>
        /// A <see cref="IDownstreamPolicyFactory"/> object.
        /// </summary>
        /// <remarks>
        /// Use this object to get new downstream policy domain objects.
        /// </remarks>
        public IDownstreamPolicyFactory DownstreamPolicyFactory
        {
            get 
            { 
                return new DownstreamPolicyFactory();
            }
        }

        /// <summary>
        /// Creates an object for accessing server subscription policies.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="IServerSubscriptionPolicyRepository"/></returns>
        public IServerSubscriptionPolicyRepository CreateServerSubscriptionPolicyRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new ServerSubscriptionPolicyRepository(unitOfWork, this);
        }

        /// <summary>
        /// A <see cref="IServerSubscriptionPolicyFactory"/> object.
        /// </summary>
        /// <remarks>
        /// Use this object to get new server subscription policy domain objects.
        /// </remarks>
        public IServerSubscriptionPolicyFactory ServerSubscriptionPolicyFactory
        {
            get 
            { 
                return new ServerSubscriptionPolicyFactory();
            }
        }
        
        /// <summary>
        /// Creates an object for accessing currency entities.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="ICurrencyEntityRepository"/></returns>
        public ICurrencyEntityRepository CreateCurrencyEntityRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new CurrencyEntityRepository(unitOfWork, this);
        }
        
        /// <summary>
        /// Gets a value indicating whether a local server exists in the list of servers.
        /// </summary>
        /// <value>The value indicating whether a local server exists in the list of servers</value>
        public bool IsLocalServerPresent
        {
            get
            {
                // This getter opens and discards its own unit of work, so it reads committed state
                // only and changes nothing.
                IUnitOfWork unitOfWork = this.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null);
                IServerRepository repository = this.CreateServerRepository(unitOfWork);
                Contract.Assert(repository != null);

                var returnValue = false;
                // The lookup reports a missing local server by throwing GeneralException, so the
                // exception is what yields false.
                try
                {
                    IServer server = repository.GetLocalServer();
                    Contract.Assert(server != null);
                    returnValue = true;
                }
                catch (GeneralException)
                {
                    // No local server was found, no need to do anything
                }

                // Discard is not in a finally block, so an exception other than GeneralException
                // leaves this unit of work undiscarded.
                unitOfWork.Discard();

                return returnValue;
            }
        }
        
        /// <summary>
        /// Creates an object for accessing downloading subscription policies.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="ISubscriptionPolicyRepository"/></returns>
        public ISubscriptionPolicyRepository CreateSubscriptionPolicyRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new SubscriptionPolicyRepository(unitOfWork, this);
        }

        /// <summary>
        /// A <see cref="ISubscriptionPolicyFactory"/> object.
        /// </summary>
        /// <remarks>
        /// Use this object to get new subscription policy domain objects.
        /// </remarks>
        public ISubscriptionPolicyFactory SubscriptionPolicyFactory
        {
            get 
            { 
                return new SubscriptionPolicyFactory(this);
            }
        }

        /// <summary>
        /// Creates an object for accessing product release data objects.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="IProductReleasesDataRepository"/></returns>
        public IProductReleasesDataRepository CreateProductReleasesDataRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new ProductReleasesDataRepository(unitOfWork, this);
        }

        /// <summary>
        /// Creates an object for accessing the bootstrap data.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="IBootstrapDataRepository"/></returns>
        public IBootstrapDataRepository CreateBootstrapDataRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new BootstrapDataRepository(unitOfWork, this);
        }

        /// <summary>
        /// A <see cref="ILocationFactory"/> object.
        /// </summary>
        /// <remarks>
        /// Use this object to get new location domain objects.
        /// </remarks>
        public ILocationFactory LocationFactory
        {
            get 
            {
                return new LocationFactory();
            }
        }

        /// <summary>
        /// A <see cref="IUpdatingPolicyFactory"/> object.
        /// </summary>
        /// <remarks>
        /// Use this object to get new update policy domain objects.
        /// </remarks>
        public IUpdatingPolicyFactory UpdatingPolicyFactory
        {
            get
            {
                return new UpdatingPolicyFactory();
            }
        }

        /// <summary>
        /// A <see cref="IUpdateLocationFactory"/> object.
        /// </summary>
        /// <remarks>
        /// Use this object to get new update location domain objects.
        /// </remarks>
        public IUpdateLocationFactory UpdateLocationFactory
        {
            get
            {
                return new UpdateLocationFactory();
            }
        }

        /// <summary>
        /// Creates an object for accessing update policies.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="IUpdatingPolicyRepository"/></returns>
        public IUpdatingPolicyRepository CreateUpdatingPolicyRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new UpdatingPolicyRepository(unitOfWork, this);
        }

        /// <summary>
        /// Creates an object for accessing schedule policies.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="ISchedulePolicyRepository"/></returns>
        public ISchedulePolicyRepository CreateSchedulePolicyRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new SchedulePolicyRepository(unitOfWork, this);
        }

        /// <summary>
        /// A <see cref="ISchedulePolicyFactory"/> object.
        /// </summary>
        /// <remarks>
        /// Use this object to get new schedule policy objects.
        /// </remarks>
        public ISchedulePolicyFactory SchedulePolicyFactory
        {
            get
            {
                return new SchedulePolicyFactory();
            }
        }

        /// <summary>
        /// Creates an object for accessing general policies.
        /// </summary>
        /// <param name="unitOfWork">The transaction controller for the new repository to use</param>
        /// <returns>The new <see cref="IGeneralPolicyRepository"/></returns>
        public IGeneralPolicyRepository CreateGeneralPolicyRepository(IUnitOfWork unitOfWork)
        {
            Contract.Requires(unitOfWork != null);
            return new GeneralPolicyRepository(unitOfWork, this);
        }

        /// <summary>
        /// Publishes the specified policy for a server.
        /// </summary>
        /// <param name="server">The server to whom to publish the policy</param>
        /// <param name="policyType">The type of policy to publish</param>
        /// <remarks>Requires that the server have a non-empty endpoint address.</remarks>
        public void ApplyPolicy(IServer server, PolicyType policyType)
        {
            Contract.Requires(server != null);
            Contract.Requires(!string.IsNullOrEmpty(server.EndpointAddress));
            
            // The policy is made to exist and committed before it is sent, so the endpoint never
            // receives a policy that is not in the database.
            this.EnsureServerHasPolicy(server, policyType);
            this.Sender.SendPolicy(new Endpoint(server.EndpointAddress), policyType);
        }

        /// <summary>
        /// Publish to a server all policies that apply to that type of server.
        /// </summary>
        /// <param name="server">The server to whom to publish the policies</param>
        public void ApplyAllPolicies(IServer server)
        {
            Contract.Requires(server != null);

            // Auditing happens only when a user session is set; otherwise auditEvent stays null
            // and the using statement below is a no-op.
            IAuditEvent auditEvent = null;
            if (this.UserSession != null)
            {
                auditEvent = this.AuditEventFactory.Create(this.UserSession.SessionId, AuditAction.ApplyAllPolicies, AuditTargetType.Server, server.Name, AuditParameterType.Unknown, string.Empty, 0, string.Empty);
            }

            // If any policy send throws, SetSucceeded is skipped and the event is disposed without
            // being marked successful.
            using (auditEvent)
            {
                foreach (PolicyType policyType in ServerPolicyTypes)
                {
                    // Each type commits separately, so a failure partway leaves the earlier
                    // policies ensured and sent.
                    this.ApplyPolicy(server, policyType);
                }

                if (auditEvent != null)
                {
                    auditEvent.SetSucceeded(string.Empty);
                }
            }
        }

        /// <summary>
        /// Sets the specified policy to its default value for a server.
        /// </summary>
        /// <param name="server">The server to whom to publish the reset policy</param>
        /// <param name="policyType">The type of policy to reset</param>
        /// <remarks>
        /// Requires that the server have a non-empty identity tag and that the
        /// policy type is valid for the type of server to which the reset policy would be applied.
        /// </remarks>
        public void ResetPolicy(IServer server, PolicyType policyType)
        {
            Contract.Requires(server != null);
            Contract.Requires(!string.IsNullOrEmpty(server.IdentityTag));
            // The precondition guarantees one of the branches below matches; the final else is
            // unreachable for valid input.
            Contract.Requires(ServerPolicyTypes.Contains(policyType));

            IUnitOfWork unitOfWork = this.CreateUnitOfWork();
            if (policyType == PolicyType.UpdateManagerUpstream)
            {
                IUpstreamPolicyRepository repository = this.CreateUpstreamPolicyRepository(unitOfWork);
                IUpstreamPolicy policy = repository.GetByServer(server);
                policy.Reset();
            }
            else if (policyType == PolicyType.UpdateManagerDownstream)
            {
                IDownstreamPolicyRepository repository = this.CreateDownstreamPolicyRepository(unitOfWork);
                IDownstreamPolicy policy = repository.GetByServer(server);
                policy.Reset();
            }
            else if (policyType == PolicyType.UpdateManagerSubscription)
            {
                IServerSubscriptionPolicyRepository repository = this.CreateServerSubscriptionPolicyRepository(unitOfWork);
                IServerSubscriptionPolicy policy = repository.GetByServer(server);
                policy.Reset();
            }
            else if (policyType == PolicyType.UpdateManagerSchedule)
            {
                ISchedulePolicyRepository repository = this.CreateSchedulePolicyRepository(unitOfWork);
                ISchedulePolicy policy = repository.GetByServer(server);
                policy.Reset();
            }
            else if (policyType == PolicyType.UpdateManagerGeneral)
            {
                IGeneralPolicyRepository repository = this.CreateGeneralPolicyRepository(unitOfWork);
                IGeneralPolicy policy = repository.GetByServer(server);
                policy.Reset();
            }
            else
            {
                Contract.Assert(false, "Unexpected update manager policy type.");
            }

            // The reset is committed before it is sent so the endpoint receives the stored default
            // values.
            unitOfWork.Commit();

            // Only the identity tag is required; an empty endpoint address is not rejected before
            // sending, unlike in ApplyPolicy.
            this.Sender.SendPolicy(new Endpoint(server.EndpointAddress), policyType);
        }

        /// <summary>
        /// Sets to its default value all policies that apply to a server.
        /// </summary>
        /// <param name="server">The server to whom to publish the reset policies</param>
        public void ResetAllPolicies(IServer server)
        {
            Contract.Requires(server != null);
            foreach (PolicyType policyType in ServerPolicyTypes)
            {
                // Every type is reset and sent in its own unit of work, so an exception midway
                // leaves earlier types reset and later ones untouched.
                this.ResetPolicy(server, policyType);
            }
        }

        /// <summary>
        /// Tell the server to update.
        /// </summary>
        /// <param name="server">The server to update</param>
        /// <returns>an update monitor</returns>
        public IUpdateMonitor UpdateNow(IServer server)
        {
            // Unlike ApplyAllPolicies, server is not checked for null before server.Name is read.
            IAuditEvent auditEvent = null;
            if (this.UserSession != null)
            {
                auditEvent = this.AuditEventFactory.Create(this.UserSession.SessionId, AuditAction.UpdateNow, AuditTargetType.Server, server.Name, AuditParameterType.Unknown, string.Empty, 0, string.Empty);
            }
            using (auditEvent)
            {
                // The monitor comes from the Spring factory and is cast to the concrete
                // UpdateMonitor type, so the configured object must be that class.
                var monitor = (UpdateMonitor)this.ObjectFactory.GetObject("UpdateMonitor");
                Contract.Assert(monitor != null);

                // Async start the update.
                monitor.Start(server.IdentityTag, /*sendUpdateNow*/ true);

                Contract.Ensures(monitor != null);

                if (auditEvent != null)
                {
                    // Success here means only that the update was started; the outcome is reported
                    // through the returned monitor.
                    auditEvent.SetSucceeded(string.Empty);
                }

                return monitor;
            }
        }
        
        /// <summary>
        /// Ensure that a server has the two predefined locations. Add any missing location.
        /// </summary>
        /// <param name="server">The server to check</param>
        public void EnsureServerHasPredefinedLocations(IServer server)
        {
            Contract.Requires(server != null);
            
            IUnitOfWork unitOfWork = this.CreateUnitOfWork();            
            Contract.Assert(unitOfWork != null);
            ILocationRepository locationRepository = this.CreateLocationRepository(unitOfWork);
            Contract.Assert(locationRepository != null);
            
            // Every server gets the default target location, and the local server also gets the
            // self-update target. A missing address is detected by the GeneralException from
            // GetByAddress.
            Location locationTemplate = Location.CreateDefaultTargetLocation(server);
            try
            {
                locationRepository.GetByAddress(locationTemplate.Address);
            }
            catch (GeneralException)
            {
                locationRepository.Add(locationTemplate);
            }

            if (server.IsLocal == true)
            {
                locationTemplate = Location.CreateSelfUpdateTargetLocation(server);
                try
                {
                    locationRepository.GetByAddress(locationTemplate.Address);
                }
                catch (GeneralException)
                {
                    locationRepository.Add(locationTemplate);
                }
            }

            // Both additions are committed together, so either all missing locations are stored or
            // none.
            unitOfWork.Commit();
        }

        /// <summary>
        /// Ensure that a server has the policy. Add the missing policy.
        /// </summary>
        /// <param name="server">The server to check</param>
        /// <param name="policyType">The type of policy to check</param>
        public void EnsureServerHasPolicy(IServer server, PolicyType policyType)
        {
            Contract.Requires(server != null);
            Contract.Requires(!string.IsNullOrEmpty(server.IdentityTag));

            IUnitOfWork unitOfWork = this.CreateUnitOfWork();
            Contract.Assert(unitOfWork != null);
            // GetByServer is called only for its side effect; the asserts expect it to return a
            // policy for the server, and the commit persists any policy added by that call.
            switch (policyType)
            {
                case PolicyType.UpdateManagerUpstream:
                    IUpstreamPolicyRepository upstreamRepository = this.CreateUpstreamPolicyRepository(unitOfWork);
                    Contract.Assert(upstreamRepository != null);
                    IUpstreamPolicy upstreamPolicy = upstreamRepository.GetByServer(server);
                    Contract.Assert(upstreamPolicy != null);
                    break;
                    
                case PolicyType.UpdateManagerDownstream:
                    IDownstreamPolicyRepository downstreamRepository = this.CreateDownstreamPolicyRepository(unitOfWork);
                    Contract.Assert(downstreamRepository != null);
                    IDownstreamPolicy downstreamPolicy = downstreamRepository.GetByServer(server);
                    Contract.Assert(downstreamPolicy != null);
                    break;
                    
                case PolicyType.UpdateManagerSubscription:
                    IServerSubscriptionPolicyRepository serverSubscriptionRepository = this.CreateServerSubscriptionPolicyRepository(unitOfWork);
                    Contract.Assert(serverSubscriptionRepository != null);
                    IServerSubscriptionPolicy serverSubscriptionPolicy = serverSubscriptionRepository.GetByServer(server);
                    Contract.Assert(serverSubscriptionPolicy != null);
                    break;

                case PolicyType.UpdateManagerSchedule:
                    ISchedulePolicyRepository scheduleRepository = this.CreateSchedulePolicyRepository(unitOfWork);
                    Contract.Assert(scheduleRepository != null);
                    ISchedulePolicy schedulePolicy = scheduleRepository.GetByServer(server);
                    Contract.Assert(schedulePolicy != null);
                    break;

                case PolicyType.UpdateManagerGeneral:
                    IGeneralPolicyRepository generalRepository = this.CreateGeneralPolicyRepository(unitOfWork);
                    Contract.Assert(generalRepository != null);
                    IGeneralPolicy generalPolicy = generalRepository.GetByServer(server);
                    Contract.Assert(generalPolicy != null);
                    break;

                default:
                    // Types outside ServerPolicyTypes fall here; unlike ResetPolicy, this is
                    // checked only by an assertion.
                    Contract.Assert(false, "PolicyType has unexpected enumeration value.");
                    break;
            }

            unitOfWork.Commit();
        }
        
        /// <summary>
        /// Ensure that a server has all its policeis. Add any missing policies.
        /// </summary>
        /// <param name="server">The server to check</param>
        public void EnsureServerHasPolicies(IServer server)
        {
            Contract.Requires(server != null);
            foreach (PolicyType policyType in ServerPolicyTypes)
            {
                this.EnsureServerHasPolicy(server, policyType);
            }
        }

        /// <summary>
        /// Ensures that the default source location exists.  If it doesn't exist,
        /// it gets created.
        /// </summary>
        public void EnsureDefaultSourceLocationExists()
        {
            // Don't allow this to be done concurrently from multiple threads
            lock (locker)
            {
                IUnitOfWork unitOfWork = this.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null);
                ILocationRepository locationRepository = this.CreateLocationRepository(unitOfWork);
                Contract.Assert(locationRepository != null);
                ILocation defaultSourceLocation = null;

                try
                {
                    // The default source location is identified by the fixed address "EVTENIA".
                    defaultSourceLocation = locationRepository.GetByAddress("EVTENIA");
                    Contract.Assert(defaultSourceLocation != null);

                    log.InfoFormat("The default source location {0} exists.", defaultSourceLocation.Address);

                    // There is no reason to commit, so simply discard it
                    unitOfWork.Discard();
                }
                catch (GeneralException)
                {
                    defaultSourceLocation = Location.CreateDefaultSourceLocation();
                    locationRepository.Add(defaultSourceLocation);

                    log.WarnFormat("Adding the missing default source location {0}.", defaultSourceLocation.Address);
                    unitOfWork.Commit();
                }
            }
        }

        /// <summary>
        /// Ensures that the self-update location exists.  If it doesn't exist,
        /// it gets created.
        /// </summary>
        public void EnsureSelfUpdateLocationExists()
        {
            // Don't allow this to be done concurrently from multiple threads
            lock (locker)
            {
                IUnitOfWork unitOfWork = this.CreateUnitOfWork();
                Contract.Assert(unitOfWork != null);
                ILocationRepository locationRepository = this.CreateLocationRepository(unitOfWork);
                Contract.Assert(locationRepository != null);
                ILocation selfUpdateTargetLocation = null;
                try
                {
                    selfUpdateTargetLocation = locationRepository.GetByAddress(Location.SelfUpdateTargetAddress);
                    Contract.Assert(selfUpdateTargetLocation != null);

                    log.InfoFormat("The self-update target location {0} exists.", selfUpdateTargetLocation.Address);

                    // There is no reason to commit, so simply discard it
                    unitOfWork.Discard();
                }
                catch (GeneralException)
                {
                    // Using the special name (SelfUpdate) ensures that it will not be displayed in the GUI
                    selfUpdateTargetLocation = new Location("SelfUpdate", string.Empty, Location.SelfUpdateTargetAddress, LocationType.Predefined, string.Empty);
                    log.WarnFormat("Adding the missing self-update target location {0}.", selfUpdateTargetLocation.Address);
                    locationRepository.Add(selfUpdateTargetLocation);

                    unitOfWork.Commit();
                }
            }
        }

        /// <summary>
        /// Ensures that all servers have all default policies.
        /// </summary>
        public void EnsureAllServersHaveDefaults()
        {
            // Don't allow this to be done concurrently from multiple threads
            lock (locker)
            {
                IUnitOfWork unitOfWork = this.CreateUnitOfWork();
                // The DAO runs on the unit of work's persist session, so its changes become
                // durable only through the Commit below.
                IDaoFactory factory = new DaoFactory(unitOfWork.DatabaseSessionHolder.PersistSession);
                IServerDao serverDao = factory.ServerDao;
                Contract.Assert(serverDao != null);
                serverDao.EnsureAllServersHaveDefaults();

                unitOfWork.Commit();
            }
        }

        /// <summary>
        /// Ensure that the endpoint address exported for the predefined subscriptions is the same one the 
        /// predefined subscriptions points to.
        /// </summary>
        /// <remarks>
        /// If the local server isn't present, the address of the self-update target location is used.
        /// </remarks>
        public void EnsurePredefinedSubscriptionsAddressIsPublished()
        {
            // Not locked; when EnforceInvariants calls it, it runs after the location and defaults
            // steps so the address it reads already exists.
            IUnitOfWork unitOfWork = this.CreateUnitOfWork();
            string address = null;
            try
            {
                IServerRepository serverRepository = this.CreateServerRepository(unitOfWork);
                // With a local server, the address comes from that server's downstream policy;
                // otherwise it is the self-update location that EnsureSelfUpdateLocationExists
                // creates.
                if (serverRepository.IsLocalServerPresent())
                {
                    IServer server = serverRepository.GetLocalServer();
                    
                    IDownstreamPolicyRepository downstreamPolicyRepository = this.CreateDownstreamPolicyRepository(unitOfWork);
                    IDownstreamPolicy downstreamPolicy = downstreamPolicyRepository.GetByServer(server);

                    address = downstreamPolicy.SelfUpdateTarget.Location.Address;
                }
                else
                {
                    ILocationRepository locationRepository = this.CreateLocationRepository(unitOfWork);
                    ILocation location = locationRepository.GetByAddress(Location.SelfUpdateTargetAddress);
                    
                    address = location.Address;
                }
            }
            finally
            {
                // The unit of work is only read, so it is discarded in every case, including when
                // a lookup throws.
                unitOfWork.Discard();
            }

            Contract.Assert(address != null);                    
            // CreateSubKey opens the key if it exists and creates it otherwise; writing under HKLM
            // requires sufficient rights or it throws.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evtenia\EE\Products"))
            {
                if (k == null)
                {
                    string message = string.Format("Could not create registry key {0}.", @"SOFTWARE\Evtenia\EE\Products");
                    log.Error(message);
                    throw new GeneralException(message);
                }   

                // SDFRootPath is overwritten on every call so the registry follows the current
                // address.
                k.SetValue(@"SDFRootPath", address);
                log.InfoFormat(@"Set predefined subscriptions data download folder at the registry location HKLM\{0} to {1}.", @"SOFTWARE\Evtenia\EE\Products", address);
            }
        }
        
        /// <summary>
        /// Ensure all invariant for locations and servers are met (in terms of default data being present in the database).
        /// </summary>
        public void EnforceInvariants()
        {
            // Order matters: the self-update location must exist before the address step reads it
            // when there is no local server.
            this.EnsureDefaultSourceLocationExists();
            this.EnsureSelfUpdateLocationExists();
            this.EnsureAllServersHaveDefaults();
            this.EnsurePredefinedSubscriptionsAddressIsPublished();
        }

        #endregion
        #region IUserSessionAware Members

        /// <summary>
        /// Gets or sets the user session for connecting to the proper database.
        /// </summary>
        public IUserSession UserSession
        {
            get
            {
                return this.userSession;
            }

            set
            {
                // Setting the session to null is rejected, so once a session is set, audits and
                // session binding stay active.
                Contract.Requires(value != null);
                this.userSession = value;
            }
        }

        #endregion
    }
}
