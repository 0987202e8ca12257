namespace Evtenia.Management.Services.Sddma
{
    using log4net;
    using Evtenia.Management.Common;
    using Evtenia.Management.Common.Dali;
    using Evtenia.Management.Dali;
    using Evtenia.Management.Data.Common.Dali;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Sddma;
    using Evtenia.Management.Sddma.Dali;

    /// <summary>
    /// An implementation of <c>IDownstreamPolicyRepository</c> for writing policies.
    /// </summary>
    internal sealed class DownstreamPolicyRepository : IDownstreamPolicyRepository
    {
        /// <summary>
        /// Constructor for the repository used by the server.
        /// </summary>
        ///
        /// <exception cref="PreConditionException">If one of the arguments is null.</exception>
        /// <exception cref="FactoryException">If the database session holder isn't properly created.</exception>
        /// <exception cref="AssertionException">If asserts are on.</exception>
        ///
        /// <param name="unitOfWork">
        ///   the unit of work to work within
        /// </param>
        /// <param name="service">the service that is constructing this object</param>
        public DownstreamPolicyRepository(IUnitOfWork unitOfWork, ISddmaService service)
        {
            Contract.Requires(unitOfWork != null);
            Contract.Requires(service != null);
            this.unitOfWork = unitOfWork;

            // create a server repository so we can load servers
            this.serverRepository = service.CreateServerRepository(unitOfWork);

            // create a location repository for the assembler
            ILocationRepository locationRepository = service.CreateLocationRepository(unitOfWork);

            // create a downstream policy assembler
            this.assembler = new DownstreamPolicyAssembler(this.serverRepository, locationRepository);

            // get the DAO from the UnitOfWork
            TDaoFactory<IComputerBasedPolicyDao> factory =
                new TDaoFactory<IComputerBasedPolicyDao>(this.unitOfWork.DatabaseSessionHolder.PersistSession);
            // The persister gets this same DAO and assembler, so reads and writes go through one
            // session.
            this.dao = factory.Create();
            Contract.Assert(this.dao != null);

            // create and initialize the persister and register it with the UnitOfWork
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(new DownstreamPolicyPersister(this.assembler,
                                                                                                     this.dao,
                                                                                                     service));
        }

        /// <inheritdoc/>
        public IDownstreamPolicy GetById(int id)
        {
            // is it in the identity map already?
            if (this.unitOfWork.IdentityMap.Contains<DownstreamPolicy>(id))
            {
                DownstreamPolicy policy = this.unitOfWork.IdentityMap.Find<DownstreamPolicy>(id);
                Contract.Ensures(policy != null);
                return policy;
            }

            // get the dto
            IComputerBasedPolicyDto dto = this.dao.GetById(id);
            Contract.Assert(dto != null);

            // get the policy object from the assembler
            DownstreamPolicy branch = this.assembler.CreateDomainObject(dto);
            Contract.Assert(branch != null);

            // register as clean
            this.unitOfWork.RegisterClean(branch);

            Contract.Ensures(branch != null);
            return branch;
        }

        /// <summary>
        /// Get a policy by its name.
        /// </summary>
        /// <param name="policyName">the name of the policy to retrieve</param>
        /// <exception cref="ObjectNotFoundException">when there is no such policy with the supplied name</exception>
        /// <returns>an <c>IDownstreamPolicy</c> instance</returns>
        public IDownstreamPolicy GetByName(string policyName)
        {
            Contract.Assert(!string.IsNullOrEmpty(policyName));

            // Scans the identity map first; a policy added but not yet saved is found here before
            // the database is asked.
            foreach (IDownstreamPolicy config in this.unitOfWork.IdentityMap.FindAll<DownstreamPolicy>())
            {
                Contract.Assert(config != null);
                if (config.Name == policyName)
                    return config;
            }

            // get the DTO from the database
            IComputerBasedPolicyDto dto = this.dao.FetchByTypeAndName((int) PolicyType.UpdateManagerDownstream, policyName);
            Contract.Assert(dto != null);

            // create the policy object from the data
            DownstreamPolicy policy = this.assembler.CreateDomainObject(dto);
            Contract.Assert(policy != null);

            // register as clean
            this.unitOfWork.RegisterClean(policy);

            Contract.Ensures(policy != null);
            return policy;
        }

        /// <summary>
        /// Get a policy by its identity tag.
        /// </summary>
        /// <param name="identityTag">the name of the policy to retrieve</param>
        /// <exception cref="ObjectNotFoundException">when there is no such policy with the supplied name</exception>
        /// <returns>an <c>IDownstreamPolicy</c> instance</returns>
        public IDownstreamPolicy GetByIdentityTag(string identityTag)
        {
            Contract.Assert(!string.IsNullOrEmpty(identityTag));

            foreach (IDownstreamPolicy config in this.unitOfWork.IdentityMap.FindAll<DownstreamPolicy>())
            {
                Contract.Assert(config != null);
                if (config.IdentityTag == identityTag)
                    return config;
            }

            // get the DTO from the database
            IComputerBasedPolicyDto dto = this.dao.FetchByIdentityTag(identityTag);
            Contract.Assert(dto != null);

            // create the policy object from the data
            DownstreamPolicy policy = this.assembler.CreateDomainObject(dto);
            Contract.Assert(policy != null);

            // register as clean
            this.unitOfWork.RegisterClean(policy);

            Contract.Ensures(policy != null);
            return policy;
        }

        /// <summary>
        /// Get a policy given the server it may apply to.
        /// </summary>
        /// <param name="server">the server to get the policy of</param>
        /// <exception cref="ObjectNotFoundException">when the server isn't found in the database</exception>
        /// <returns>a server policy for that server</returns>
        public IDownstreamPolicy GetByServer(IServer server)
        {
            Contract.Requires(server != null);
            Contract.Requires(!string.IsNullOrEmpty(server.IdentityTag));
            IDownstreamPolicy policy = null;
            try
            {
                // A policy's name is the server's identity tag, so this finds the server's own
                // policy.
                policy = this.GetByName(server.IdentityTag);
            }
            catch (ObjectNotFoundException)
            {
                // Only ObjectNotFoundException falls back to a default; any other error still
                // reaches the caller.
                log.WarnFormat("GetByName for {0} didn't work. Returning default policy.", server.IdentityTag);

                // no policy found, so return a default policy
                policy = DownstreamPolicy.CreateDefault(server);
                Contract.Assert(policy != null);

                // presumably save the object later
                this.unitOfWork.RegisterNew(policy);
            }

            Contract.Ensures(policy != null);
            return policy;
        }


        /// <summary>
        /// Add an object to be saved to this repository.
        /// The object will be tracked and further changes to it will be tracked as well.
        /// </summary>
        /// <param name="obj">the object to be tracked to save with this repository</param>
        public void Add(IDownstreamPolicy obj)
        {
            Contract.Requires(obj != null);
            this.unitOfWork.RegisterNew(obj);
        }

        /// <summary>
        /// Delete an object from this repository.
        /// </summary>
        /// <param name="obj">the object to delete w/ this repository</param>
        public void Delete(IDownstreamPolicy obj)
        {
            Contract.Requires(obj != null);
            // Deletion is deferred to commit, when the persister sets the deleted flag and writes
            // the audit event.
            this.unitOfWork.RegisterDeleted(obj);
        }

        /// <summary>
        /// Discard the object from the UnitOfWork. This does not delete the object.
        /// </summary>
        /// <param name="obj">the object to be discarded</param>
        public void Discard(IDownstreamPolicy obj)
        {
            Contract.Requires(obj != null);
            this.unitOfWork.Unregister(obj);
        }

        /// <summary>
        /// The DAO used by this repository.
        /// </summary>
        private readonly IComputerBasedPolicyDao dao;

        /// <summary>
        /// The log used by this repository.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (DownstreamPolicyRepository));

        /// <summary>
        /// The server repository to search for servers.
        /// </summary>
        private readonly IServerRepository serverRepository;

        /// <summary>
        /// The assembler to convert objects to dtos if necessary.
        /// </summary>
        private readonly IDownstreamPolicyAssembler assembler;

        /// <summary>
        /// The UnitOfWork to subscribe to.
        /// </summary>
        private IUnitOfWork unitOfWork;
    }
}
