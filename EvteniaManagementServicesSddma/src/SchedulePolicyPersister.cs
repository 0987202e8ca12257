using System;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    ///   A domain object persister that persists <see cref="SchedulePolicy"> instances.
    /// </summary>
    /// <remarks>
    ///   This is an internal class used by the <see cref="SchedulePolicyRepository"/>.
    /// </remarks>
    /// <seealso cref="SchedulePolicyRepository">
    /// <seealso cref="SchedulePolicy">
    internal sealed class SchedulePolicyPersister : IDomainObjectPersister
    {

        // NOTE: we keep a reference to the service, as we might need it to get new servers from.
        private readonly ISddmaService service;
        /// <summary>
        /// The persister shares this DAO with the repository that creates it, so both work on the
        /// same persist session.
        /// </summary>
        private readonly IComputerBasedPolicyDao dao;
        private readonly ISchedulePolicyAssembler assembler;

        internal SchedulePolicyPersister(ISchedulePolicyAssembler assembler, IComputerBasedPolicyDao dao, ISddmaService service)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);
            Contract.Requires(service != null);

            this.assembler = assembler;
            this.dao = dao;
            this.service = service;
        }

        #region IDomainObjectPersister members

        /// <see cref="IDomainObjectPersister.PersistableType"/>
        public Type PersistableType
        {
            get { return typeof (SchedulePolicy); }
        }

        /// <see cref="IDomainObjectPersister.Delete"/>
        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            // Delete only loads the row and sets a flag; nothing is removed here, and the row
            // stays for the unit of work to flush.
            IComputerBasedPolicyDto dto = dao.GetById(domainObject.Id);
            Contract.Assert(dto != null);

            // Deletion is a soft delete: the row keeps existing with the deleted flag set.
            dto.DeletedFlag = true;

            SddmaAuditingHelper.CreateDeletePolicyEvent(domainObject, auditEventBatch);
        }

        /// <see cref="IDomainObjectPersister.Insert"/>
        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            // A new row gets no correlation id or modified flag here, unlike Update; only the
            // assembled fields and the computer id are set.
            IComputerBasedPolicyDto dto = dao.CreateNew();
            Contract.Assert(dto != null);

            SchedulePolicy policy = domainObject as SchedulePolicy;
            Contract.Assert(policy != null);
            // The assembler fills the DTO before the computer id is set, so the computer id below
            // always wins over anything the assembler writes to it.
            assembler.UpdateDataTransferObject(policy, dto);

            // NOTE: this is technically not quite correct design, because the server points to the policy (by the policy id),
            // and the policy also points to the server (by the computer id.) So ideally, both objects should be inserted
            // in the same transaction.
            dto.ComputerId = policy.Server.EndpointId;
        }

        /// <see cref="IDomainObjectPersister.Update"/>
        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            IComputerBasedPolicyDto dto = dao.GetById(domainObject.Id);
            Contract.Assert(dto != null);

            SchedulePolicy policy = domainObject as SchedulePolicy;
            Contract.Assert(policy != null);
            assembler.UpdateDataTransferObject(policy, dto);

            // A fresh correlation id on every update marks each change as distinct, even when the
            // same policy is saved twice with equal content.
            dto.CorrelationId = Guid.NewGuid().ToString();
            dto.ModifiedFlag = true;

            // The audit event is built from the DTO after assembly, so it records the values being
            // written rather than the ones loaded.
            SddmaAuditingHelper.CreateUpdatePolicyEvent(dto, policy.Server.Name, auditEventBatch);
        }
        #endregion
    }

}
