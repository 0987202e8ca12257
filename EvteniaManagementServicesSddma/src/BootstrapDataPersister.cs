/*
 * Writes the single BootstrapData domain object back to the data-source store, finding its entry
 * by the fixed name BootstrapData rather than by id. Insert reuses an entry with that name if one
 * exists and otherwise creates one, while Update expects the entry to be there already. Both let
 * the assembler rewrite the entry's contents, set ModifiedFlag and submit the entry to the dao.
 * Delete is not supported and throws NotImplementedException.
 */
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    internal sealed class BootstrapDataPersister : IDomainObjectPersister
    {
        private readonly IBootstrapDataAssembler assembler;
        private readonly IDataSourceDao dao;
        private readonly ISddmaService service;

        internal BootstrapDataPersister(IBootstrapDataAssembler assembler, IDataSourceDao dao, ISddmaService service)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);
            Contract.Requires(service != null);
            this.assembler = assembler;
            this.dao = dao;
            this.service = service;
        }

        #region IDomainObjectPersister

        public System.Type PersistableType
        {
            // Insert and Update require the object's runtime type to equal this type exactly, so
            // an object of a derived type does not meet their precondition.
            get { return typeof(BootstrapData); }
        }

        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Assert(false, "This operation is not supported.");
            throw new System.NotImplementedException("This operation is not supported.");
        }

        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));
            IDataSourceEntryDto entry = null;
            // Looking the entry up by name first means a repeated Insert overwrites the one stored
            // BootstrapData entry instead of adding a second.
            if (!dao.TryGetByName("BootstrapData", out entry))
            {
                entry = dao.CreateNew() as IDataSourceEntryDto;
            }
            Contract.Assert(entry != null);
            assembler.UpdateDataTransferObject(domainObject as BootstrapData, entry);
            entry.ModifiedFlag = true;
            dao.Submit(entry);
        }

        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));
            // Unlike Insert there is no fallback here: GetByName must return an entry, and a
            // missing one trips the assertion below.
            IDataSourceEntryDto entry = dao.GetByName("BootstrapData");
            Contract.Assert(entry != null);
            assembler.UpdateDataTransferObject(domainObject as BootstrapData, entry);
            entry.ModifiedFlag = true;
            dao.Submit(entry);
        }

        #endregion
    }
}
