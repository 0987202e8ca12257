/*
 * Persists patch policy changes by editing DTOs obtained from the policy DAO: inserts fill a newly
 * created DTO, updates refill an existing one and record an audit entry, and deletes only set the
 * DTO's deleted flag. The assembler does the domain-to-DTO mapping.
 */
using System;
using System.Diagnostics.Contracts;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Patch;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Services.Patch
{
    internal sealed class PatchPolicyPersister : IDomainObjectPersister
    {
        private readonly IPolicyDao dao;
        private readonly PatchPolicyAssembler policyAssembler;

        public PatchPolicyPersister(IPolicyDao dao, PatchPolicyAssembler policyAssembler)
        {
            Contract.Requires(dao != null);
            Contract.Requires(policyAssembler != null);

            this.dao = dao;
            this.policyAssembler = policyAssembler;
        }

        #region IPersister Members

        public Type PersistableType
        {
            get { return typeof(Evtenia.Management.Patch.PatchPolicy); }
        }

        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            // GetType must equal PatchPolicy exactly, so a subclass instance fails this
            // precondition.
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            IPolicyDto policyDTO = this.dao.GetById(domainObject.Id);
            Contract.Assert(policyDTO != null);

	        policyDTO.DeletedFlag = true;
        }

        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            // Inserts add no audit entry and set no modified flag on the DTO the DAO creates.
            IPolicyDto policyDTO = this.dao.CreateNew();
            Contract.Assert(policyDTO != null);

            this.policyAssembler.UpdateDataTransferObject(domainObject as Evtenia.Management.Patch.PatchPolicy, policyDTO);
        }

        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            IPolicyDto policyDTO = this.dao.GetById(domainObject.Id);
            Contract.Assert(policyDTO != null);

            // The DTO is rewritten before auditing so the audit entry records the new type and XML
            // content.
            this.policyAssembler.UpdateDataTransferObject(domainObject as Evtenia.Management.Patch.PatchPolicy, policyDTO);

            if (auditEventBatch != null)
            {
                unchecked
                {
                    // The target is named Default when the DAO's default policy id for this policy
                    // type equals this policy's id, otherwise by the policy name; for example
                    // default id 3 and policy id 3 gives Default.
                    auditEventBatch.Add(
                        AuditAction.Modify,
                        AuditTargetType.Policy,
                        (this.dao.GetDefaultPolicyId(policyDTO.Type) == policyDTO.Id) ? "Default" : policyDTO.Name,
                        AuditParameterType.Undefined,
                        string.Empty,
                        policyDTO.Type,
                        policyDTO.ContentXml);
                }
            }

            // The DTO is marked modified after auditing, whether or not an audit batch was
            // supplied.
            policyDTO.ModifiedFlag = true;
        }
        #endregion
    }
}
