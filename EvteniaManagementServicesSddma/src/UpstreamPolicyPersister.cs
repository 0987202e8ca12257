/*
 * Persists UpstreamPolicy objects for the unit of work. Delete sets DeletedFlag on the stored DTO
 * and records a delete audit event. Insert fills a new DTO through the assembler and ties it to
 * the server's EndpointId. Update refreshes the stored DTO, gives it a fresh correlation id, flags
 * it modified and records an update audit event. Each of the three ticks the
 * UpdateManagerUpstreamPolicyChange clock through the service.
 */
using System;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class UpstreamPolicyPersister : IDomainObjectPersister
    {
        private readonly IUpstreamPolicyAssembler assembler;
        private readonly IComputerBasedPolicyDao dao;
        /// <summary>
        /// The service is used only for its ClockTicker.
        /// </summary>
        readonly ISddmaService service;
        
        internal UpstreamPolicyPersister(IUpstreamPolicyAssembler assembler, IComputerBasedPolicyDao dao, ISddmaService service)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);
            Contract.Requires(service != null);

            this.assembler = assembler;
            this.dao = dao;
            this.service = service;
        }

        #region IDomainObjectPersister Members

        public System.Type PersistableType
        {
            get
            {
                return typeof(UpstreamPolicy);
            }
        }



        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IComputerBasedPolicyDto policyDto = this.dao.GetById(domainObject.Id);
            Contract.Assert(policyDto != null);
            policyDto.DeletedFlag = true;

            this.service.ClockTicker.Tick(ClockName.UpdateManagerUpstreamPolicyChange);

            SddmaAuditingHelper.CreateDeletePolicyEvent(domainObject, auditEventBatch);
        }

        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IComputerBasedPolicyDto policyDto = this.dao.CreateNew();
            Contract.Assert(policyDto != null);
            UpstreamPolicy policy = domainObject as UpstreamPolicy;
            Contract.Assert(policy != null);
            this.assembler.UpdateDataTransferObject(policy, policyDto);
            // The assembler does not set ComputerId, so it is set here from the owning server's
            // EndpointId; Update leaves the stored value unchanged.
            policyDto.ComputerId = policy.Server.EndpointId;

            this.service.ClockTicker.Tick(ClockName.UpdateManagerUpstreamPolicyChange);
        }

        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            IComputerBasedPolicyDto policyDto = this.dao.GetById(domainObject.Id);
            Contract.Assert(policyDto != null);
            UpstreamPolicy policy = domainObject as UpstreamPolicy;
            Contract.Assert(policy != null);
            this.assembler.UpdateDataTransferObject(policy, policyDto);
            policyDto.CorrelationId = Guid.NewGuid().ToString();
            policyDto.ModifiedFlag = true;

            this.service.ClockTicker.Tick(ClockName.UpdateManagerUpstreamPolicyChange);

            // The audit event is built after the DTO is refreshed, so it reflects the values just
            // written, labelled with the owning server's Name.
            SddmaAuditingHelper.CreateUpdatePolicyEvent(policyDto, policy.Server.Name, auditEventBatch);
        }

        #endregion
    }
}
