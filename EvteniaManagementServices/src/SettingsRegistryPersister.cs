/*
 * Writes SettingsRegistry objects to the data-source entry store. Each write looks up the entry
 * named "Settings/" plus the registry name, lets the assembler copy the name, serialized
 * dictionary and version into it, flags it modified and submits it through the DAO. Insert creates
 * the entry when none is found and so also overwrites an existing one. Update requires the entry
 * to exist already. Delete is refused with GeneralException, and the audit batch arguments are not
 * read.
 */
using System;
using log4net;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Utils;
using Evtenia.Management.Auditing.Interfaces;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// SettingsRegistryRepository's constructor registers an instance of this with its unit of
    /// work's persistence registrar, sharing the repository's assembler and DAO.
    /// </summary>
    internal class SettingsRegistryPersister: IDomainObjectPersister
    {
        public SettingsRegistryPersister(
            ISettingsRegistryAssembler assembler,
            IDataSourceDao dao)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);

            this.assembler = assembler;
            this.dao = dao;
        }

        /// <summary>
        /// Deletes an updated domain object.
        /// </summary>
        /// <param name="domainObject"></param>
        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Assert(false , "This operation is not supported.");
            throw new GeneralException("This operation is not supported.");
        }

        /// <summary>
        /// Inserts a new domain object.
        /// </summary>
        /// <param name="domainObject"></param>
        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            // This is an exact type match, so an instance of a subclass of SettingsRegistry fails
            // this check.
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            SettingsRegistry registry = domainObject as SettingsRegistry;
            Contract.Assert(registry != null);
            IDataSourceEntryDto registryDto;
            // The return value is ignored and the out value is tested instead; a null result leads
            // to a new entry from the DAO.
            dao.TryGetByName("Settings/" + registry.Name, out registryDto);

            if (registryDto == null)
            {
                registryDto = dao.CreateNew();
            }
            assembler.UpdateDataTransferObject(registry, registryDto);
            // Set for both new and existing entries, after the assembler has filled them and
            // before Submit.
            registryDto.ModifiedFlag = true;
            dao.Submit(registryDto);
        }

        /// <summary>
        /// Updates an updated domain object.
        /// </summary>
        /// <param name="domainObject"></param>
        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {           
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            SettingsRegistry registry = domainObject as SettingsRegistry;
            Contract.Assert(registry != null);
            // Unlike Insert, there is no fallback here: an entry must already be stored under the
            // prefixed name.
            IDataSourceEntryDto registryDto = dao.GetByName("Settings/" + registry.Name);
            Contract.Assert(registryDto!=null);
            assembler.UpdateDataTransferObject(registry, registryDto);
            registryDto.ModifiedFlag = true;
            dao.Submit(registryDto);
        }

        /// <summary>
        /// The persistable type.
        /// </summary>
        public Type PersistableType
        {
            get { return typeof(SettingsRegistry); }
        }

        // Fields.
        private readonly ISettingsRegistryAssembler assembler;
        private readonly IDataSourceDao dao;
    }
}
