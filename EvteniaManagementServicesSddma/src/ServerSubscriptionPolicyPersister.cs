namespace Evtenia.Management.Services.Sddma
{
    using System;

    using Evtenia.Management.Auditing.Interfaces;
    using Evtenia.Management.Common.Dali;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Sddma;

    /// <summary>
    /// Server subscription policy persister.
    /// </summary> 
    internal sealed class ServerSubscriptionPolicyPersister : IDomainObjectPersister
    {
        private readonly IServerSubscriptionPolicyAssembler assembler;

        private readonly IComputerBasedPolicyDao dao;

        private readonly ISddmaService service;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerSubscriptionPolicyPersister"/> class.
        /// </summary>
        /// <param name="assembler">
        /// Server Subscription Policy Assembler.
        /// </param>
        /// <param name="dao">
        /// Computer Based Policy DAO.
        /// </param>
        /// <param name="service">
        /// SDDM service
        /// </param>      
        internal ServerSubscriptionPolicyPersister(
            IServerSubscriptionPolicyAssembler assembler, IComputerBasedPolicyDao dao, ISddmaService service)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);
            Contract.Requires(service != null);

            this.assembler = assembler;
            this.dao = dao;
            this.service = service;
        }

        /// <summary>
        /// Gets the type of persistable.
        /// </summary>
        /// <returns>
        /// Server subscription policy type.
        /// </returns>
        public Type PersistableType
        {
            get
            {
                return typeof(ServerSubscriptionPolicy);
            }
        }

        /// <summary>
        /// Delete a Server Subscription Policy.
        /// </summary>
        /// <param name="domainObject">
        /// The Server Subscription Policy to delete.
        /// </param>        
        /// <param name="auditEventBatch">An AuditEventBatch for creating audit events.</param>
        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            // The exact runtime type must match; a subclass of ServerSubscriptionPolicy fails this
            // check.
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IComputerBasedPolicyDto dataTransferObject = this.dao.GetById(domainObject.Id);
            Contract.Assert(dataTransferObject != null);

            // Deletion only flags the stored row; the row itself is not removed here.
            dataTransferObject.DeletedFlag = true;
            
            // Every change to a server policy advances the ServerPolicy clock, so insert, update
            // and delete each tick it once.
            this.service.ClockTicker.Tick(ClockName.UpdateManagerServerSubscriptionPolicyChange);

            SddmaAuditingHelper.CreateDeletePolicyEvent(domainObject, auditEventBatch);
        }

        /// <summary>
        /// Insert a Server Subscription Policy.
        /// </summary>
        /// <param name="domainObject">
        /// The Server Subscription Policy to insert.
        /// </param>        
        /// <param name="auditEventBatch">An AuditEventBatch for creating audit events.</param> 
        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IComputerBasedPolicyDto dataTransferObject = this.dao.CreateNew();
            Contract.Assert(dataTransferObject != null);

            ServerSubscriptionPolicy serverPolicy = domainObject as ServerSubscriptionPolicy;
            Contract.Assert(serverPolicy != null);

            // The assembler does not set the computer id, so it is filled in from the server's
            // endpoint afterwards.
            this.assembler.UpdateDataTransferObject(serverPolicy, dataTransferObject);

            dataTransferObject.ComputerId = serverPolicy.Server.EndpointId;

            // Unlike Delete and Update, Insert creates no audit event.
            this.service.ClockTicker.Tick(ClockName.UpdateManagerServerSubscriptionPolicyChange);
        }

        /// <summary>
        /// Update a Server Subscription Policy.
        /// </summary>
        /// <param name="domainObject">
        /// The Server Subscription Policy to update.
        /// </param>        
        /// <param name="auditEventBatch">An AuditEventBatch for creating audit events.</param> 
        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IComputerBasedPolicyDto dataTransferObject = this.dao.GetById(domainObject.Id);
            Contract.Assert(dataTransferObject != null);

            ServerSubscriptionPolicy subscriptionPolicy = domainObject as ServerSubscriptionPolicy;
            Contract.Assert(subscriptionPolicy != null);

            // The DTO's CorrelationId written by the assembler from RevisionId is replaced by a
            // fresh GUID just below, so each saved update gets a new revision id.
            this.assembler.UpdateDataTransferObject(subscriptionPolicy, dataTransferObject);
            
            dataTransferObject.CorrelationId = Guid.NewGuid().ToString();
            // Marks the row as changed so the modification is recognized beyond the correlation id
            // alone.
            dataTransferObject.ModifiedFlag = true;

            this.service.ClockTicker.Tick(ClockName.UpdateManagerServerSubscriptionPolicyChange);

            SddmaAuditingHelper.CreateUpdatePolicyEvent(
                dataTransferObject, subscriptionPolicy.Server.Name, auditEventBatch);
        }
    }
}
