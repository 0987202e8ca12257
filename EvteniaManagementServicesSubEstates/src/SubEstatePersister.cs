/*
 * Lets the unit of work save SubEstate objects. Each operation requires the object's runtime type
 * to be exactly SubEstate and works on the sub-estate DAO's DTOs. Delete loads the DTO by Id and
 * flags it deleted. Insert creates a new DTO and fills it through the assembler. Update loads the
 * DTO by Id, fills it and flags it modified.
 */
using System;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.SubEstates.DomainInfrastructure;
using Evtenia.Management.SubEstates;
using Evtenia.Management.SubEstates.Dali;


namespace Evtenia.Management.Services.SubEstates
{
    internal sealed class SubEstatePersister : IDomainObjectPersister
    {
        public SubEstatePersister(ISubEstateAssembler assembler, ISubEstateDao dao)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);
            this.assembler = assembler;
            this.dao = dao;
        }

        public Type PersistableType
        {
            get
            {
                return typeof(SubEstate);
            }
        }

        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            // Exact type equality is used, so an instance of a class derived from SubEstate fails
            // this check.
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            ISubEstateDto dataTransferObject = dao.GetById(domainObject.Id);
            Contract.Assert(dataTransferObject != null);
            // The record is flagged as deleted rather than removed here. The DTO's fields are not
            // changed.
            dataTransferObject.DeletedFlag = true;
        }

        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            ISubEstateDto subEstateDto = dao.CreateNew();
            Contract.Assert(subEstateDto != null);
            // The earlier type check guarantees the cast to SubEstate succeeds.
            assembler.UpdateDataTransferObject(domainObject as SubEstate, subEstateDto);
        }

        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(this.PersistableType));

            ISubEstateDto subEstateDto = dao.GetById(domainObject.Id);
            Contract.Assert(subEstateDto != null);
            // The assembler does not check Ids here. Matching rests on the DTO having been loaded
            // by the domain object's own Id.
            assembler.UpdateDataTransferObject(domainObject as SubEstate, subEstateDto);
            subEstateDto.ModifiedFlag = true;
        }

        
        readonly ISubEstateDao dao;
        readonly ISubEstateAssembler assembler;
    }
}
