using System.Reflection;
using System.Diagnostics.Contracts;
using Evtenia.Management.Data;
using Evtenia.Management.Dali;
using log4net;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Owns the persist session for one user. Setting the user session replaces it with one scoped
    /// to that user's sub estate and session id.
    /// </summary>
    public sealed class DatabaseSessionHolder : IDatabaseSessionHolder
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #region IDatabaseSessionHolder Members

        private DatabaseAccessConfigurationHolder dbAccessCfg;

        public DatabaseAccessConfigurationHolder DatabaseAccessConfiguration
        {
            get { return dbAccessCfg; }
            set { dbAccessCfg = value; }
        }

        private IUserSession userSession;

        public IUserSession UserSession
        {
            get { return userSession; }
            set { 
                Contract.Requires(value != null);
                userSession = value; 

                // DatabaseAccessConfiguration must be assigned before UserSession, because the new
                // configuration is copied from it.
                Contract.Invariant(dbAccessCfg != null);

                // The shared configuration is copied so that setting sub estate and session id
                // does not change it for other holders.
                DatabaseAccessConfiguration updatedConfig = new DatabaseAccessConfiguration(DatabaseAccessConfiguration.DatabaseAccessConfiguration);
                Logger.DebugFormat("Setting database access configuration sub estate id to {0}", value.ActiveSubEstate);
                updatedConfig.SubestateId = value.ActiveSubEstate;
                Logger.DebugFormat("Setting database access configuration session id to {0}", value.SessionId);
                updatedConfig.SessionId = value.SessionId;

                // The previous persist session is replaced, not reused.
                this.persistSession = new PersistSessionFactory(updatedConfig).Create();

                Contract.Ensures(persistSession != null);
            }
        }

        /// <summary>
        /// Method to no create a database session until it is needed.
        /// </summary>
        private IPersistSession persistSession;
        public IPersistSession PersistSession
        {
            get
            {
                /**
                * Die with a nice exception trace if DatabaseAccessConfiguration wasn't set up
                * properly for this DatabaseSessionHolder.  If UserSession isn't set, then
                * whatever component of the Services infrastructure attempts to work with it
                * will die nicely with the contract violation described in the setter.
                */
                Contract.Invariant(dbAccessCfg != null);

                // lazy DB session instantiation
                if (persistSession == null) {
                    // Without a user session, the session is built from the base configuration
                    // with no sub estate or session id.
                    this.persistSession = new PersistSessionFactory(dbAccessCfg.DatabaseAccessConfiguration).Create();
                }
                
                return this.persistSession;
            }

            set { this.persistSession = value; }
        }

        #endregion
    }

    public sealed class DatabaseAccessConfigurationHolder
    {
        /// <summary>
        /// Defaults to a configuration built from an empty string until one is assigned.
        /// </summary>
        private DatabaseAccessConfiguration databaseAccessConfiguration = new DatabaseAccessConfiguration("");
        public DatabaseAccessConfiguration DatabaseAccessConfiguration
        {
            get { return databaseAccessConfiguration; }
            set { databaseAccessConfiguration = value; }
        }
    }
}
