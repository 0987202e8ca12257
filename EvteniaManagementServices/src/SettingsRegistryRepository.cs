using System;
using log4net;
using Evtenia.Management.Data.Common.Dali;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Implements the ISettingsRegistryRepository interface.
    /// </summary>
    internal sealed class SettingsRegistryRepository: ISettingsRegistryRepository
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="uow"></param>
        public SettingsRegistryRepository(IUnitOfWork uow)
        {
            // Constructing the repository registers a persister with the unit of work. Each new
            // repository on the same unit of work registers another one.
            Contract.Requires(uow != null);

            this.uow = uow;
            assembler = new SettingsRegistryAssembler();
            // The DAO is bound to the unit of work's persist session, so its reads and writes
            // share that session.
            TDaoFactory<IDataSourceDao> daoFactory = new TDaoFactory<IDataSourceDao>(this.uow.DatabaseSessionHolder.PersistSession);
            dao = daoFactory.Create();
            Contract.Assert(dao != null);
            Contract.Assert(assembler != null);
            this.uow.TypePersistenceRegistrar.RegisterPersister(new SettingsRegistryPersister(assembler, dao));
        }

        /// <summary>
        /// Gets a domain object by name.
        /// </summary>
        public ISettingsRegistry GetByName(string name)
        {
            // Objects already tracked by the unit of work take priority over the database, so
            // uncommitted changes are seen by later lookups.
            Contract.Requires(! string.IsNullOrEmpty(name));

            // See if a settings registry with this name has not been committed yet.
            foreach (SettingsRegistry registry in uow.IdentityMap.FindAll<SettingsRegistry>())
            {
                Contract.Assert(registry != null);

                if (registry.Name == name)
                {
                    return registry;
                }
            }

            // It's not in this unit of work, so load it from the database.
            IDataSourceEntryDto dataSource = null;
            // A missing name is never an error here. A new empty registry is created and
            // registered as new, so committing the unit of work will insert it.
            if (!dao.TryGetByName("Settings/" + name, out dataSource))
            {
                log.Warn("Attempt to look up non-existing data source entry " + name + ".");

                SettingsRegistry registry1 = new SettingsRegistry(name);
                uow.RegisterNew(registry1);
                return registry1;
            }
            
            Contract.Assert(dataSource != null);
            SettingsRegistry newRegistry = assembler.CreateDomainObject(dataSource);
            Contract.Assert(newRegistry != null);
            // A loaded object is registered clean, so it is written back only if it is later
            // marked changed.
            uow.RegisterClean(newRegistry);
            Contract.Ensures(newRegistry != null);
            return newRegistry;
        }

        /// <summary>
        /// Adds a domain object to the repository.
        /// </summary>
        public void Add(ISettingsRegistry obj)
        {
            Contract.Requires(obj != null);
            uow.RegisterNew(obj);
        }

        /// <summary>
        /// Deletes a domain object from the repository.
        /// </summary>
        public void Delete(ISettingsRegistry obj)
        {
            // Deleting is rejected the same way as in the persister.
            Contract.Assert(false , "This operation is not supported.");
            throw new GeneralException("This operation is not supported.");
        }

        /// <summary>
        /// Discards a new (unsubmitted) object from the repository.
        /// </summary>
        public void Discard(ISettingsRegistry obj)
        {
            Contract.Requires(obj != null);
            uow.Unregister(obj);
        }

        /// <summary>
        /// Gets a domain object by it's ID.
        /// </summary>
        public ISettingsRegistry GetById(int id)
        {
            // See if we have that object and have not saved it yet.
            if (uow.IdentityMap.Contains<SettingsRegistry>(id))
            {
                // Returns the tracked instance, so repeated lookups within one unit of work yield
                // the same object.
                SettingsRegistry committed = uow.IdentityMap.Find<SettingsRegistry>(id);
                Contract.Ensures(committed != null);
                return committed;
            }
            
            // It has not been recorded so load it from the database.
            IDataSourceEntryDto dataSource = dao.GetById(id);
            Contract.Assert(dataSource != null);
            SettingsRegistry newRegistry = assembler.CreateDomainObject(dataSource);
            Contract.Assert(newRegistry != null);
            uow.RegisterClean(newRegistry);
            Contract.Ensures(newRegistry != null);
            return newRegistry;
        }

        // Fields.
        private IUnitOfWork uow;
        private ISettingsRegistryAssembler assembler;
        private IDataSourceDao dao;

        // Tracing.
        private static readonly ILog log =
            LogManager.GetLogger(typeof(SettingsRegistryRepository));
    }
}
