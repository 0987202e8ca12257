using System;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Persister for DownstreamPolicies and implementation of <c>IDomainObjectPersister</c>.
    /// </summary>
    internal sealed class DownstreamPolicyPersister : IDomainObjectPersister
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="assembler">
        /// the assembler to use to assemble and disassemble the objects
        /// </param>
        /// <param name="dao">
        /// the DAO to use to save and load the objects
        /// </param>
        /// <param name="service">the service used to create this persister</param>
        internal DownstreamPolicyPersister(IDownstreamPolicyAssembler assembler,
                                           IComputerBasedPolicyDao dao, ISddmaService service)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);
            Contract.Requires(service != null);
            this.assembler = assembler;
            this.dao = dao;
            this.service = service;
        }

        /// <summary>
        /// Returns <c>typeof(DownstreamPolicy)</c>.
        /// </summary>
        public Type PersistableType
        {
            get { return typeof (DownstreamPolicy); }
        }

        /// <summary>
        /// Insert the object through the Dao.
        /// </summary>
        /// <param name="domainObject">the object to insert</param>
        /// <param name="auditEventBatch">The batch of events to use for auditing.</param>
        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            // Insert, Delete and Update all tick the PolicyDownstream clock once each, so every
            // saved change moves it forward.
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            // create a DTO
            IComputerBasedPolicyDto dto = this.dao.CreateNew();
            Contract.Assert(dto != null);

            // update the DTO to match
            DownstreamPolicy policy = domainObject as DownstreamPolicy;
            Contract.Assert(policy != null);
            // Fills name, type, XML and correlation id from the policy; the computer link is set
            // separately below.
            this.assembler.UpdateDataTransferObject(policy, dto);

            // link the policy to the server's computer record
            dto.ComputerId = policy.Server.EndpointId;

            this.service.ClockTicker.Tick(ClockName.UpdateManagerDownstreamPolicyChange);
        }

        /// <summary>
        /// Delete the object through the Dao.
        /// </summary>
        /// <param name="domainObject">the object to delete</param>
        /// <param name="auditEventBatch">The batch of events to use for auditing.</param>
        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            // get a DTO
            IComputerBasedPolicyDto dto = this.dao.GetById(domainObject.Id);
            Contract.Assert(dto != null);

            // actually delete
            dto.DeletedFlag = true;

            this.service.ClockTicker.Tick(ClockName.UpdateManagerDownstreamPolicyChange);

            // Audit the Delete.
            SddmaAuditingHelper.CreateDeletePolicyEvent(domainObject, auditEventBatch);
        }

        /// <summary>
        /// Update the object through the Dao.
        /// </summary>
        /// <param name="domainObject">the object to update</param>
        /// <param name="auditEventBatch">The batch of events to use for auditing.</param>
        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            // get a DTO
            IComputerBasedPolicyDto dto = this.dao.GetById(domainObject.Id);
            Contract.Assert(dto != null);

            // update the DTO to match
            DownstreamPolicy policy = domainObject as DownstreamPolicy;
            Contract.Assert(policy != null);
            // This first sets the correlation id to the policy's revision id; the new GUID below
            // then replaces it.
            this.assembler.UpdateDataTransferObject(policy, dto);

            // give the stored policy a new revision
            dto.CorrelationId = Guid.NewGuid().ToString();

            dto.ModifiedFlag = true;

            this.service.ClockTicker.Tick(ClockName.UpdateManagerDownstreamPolicyChange);

            // Push the Audit string into the event batch. There is one event per server being updated.
            SddmaAuditingHelper.CreateUpdatePolicyEvent(dto, policy.Server.Name, auditEventBatch);
        }

        /// <summary>
        /// The Dao to delegate CRUD functions to.
        /// </summary>
        private readonly IComputerBasedPolicyDao dao;

        /// <summary>
        /// The assembler to use to translate to and from DTO/domain objects.
        /// </summary>
        private readonly IDownstreamPolicyAssembler assembler;

        /// <summary>
        /// The service that was used to create this object.
        /// </summary>
        private readonly ISddmaService service;
    }
}
