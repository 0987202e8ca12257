/*
 * Creates units of work over the assigned database session holder and settings repositories bound
 * to a given unit of work. The holder must be assigned, with a persistent session, before
 * CreateUnitOfWork is called.
 */
using System.Data.Common;
using System.Data.SqlClient;
using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Services.DomainInfrastructure;

namespace Evtenia.Management.Services
{
    internal class SettingsRegistryService : ISettingsRegistryService 
    {
        private DatabaseSessionHolder databaseSessionHolder;
        internal DatabaseSessionHolder DatabaseSessionHolder
        {
            get { return this.databaseSessionHolder; }
            set { this.databaseSessionHolder = value; }
        }

        public SettingsRegistryService()
        {
        }

        #region Members of ISettingsRegistryService

        public IUnitOfWork CreateUnitOfWork()
        {
            // An unassigned holder fails here with a null reference rather than the assertion.
            Contract.Assert(this.DatabaseSessionHolder.PersistSession != null);

            return new UnitOfWork(this.DatabaseSessionHolder);
        }

        public ISettingsRegistryRepository CreateSettingsRegistryRepository(IUnitOfWork unitOfWorkArg)
        {
            Contract.Requires(unitOfWorkArg != null);

            // The repository works within the unit of work passed in, so callers create that
            // first.
            return new SettingsRegistryRepository(unitOfWorkArg);
        }

        #endregion
    }
}
