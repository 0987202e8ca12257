/*
 * Lets the unit of work save changed Group objects. An update looks up the stored group DTO by the
 * group's identity tag and copies the group's fields into it through the group assembler. Insert
 * and delete are rejected with NotSupportedException.
 */
using System;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.SubEstates;
using Evtenia.Management.SubEstates.Dali;


namespace Evtenia.Management.Services.SubEstates
{
    internal sealed class GroupPersister : IDomainObjectPersister
    {
        public GroupPersister(IGroupAssembler assembler, IGroupDao groupDao)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(groupDao != null);
            this.assembler = assembler;
            this.groupDao = groupDao;
        }

        public Type PersistableType
        {
            get
            {
                // The unit of work's type registrar uses this type to route Group objects to this
                // persister.
                return typeof(Group);
            }

        }

        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            // Not currently used by the sub-estate management software.
            throw new NotSupportedException();
        }

        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            // Not currently used by the sub-estate management software.
            throw new NotSupportedException();
        }

        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);

            // A cast that fails gives null here, which the following assertion reports.
            Group updatedGroup = domainObject as Group;
            Contract.Assert(updatedGroup != null);

            // The DTO is found by identity tag, not by Id. The assembler still requires the DTO's
            // Id to equal the group's Id, so the tag must resolve to that same record.
            IGroupDto groupDto = groupDao.FetchByIdentityTag(updatedGroup.IdentityTag);
            Contract.Assert(groupDto != null);
            assembler.UpdateDataTransferObject(updatedGroup, groupDto);
            groupDto.ModifiedFlag = true;
        }


        readonly IGroupDao groupDao;
        readonly IGroupAssembler assembler;
    }
}
