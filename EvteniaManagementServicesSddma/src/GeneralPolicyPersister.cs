namespace Evtenia.Management.Services.Sddma
{
    using System;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Auditing.Interfaces;
    using Evtenia.Management.Common.Dali;
    using Evtenia.Management.Sddma;
    using Evtenia.Management.Dali;

    /// <summary>
    /// Handles the persistance of a general policy.
    /// </summary>
    internal sealed class GeneralPolicyPersister : IDomainObjectPersister
    {
        #region Private fields

        private readonly IGeneralPolicyAssembler assembler;
        private readonly IComputerBasedPolicyDao dao;
        private readonly ISddmaService service;

        #endregion

        #region Contructors

        /// <summary>
        /// Initializes a new instance of the GeneralPolicyPersister class.
        /// </summary>
        /// <param name="assembler">Creates GeneralPolicies as well as updating Policy DTO's.</param>
        /// <param name="dao">Provides database access.</param>
        /// <param name="service">Service context.</param>
        internal GeneralPolicyPersister(IGeneralPolicyAssembler assembler, IComputerBasedPolicyDao dao, ISddmaService service)
        {
            Contract.Requires(!Object.ReferenceEquals(assembler, null));
            Contract.Requires(!Object.ReferenceEquals(dao, null));
            Contract.Requires(!Object.ReferenceEquals(service, null));

            this.assembler = assembler;
            this.dao = dao;
            this.service = service;
        }

        #endregion

        #region IDomainObjectPersister Members

        /// <summary>
        /// Gets the type of object that this persister allows persisting.
        /// </summary>
        public Type PersistableType
        {
            get { return typeof(GeneralPolicy); }
        }

        /// <summary>
        /// Deletes the general policy.
        /// </summary>
        /// <param name="domainObject">The general policy.</param>
        /// <param name="auditEventBatch">Audit event batch to add the delete event to. Can be null.</param>
        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(!Object.ReferenceEquals(domainObject, null));
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            // Call DAO and mark the row to be deleted on commit.
            IComputerBasedPolicyDto dataTransferObject = dao.GetById(domainObject.Id);

            Contract.Assert(!Object.ReferenceEquals(dataTransferObject, null));

            dataTransferObject.DeletedFlag = true;

            // Create the audit event and add it to the batch
            SddmaAuditingHelper.CreateDeletePolicyEvent(domainObject, auditEventBatch);
        }

        /// <summary>
        /// Inserts a new row for the general policy.
        /// </summary>
        /// <param name="domainObject">The newly created GeneralPolicy to persist.</param>
        /// <param name="auditEventBatch">Audit event batch. Can be null.</param>
        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(!Object.ReferenceEquals(domainObject, null));
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IComputerBasedPolicyDto dataTransferObject = dao.CreateNew();
            Contract.Assert(!Object.ReferenceEquals(dataTransferObject, null));

            GeneralPolicy policy = domainObject as GeneralPolicy;
            Contract.Assert(!Object.ReferenceEquals(policy, null));

            assembler.UpdateDataTransferObject(policy, dataTransferObject);

            // Set after assembling, because UpdateDataTransferObject does not set the computer id.
            // It comes from the owning server's endpoint id.
            dataTransferObject.ComputerId = policy.Server.EndpointId;
        }

        /// <summary>
        /// Updates a changed GeneralPolicy.
        /// </summary>
        /// <param name="domainObject">The GeneralPolicy that has been modified.</param>
        /// <param name="auditEventBatch">Audit event batch to add the update event to. Can be null.</param>
        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(!Object.ReferenceEquals(domainObject, null));
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IComputerBasedPolicyDto dataTransferObject = dao.GetById(domainObject.Id);
            Contract.Assert(!Object.ReferenceEquals(dataTransferObject, null));

            GeneralPolicy policy = domainObject as GeneralPolicy;
            Contract.Assert(!Object.ReferenceEquals(policy, null));

            assembler.UpdateDataTransferObject(policy, dataTransferObject);

            // Overwrites the correlation id that the assembler copied from RevisionId, so each
            // update stores a new GUID rather than the domain revision.
            dataTransferObject.CorrelationId = Guid.NewGuid().ToString();
            // Marks the fetched row as changed so it is written on commit.
            dataTransferObject.ModifiedFlag = true;

            // Create the audit event and add it to the batch
            SddmaAuditingHelper.CreateUpdatePolicyEvent(dataTransferObject, policy.Server.Name, auditEventBatch);
        }

        #endregion
    }
}
