namespace Evtenia.Management.Services.Sddma
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using log4net;

    using Evtenia.Management.Common.Dali;
    using Evtenia.Management.Dali;
    using Evtenia.Management.Data;
    using Evtenia.Management.Data.Common.Dali;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Sddma;

    /// <summary>
    /// Server Subscription Policy repository.
    /// </summary>
    internal sealed class ServerSubscriptionPolicyRepository : IServerSubscriptionPolicyRepository
    {
        private IUnitOfWork unitOfWork;

        private readonly IComputerBasedPolicyDao dao;

        private readonly IServerSubscriptionPolicyAssembler assembler;

        private readonly IServerRepository serverRepository;

        private static readonly ILog log = LogManager.GetLogger(typeof(ServerSubscriptionPolicyRepository));

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerSubscriptionPolicyRepository"/> class.
        /// </summary>
        /// <param name="unitOfWork">
        /// Unit of work.
        /// </param>
        /// <param name="service">
        /// An SDDMA service for downstream servers.
        /// </param>
        public ServerSubscriptionPolicyRepository(IUnitOfWork unitOfWork, ISddmaService service)
        {
            Contract.Requires(unitOfWork != null);
            Contract.Requires(service != null);

            this.unitOfWork = unitOfWork;
            // All repositories the assembler depends on share this unit of work, so their loads
            // and changes belong to the same transaction scope.
            this.serverRepository = service.CreateServerRepository(unitOfWork);
            ISubscriptionPolicyRepository subscriptionPolicyRepository = service.CreateSubscriptionPolicyRepository(unitOfWork);
            IDownstreamPolicyRepository downstreamRepository = service.CreateDownstreamPolicyRepository(unitOfWork);
            IProductReleasesDataRepository productReleasesDataRepository = service.CreateProductReleasesDataRepository(unitOfWork);
            IPredefinedSubscriptionsProvider predefinedSubscriptionsProvider = new PredefinedSubscriptionsProvider();

            this.assembler = new ServerSubscriptionPolicyAssembler(
                this.serverRepository, 
                subscriptionPolicyRepository,
                downstreamRepository, 
                productReleasesDataRepository, 
                predefinedSubscriptionsProvider);

            TDaoFactory<IComputerBasedPolicyDao> daoFactory = new TDaoFactory<IComputerBasedPolicyDao>(
                this.unitOfWork.DatabaseSessionHolder.PersistSession);

            this.dao = daoFactory.Create();
            Contract.Assert(this.dao != null);

            // Registering the persister here means constructing this repository is what enables
            // the unit of work to save ServerSubscriptionPolicy objects.
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(
                new ServerSubscriptionPolicyPersister(this.assembler, this.dao, service));
        }

        /// <summary>
        /// Add a Server Subscription Policy to the repository.
        /// </summary>
        /// <param name="obj">
        /// Server Subscription Policy.
        /// </param>
        public void Add(IServerSubscriptionPolicy obj)
        {
            Contract.Requires(obj != null);

            this.unitOfWork.RegisterNew(obj);
        }

        /// <summary>
        /// Delete the Server Subscription Policy from the repository.
        /// </summary>
        /// <param name="obj">
        /// Server Subscription Policy to be deleted.
        /// </param>
        public void Delete(IServerSubscriptionPolicy obj)
        {
            Contract.Requires(obj != null);

            this.unitOfWork.RegisterDeleted(obj);
        }

        /// <summary>
        /// Discard the Server Subscription Policy from the repository.
        /// </summary>
        /// <param name="obj">
        /// Server Subscription Policy to be discarded.
        /// </param>
        public void Discard(IServerSubscriptionPolicy obj)
        {
            Contract.Requires(obj != null);

            this.unitOfWork.Unregister(obj);
        }

        /// <summary>
        /// Get the Server Subscription Policy by its id.
        /// </summary>
        /// <param name="id">
        /// The id of the Server Subscription Policy.
        /// </param>
        /// <returns>
        /// Server Subscription Policy.
        /// </returns>
        public IServerSubscriptionPolicy GetById(int id)
        {
            // The identity map is checked first so each id maps to one in-memory object per unit
            // of work and pending changes are not overwritten by a fresh load.
            if (this.unitOfWork.IdentityMap.Contains<ServerSubscriptionPolicy>(id))
            {
                ServerSubscriptionPolicy policy = this.unitOfWork.IdentityMap.Find<ServerSubscriptionPolicy>(id);
                Contract.Ensures(policy != null);
                return policy;
            }

            IComputerBasedPolicyDto dataTransferObject = this.dao.GetById(id);
            Contract.Assert(dataTransferObject != null);

            ServerSubscriptionPolicy domainObject = this.assembler.CreateDomainObject(dataTransferObject);
            Contract.Assert(domainObject != null);

            // Loaded objects are registered clean so later changes are detected and written by the
            // persister's Update.
            this.unitOfWork.RegisterClean(domainObject);

            Contract.Ensures(domainObject != null);
            return domainObject;
        }

        /// <summary>
        /// Get all the Server Subscription Policy.
        /// </summary>
        /// <returns>
        /// Read only collection of Server Subscription Policy.
        /// </returns>
        public ReadOnlyCollection<IServerSubscriptionPolicy> GetAll()
        {
            List<IServerSubscriptionPolicy> policies = new List<IServerSubscriptionPolicy>();
            // GetByServer creates and registers a default policy for any server without a stored
            // one, so calling GetAll can add new policies to the unit of work.
            foreach (IServer server in this.serverRepository.GetAll())
            {
                Contract.Assert(server != null);

                IServerSubscriptionPolicy existingPolicy = this.GetByServer(server);
                policies.Add(existingPolicy);
            }
            
            // Policies already in the identity map but not tied to a current server, such as newly
            // added ones, are appended; Contains uses reference equality unless the policy type
            // overrides Equals.
            foreach (ServerSubscriptionPolicy serverPolicy in this.unitOfWork.IdentityMap.FindAll<ServerSubscriptionPolicy>())
            {
                Contract.Assert(serverPolicy != null);

                if (!policies.Contains(serverPolicy))
                {
                    policies.Add(serverPolicy);
                }
            }

            return policies.AsReadOnly();
        }

        /// <summary>
        /// Get a Server Subscription Policy by its name.
        /// The policy name is the same as the identity tag of a server object.
        /// </summary>
        /// <param name="policyName">
        /// The name of the Server Subscription Policy.
        /// </param>
        /// <returns>
        /// Server Subscription Policy.
        /// </returns>
        public IServerSubscriptionPolicy GetByName(string policyName)
        {
            Contract.Assert(!string.IsNullOrEmpty(policyName));

            foreach (ServerSubscriptionPolicy policy in this.unitOfWork.IdentityMap.FindAll<ServerSubscriptionPolicy>())
            {
                Contract.Assert(policy != null);
                // Only policies already loaded or registered are searched here; a match avoids
                // loading a second copy from the database.
                if (policy.Name == policyName)
                {
                    return policy;
                }
            }

            // When no stored row matches, the DAO is expected to throw ObjectNotFoundException,
            // which GetByServer relies on to fall back to a default policy.
            IComputerBasedPolicyDto dataTransferObject = this.dao.FetchByTypeAndName((int)PolicyType.UpdateManagerSubscription, policyName);
            Contract.Assert(dataTransferObject != null);

            ServerSubscriptionPolicy domainObject = this.assembler.CreateDomainObject(dataTransferObject);
            Contract.Assert(domainObject != null);

            this.unitOfWork.RegisterClean(domainObject);

            Contract.Ensures(domainObject != null);
            return domainObject;
        }

        /// <summary>
        /// Get a Server Subscription Policy by its identity tag.
        /// The policy identity is the same as the identity tag of a server object.
        /// </summary>
        /// <param name="identityTag">
        /// Identity Tag.
        /// </param>
        /// <returns>
        /// Server Subscription Policy.
        /// </returns>
        public IServerSubscriptionPolicy GetByIdentityTag(string identityTag)
        {
            Contract.Assert(!string.IsNullOrEmpty(identityTag));

            foreach (ServerSubscriptionPolicy policy in this.unitOfWork.IdentityMap.FindAll<ServerSubscriptionPolicy>())
            {
                Contract.Assert(policy != null);
                // Matching is on IdentityTag, which need not equal Name, so this can miss a policy
                // that GetByName would find in the map.
                if (policy.IdentityTag == identityTag)
                {
                    return policy;
                }
            }

            IComputerBasedPolicyDto dataTransferObject = this.dao.FetchByIdentityTag(identityTag);
            Contract.Assert(dataTransferObject != null);

            ServerSubscriptionPolicy domainObject = this.assembler.CreateDomainObject(dataTransferObject);
            Contract.Assert(domainObject != null);

            this.unitOfWork.RegisterClean(domainObject);

            Contract.Ensures(domainObject != null);
            return domainObject;
        }

        /// <summary>
        /// Get a Server Subscription Policy by its associated server object.
        /// </summary>
        /// <param name="server">
        /// Associated server exposed using the IServer interface.
        /// </param>
        /// <returns>
        /// Server Subscription Policy.
        /// </returns>
        public IServerSubscriptionPolicy GetByServer(IServer server)
        {
            Contract.Requires(server != null);
            Contract.Requires(!string.IsNullOrEmpty(server.IdentityTag));

            IServerSubscriptionPolicy result = null;

            try
            {
                // The server's identity tag is looked up as the policy name, matching how
                // CreateDomainObject resolves a policy's server.
                result = this.GetByName(server.IdentityTag);
            }
            catch (ObjectNotFoundException)
            {
                log.WarnFormat("GetByName for {0} didn't work. Returning default policy.", server.IdentityTag);
                // A missing policy yields a default that is registered new, so it is inserted when
                // the unit of work commits rather than only returned.
                result = ServerSubscriptionPolicy.CreateDefault(server);
                Contract.Assert(result != null);

                this.unitOfWork.RegisterNew(result);
            }

            Contract.Ensures(result != null);
            return result;
        }
    }
}
