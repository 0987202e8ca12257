using System;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Services
{
    internal class TranslationDataPersister : IDomainObjectPersister
    {
        private readonly ITranslationDataAssembler assembler;
        private readonly IDataSourceDao dao;
        private readonly ITranslationService translationService;

        public TranslationDataPersister(ITranslationDataAssembler assembler, IDataSourceDao dao,
            ITranslationService translationService)
        {
            Contract.Requires(assembler != null);
            Contract.Requires(dao != null);
            Contract.Requires(translationService != null);

            this.assembler = assembler;
            this.dao = dao;
            this.translationService = translationService;
        }

        #region IPersister Members

        /// <summary>
        /// The type of domain object managed by this persister.
        /// </summary>
        public Type PersistableType
        {
            get { return typeof(TranslationData); }
        }

        /// <summary>
        /// Delete a domain object.
        /// </summary>
        /// <param name="domainObject">The target of the command.</param>
        /// <param name="auditEventBatch">The batch of audit events. This method may append an event to the batch.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage",
            "CA1806:DoNotIgnoreMethodResults",
            MessageId = "Evtenia.Management.DomainInfrastructure.IDataAccessObject`1<ITranslationData>.Delete(Evtenia.Management.DomainInfrastructure.IDomainObject)",
            Justification = "The result in this case is always a null reference by definition.")]
        public void Delete(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            // we should *NEVER* delete translation data
            Contract.Assert(false, @"This operation is not supported.");
            // Translation data can never be deleted; this always throws.
            throw new GeneralException(@"This operation is not supported.");
        }

        /// <summary>
        /// Add a new domain object.
        /// </summary>
        /// <param name="domainObject">The target of the command.</param>
        /// <param name="auditEventBatch">The batch of audit events. This method may append an event to the batch.</param>
        public void Insert(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            TranslationData translationData = domainObject as TranslationData;

            Contract.Assert(translationData != null);

            IDataSourceEntryDto translationDataDto;
            // Insert works like an upsert: an existing entry with the same name is reused rather
            // than duplicated.
            dao.TryGetByName(@"TranslationData/" + translationData.Name, out translationDataDto);

            if (translationDataDto == null)
            {
                translationDataDto = dao.CreateNew();
            }

            assembler.UpdateDataTransferObject(translationData, translationDataDto);

            // The flag marks the entry as changed for Submit.
            translationDataDto.ModifiedFlag = true;
            dao.Submit(translationDataDto);

            // Set up a marker for other management servers so they know to reload
            translationService.ClockTicker.Tick(ClockName.Translations);
        }

        /// <summary>
        /// Update an existing domain object.
        /// </summary>
        /// <param name="domainObject">The target of the command.</param>
        /// <param name="auditEventBatch">The batch of audit events. This method may append an event to the batch.</param>
        public void Update(IDomainObject domainObject, AuditEventBatch auditEventBatch)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.GetType().Equals(PersistableType));

            // Get a translation data object

            TranslationData translationData = domainObject as TranslationData;
            Contract.Assert(translationData != null);

            // Unlike Insert, this expects the entry to exist already.
            IDataSourceEntryDto translationDataDto =
                dao.GetByName(@"TranslationData/" + translationData.Name);
            Contract.Assert(translationDataDto != null);

            assembler.UpdateDataTransferObject(translationData, translationDataDto);
            translationDataDto.ModifiedFlag = true;
            dao.Submit(translationDataDto);

            // Set up a marker for other management servers so they know to reload
            translationService.ClockTicker.Tick(ClockName.Translations);
        }

        #endregion
    }
}
