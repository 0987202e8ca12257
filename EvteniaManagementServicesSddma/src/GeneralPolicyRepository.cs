/*
 * Finds and tracks GeneralPolicy objects within one unit of work. Each lookup first searches the
 * unit of work's identity map. Otherwise it fetches a row through the DAO, builds the object with
 * the assembler and registers it clean. Add, Delete and Discard only register changes with the
 * unit of work. The constructor registers a GeneralPolicyPersister, which writes those changes
 * through the same DAO and assembler. GetByServer falls back to a default policy, registered as
 * new, when none is found by name.
 */
namespace Evtenia.Management.Services.Sddma
{
    using System;
    using Evtenia.Management.Dali;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Common.Dali;
    using Evtenia.Management.Data.Common.Dali;
    using Evtenia.Management.Sddma;
    using log4net;

    /// <summary>
    /// Represents a collection of general policies.
    /// </summary>
    internal sealed class GeneralPolicyRepository : IGeneralPolicyRepository
    {
        #region Internal Logging Methods

        /// <summary>
        /// Used only by GetByServer to warn when it falls back to a default policy.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(GeneralPolicyRepository));

        #endregion

        #region IPolicyRepository<IGeneralPolicy> Members

        /// <summary>
        /// Gets a policy by its id.
        /// </summary>
        /// <param name="id">Id of a policy.</param>
        /// <returns>The corresponding policy.</returns>
        public IGeneralPolicy GetById(int id)
        {
            // A cached instance is returned as it is, without rereading the row, so changes
            // already made in this unit of work are kept.
            if (unitOfWork.IdentityMap.Contains<GeneralPolicy>(id))
            {
                GeneralPolicy cachedPolicy = unitOfWork.IdentityMap.Find<GeneralPolicy>(id);

                Contract.Ensures(!Object.ReferenceEquals(cachedPolicy, null));
                return cachedPolicy;
            }

            // Not cached: the row is fetched and assembled. A null row from the DAO trips the
            // assertion.
            IComputerBasedPolicyDto dataTransferObject = dao.GetById(id);
            Contract.Assert(!Object.ReferenceEquals(dataTransferObject, null));

            GeneralPolicy policy = assembler.CreateDomainObject(dataTransferObject);
            Contract.Assert(!Object.ReferenceEquals(policy, null));
            // Registered as clean, because the object matches its stored row at this point.
            this.unitOfWork.RegisterClean(policy);

            Contract.Ensures(!Object.ReferenceEquals(policy, null));
            return policy;
        }

        /// <summary>
        /// Gets the corresponding policy.
        /// </summary>
        /// <param name="policyName">Name of the policy.</param>
        /// <returns>The policy.</returns>
        public IGeneralPolicy GetByName(string policyName)
        {
            Contract.Assert(!String.IsNullOrEmpty(policyName));

            // Linear scan over every cached GeneralPolicy. The comparison is exact and ordinal,
            // and the first match is returned.
            foreach (GeneralPolicy policy in this.unitOfWork.IdentityMap.FindAll<GeneralPolicy>())
            {
                Contract.Assert(!Object.ReferenceEquals(policy, null));
                if (policy.Name == policyName)
                    return policy;
            }

            // Filtering by the general policy type id keeps rows of other policy types with the
            // same name from matching.
            IComputerBasedPolicyDto dataTransferObject =
            this.dao.FetchByTypeAndName(GeneralPolicyAssembler.GeneralPolicyTypeId, policyName);
            Contract.Assert(!Object.ReferenceEquals(dataTransferObject, null));

            GeneralPolicy policy2 = assembler.CreateDomainObject(dataTransferObject);
            Contract.Assert(!Object.ReferenceEquals(policy2, null));
            this.unitOfWork.RegisterClean(policy2);

            Contract.Ensures(!Object.ReferenceEquals(policy2, null));
            return policy2;
        }

        /// <summary>
        /// Gets the corresponding policy.
        /// </summary>
        /// <param name="identityTag">Identity tag associated with the computer.</param>
        /// <returns>The policy associated with specific workstation.</returns>
        public IGeneralPolicy GetByIdentityTag(string identityTag)
        {
            Contract.Assert(!String.IsNullOrEmpty(identityTag));

            // Same cache-first scan as GetByName, matching on IdentityTag instead of Name.
            foreach (GeneralPolicy policy in this.unitOfWork.IdentityMap.FindAll<GeneralPolicy>())
            {
                Contract.Assert(!Object.ReferenceEquals(policy, null));
                if (policy.IdentityTag == identityTag)
                    return policy;
            }

            // Unlike the name lookup, this fetch passes no policy type id.
            IComputerBasedPolicyDto dataTransferObject = this.dao.FetchByIdentityTag(identityTag);
            Contract.Assert(!Object.ReferenceEquals(dataTransferObject, null));

            GeneralPolicy policy2 = assembler.CreateDomainObject(dataTransferObject);
            Contract.Assert(!Object.ReferenceEquals(policy2, null));
            this.unitOfWork.RegisterClean(policy2);

            Contract.Ensures(!Object.ReferenceEquals(policy2, null));
            return policy2;
        }

        /// <summary>
        /// Gets the global policy for the specified server, or the default if one isn't found.
        /// </summary>
        /// <param name="server">The server to get configuration for.</param>
        /// <returns>A updated <see cref="IGeneralPolicy">policy</see> for the specified server.</returns>
        public IGeneralPolicy GetByServer(IServer server)
        {
            Contract.Requires(!Object.ReferenceEquals(server, null));
            Contract.Requires(!String.IsNullOrEmpty(server.IdentityTag));

            IGeneralPolicy policy = null;
            try
            {
                // The server's IdentityTag is used as the policy name, the same link
                // CreateDomainObject uses to resolve a row's owner server.
                policy = this.GetByName(server.IdentityTag);
            }
            catch (ObjectNotFoundException)
            {
                // Only ObjectNotFoundException leads to the default; any other exception from the
                // lookup propagates to the caller.
                log.WarnFormat("GetByName for {0} didn't work. Returning default policy.", server.IdentityTag);
                policy = GeneralPolicy.CreateDefault(server);
                Contract.Assert(!Object.ReferenceEquals(policy, null));
                // Registered as new, so the registered persister's Insert handles it rather than
                // Update.
                this.unitOfWork.RegisterNew(policy);
            }

            Contract.Ensures(!Object.ReferenceEquals(policy, null));
            return policy;
        }

        #endregion

        #region IRepository<IGeneralPolicy> Members

        /// <summary>
        /// Adds the specified policy.
        /// </summary>
        /// <param name="policy">Policy to add.</param>
        public void Add(IGeneralPolicy policy)
        {
            Contract.Requires(!Object.ReferenceEquals(policy, null));

            // Registers only. Nothing is written until the unit of work uses the persister.
            unitOfWork.RegisterNew(policy);
        }

        /// <summary>
        /// Deletes the specified policy.
        /// </summary>
        /// <param name="policy">Policy to delete.</param>
        public void Delete(IGeneralPolicy policy)
        {
            Contract.Requires(!Object.ReferenceEquals(policy, null));

            // The persister's Delete sets DeletedFlag on the row and adds a delete audit event.
            this.unitOfWork.RegisterDeleted(policy);
        }

        /// <summary>
        /// Discards the specified policy.
        /// </summary>
        /// <param name="policy">Policy to discard.</param>
        public void Discard(IGeneralPolicy policy)
        {
            Contract.Requires(!Object.ReferenceEquals(policy, null));

            // Stops the unit of work tracking the policy, so its changes are not persisted.
            this.unitOfWork.Unregister(policy);
        }
        #endregion

        #region Private fields

        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        private IUnitOfWork unitOfWork;
        private readonly IComputerBasedPolicyDao dao;
        private readonly IGeneralPolicyAssembler assembler;
        private readonly IServerRepository serverRepository;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralPolicyRepository"/> class.
        /// </summary>
        /// <param name="unitOfWork">The UnitOfWork this repository instance will work against.</param>
        /// <param name="service">Service context.</param>
        public GeneralPolicyRepository(IUnitOfWork unitOfWork, ISddmaService service)
        {
            Contract.Requires(!Object.ReferenceEquals(unitOfWork, null));
            Contract.Requires(!Object.ReferenceEquals(service, null));

            this.unitOfWork = unitOfWork;

            // Created against the same unit of work, so servers that the assembler resolves share
            // this repository's tracking.
            this.serverRepository = service.CreateServerRepository(unitOfWork);
            Contract.Assert(!Object.ReferenceEquals(serverRepository, null));

            this.assembler = new GeneralPolicyAssembler(this.serverRepository);

            // The DAO is bound to the unit of work's persist session, so reads here and writes by
            // the persister go through one session.
            TDaoFactory<IComputerBasedPolicyDao> factory =
            new TDaoFactory<IComputerBasedPolicyDao>(this.unitOfWork.DatabaseSessionHolder.PersistSession);

            dao = factory.Create();
            Contract.Assert(dao != null);

            // The persister shares this repository's DAO and assembler, so rows it writes use the
            // same session and XML format that reads expect.
            this.unitOfWork.TypePersistenceRegistrar.RegisterPersister(new GeneralPolicyPersister(assembler, dao, service));
        }
        #endregion
    }
}
