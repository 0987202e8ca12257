using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using log4net;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Data.Common.Dali;

namespace Evtenia.Management.Services
{
    internal sealed class TranslationDataRepository : ITranslationDataRepository
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TranslationDataRepository));

        private readonly IUnitOfWork uow;
        private readonly ITranslationDataAssembler assembler;
        private readonly IDataSourceDao dao;

        public TranslationDataRepository(IUnitOfWork uow, ITranslationService translationService)
        {
            Contract.Requires(uow != null);
            Contract.Requires(translationService != null);

            this.uow = uow;
            assembler = new TranslationDataAssembler();
            // The DAO shares the unit of work's persist session, so its writes are part of that
            // unit's commit.
            TDaoFactory<IDataSourceDao> daoFactory = new TDaoFactory<IDataSourceDao>(this.uow.DatabaseSessionHolder.PersistSession);
            dao = daoFactory.Create();
            // register ourselves as the persistence provider for our data type
            this.uow.TypePersistenceRegistrar.RegisterPersister(
                new TranslationDataPersister(assembler, dao, translationService));

            Contract.Ensures(dao != null);
            Contract.Ensures(assembler != null);
        }

        #region ITranslationDataRepository Members

        /// <summary>
        /// Registers a new domain object with the Unit of Work's Identity Map.
        /// </summary>
        /// <param name="obj">The <see cref="TranslationData"/> being registered as new.</param>
        /// <exception cref="System.InvalidOperationException">
        /// If the <see cref="UnitOfWork"/> is read-only.
        /// </exception>
        public void Add(ITranslationData obj)
        {
            Contract.Requires(obj != null);
            uow.RegisterNew(obj);
        }


        /// <summary>
        /// Registers an existing domain object with the Unit of Work's Identity
        /// Map as a deleted object.
        /// </summary>
        /// <param name="obj">The <see cref="TranslationData"/> to delete.</param>
        public void Delete(ITranslationData obj)
        {
            // Translations can never be deleted!
            Contract.Assert(false, @"This operation is not supported.");
            // Deletion is refused here as well as in the persister.
            throw new GeneralException(@"This operation is not supported.");
        }


        /// <summary>
        /// Registers an existing domain object with the Unit of Work's Identity Map
        /// as an entity to be discarded when the Unit of Work instance commits.
        /// </summary>
        /// <param name="obj">The <see cref="TranslationData"/> entity instance to discard.</param>
        public void Discard(ITranslationData obj)
        {
            Contract.Requires(obj != null);
            uow.Unregister(obj);
        }


        /// <summary>
        /// Retrieve a <see cref="TranslationData"/> by its Id.
        /// </summary>
        /// <param name="id">The Id of the <see cref="TranslationData"/> to retrieve.</param>
        /// <returns>
        /// An <see cref="ITranslationData"/> which has the specified Id.
        /// </returns>
        /// <exception cref="Evtenia.Management.Dali.ObjectNotFoundException">
        /// If the <see cref="TranslationData"/> cannot be found or is marked for deletion.
        /// </exception>
        /// <exception cref="System.InvalidOperationException">
        /// If the <see cref="UnitOfWork"/> instance is read-only.
        /// </exception>
        public ITranslationData GetById(int id)
        {
            // Returns the object already tracked by this unit of work, so one id never maps to two
            // instances.
            if (uow.IdentityMap.Contains<TranslationData>(id))
            {
                TranslationData translationData = uow.IdentityMap.Find<TranslationData>(id);
                Contract.Ensures(translationData != null);
                return translationData;
            }

            IDataSourceEntryDto translationDataDto = dao.GetById(id);
            Contract.Assert(translationDataDto != null);

            TranslationData translationDataResult = assembler.CreateDomainObject(translationDataDto);
            Contract.Assert(translationDataResult != null);
            // Marked clean because it matches the database exactly when loaded.
            uow.RegisterClean(translationDataResult);

            Contract.Ensures(translationDataResult != null);

            return translationDataResult;
        }

        /// <summary>
        /// Retrieves all the <see cref="TranslationData"/> instances related to
        /// this repository instance.
        /// </summary>
        /// <returns>A collection of <see cref="TranslationData"/> instances retrieved from the data source.</returns>
        public ReadOnlyCollection<ITranslationData> GetAll()
        {
            List<ITranslationData> list = new List<ITranslationData>();

            foreach (IDataSourceEntryDto translationDataDto in dao.GetAll())
            {
                // The DAO returns every data source entry; only those with the TranslationData
                // prefix are translations.
                if (!translationDataDto.DataSourceName.StartsWith(@"TranslationData/"))
                {
                    // this isn't a translation data entry
                    continue;
                }

                // Reuses tracked instances so any unsaved changes in this unit of work are
                // returned, not stale copies.
                if (uow.IdentityMap.Contains<TranslationData>(translationDataDto.Id))
                {
                    TranslationData result = uow.IdentityMap.Find<TranslationData>(translationDataDto.Id);
                    Contract.Ensures(result != null);
                    list.Add(result);
                }
                else
                {
                    TranslationData result = assembler.CreateDomainObject(translationDataDto);
                    Contract.Assert(result != null);
                    uow.RegisterClean(result);
                    list.Add(result);
                }
            }
            return list.AsReadOnly();
        }

        public ITranslationData GetTranslationData(string name)
        {
            // Matching is by exact, case-sensitive name, so callers must pass the same casing used
            // when storing.
            foreach (TranslationData td in uow.IdentityMap.FindAll<TranslationData>())
            {
                Contract.Assert(td != null);

                if(td.Name == name)
                {
                    // already have it in the identitymap
                    return td;
                }
            }

            // nope, let's get it from the database.

            IDataSourceEntryDto translationDataDto = null;

            try
            {
                // GetByName would give a blank entry for a missing name; TryGetByName gives null.
                dao.TryGetByName(@"TranslationData/" + name, out translationDataDto);
            }
            catch (Evtenia.Management.Dali.ObjectNotFoundException)
            {
                // not found; a new entry is created below
            }

            ITranslationData translationDataResult = null;

            if (translationDataDto != null)
            {
                translationDataResult = assembler.CreateDomainObject(translationDataDto);
                Contract.Assert(translationDataResult != null);
            }

            if (translationDataResult == null)
            {
                // A new object starts empty; registering it as new makes a commit go through
                // Insert, and the importer relies on this to seed defaults.
                translationDataResult = new TranslationData(name);
                uow.RegisterNew(translationDataResult);
            }
            else
            {
                // Loaded entries are registered clean so a later commit only writes them if they
                // change.
                uow.RegisterClean(translationDataResult as TranslationData);
            }

            Contract.Ensures(translationDataResult != null);

            return translationDataResult;
        }

        #endregion
    }
}
