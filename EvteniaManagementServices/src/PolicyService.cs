using System;
using log4net;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Dali;
using Evtenia.Management.Data;
using Evtenia.Management.Protocol;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Service class for the Policy Entity
    /// This is a service class, i.e. it provides a set of "services".
    /// It represents the main "entry point" to all functionality that has
    /// to do with the Policy Entity which is the base for all
    /// configurations in SDDM
    /// </summary>
    internal sealed class PolicyService
        : IPolicyService, Spring.Objects.Factory.IObjectFactoryAware, IUserSessionAware
    {
        [NotNull]
        private IUserSession userSession;

        private static readonly ILog Logger = LogManager.GetLogger(typeof (PolicyService));

        private Spring.Objects.Factory.IObjectFactory objectFactory;

        private IClockTicker clockTicker;

        private IDatabaseSessionHolder databaseSessionHolder;

        /// <summary>
        /// Get/set for the clock ticker
        /// </summary>
        [NotNull]
        public IClockTicker ClockTicker
        {
            get { return clockTicker; }
            internal set
            {
                clockTicker = value;
            }
        }

        [NotNull]
        internal IDatabaseSessionHolder DatabaseSessionHolder
        {
            get { return databaseSessionHolder; }
            set
            {
                databaseSessionHolder = value;
            }
        }

        /// <summary>
        ///      Property for injecting the Spring object factory
        ///      This is usually done by Spring when Service Factory Object is instantiated.
        /// </summary>
        [NotNull]
        public Spring.Objects.Factory.IObjectFactory ObjectFactory
        {
            get
            {
                Contract.Ensures(objectFactory != null);
                return objectFactory;
            }
            set
            {
                Contract.Requires(value != null);
                objectFactory = value;
            }
        }

        /// <summary>
        ///  Create a new unit of work
        /// </summary>
        /// <returns></returns>
        public IUnitOfWork CreateUnitOfWork()
        {
            Logger.Debug(@"PolicyService::CreateUnitOfWork");
            // Each call asks the Spring factory for "UnitOfWork", so the object's scope follows
            // the Spring configuration. The user session is copied onto its session holder so that
            // Commit can open an audit batch; with no session set, the unit of work commits
            // without one.
            IUnitOfWork result = (IUnitOfWork) ObjectFactory.GetObject(@"UnitOfWork");
            if(userSession != null)
            {
                result.DatabaseSessionHolder.UserSession = userSession;
            }
            return result;
        }

        /// <summary>
        ///     Create a repository for policies
        /// </summary>
        /// <param name="unitOfWorkArg">the current unit of work</param>
        /// <returns>the policy repository</returns>
        public IPolicyRepository CreatePolicyRepository(IUnitOfWork unitOfWorkArg)
        {
            Logger.Debug(@"PolicyService::CreatePolicyRepository");
            Contract.Requires(unitOfWorkArg != null);
            // The repository is handed this service as well as the unit of work, so it can reach
            // the same object factory and session.
            return new PolicyRepository(unitOfWorkArg, this);
        }

        /// <summary>
        /// Creates a new instance of policy
        /// </summary>
        /// <param name="nameArg">the name of the policy, must be unique across the domain</param>
        /// <param name="policyTypeArg">the type of policy</param>
        /// <param name="blobArg">the blob that gets sent to the endpoint</param>
        /// <returns>the new policy</returns>
        public IPolicy CreatePolicy(string nameArg, PolicyType policyTypeArg, string blobArg)
        {
            Logger.Debug(@"PolicyService::CreatePolicy");

            // An empty or null name is refused here. A blob may be empty but not null.
            Contract.Requires(!string.IsNullOrEmpty(nameArg));
            Contract.Requires(blobArg != null);

            // The name is checked only after the policy is built, because IsValidName is a member
            // of the policy itself. An invalid name throws InvalidPolicyNameException and no
            // policy is returned.
            IPolicy result = new Policy(nameArg, policyTypeArg);
            result.Blob = blobArg;

            if(!result.IsValidName(result.Name))
                throw new InvalidPolicyNameException(string.Format("The policy name '{0}' is invalid.", nameArg));

            return result;
        }

        /// <summary>
        ///     Retrieves the types of policy that can currently be used
        ///     by recipients.  This will be based on what feature packs
        ///     are present in the agent status messages currently stored
        ///     in the database, no need to look at endpoint versions, etc. 
        /// </summary>
        /// <returns>The collection of policy types</returns>
        public int[] GetAvailablePolicyTypes()
        {
            Logger.Debug("PolicyService::GetAvailablePolicyTypes");

            try
            {
                GeneralCommandMetadata cmdMeta = new GeneralCommandMetadata(@"dbo.SDDMPolicyFeaturesAvailableGet");
                // This assumes the persist session also implements IPersistSessionContext. If it
                // does not, the "as" cast yields null and the member access throws
                // NullReferenceException, which the SPException handler below does not catch.
                ISqlConnectionContext sqlConnectionContext = (DatabaseSessionHolder.PersistSession as IPersistSessionContext).SqlConnectionContext;
                GeneralCommand cmd = new GeneralCommand(sqlConnectionContext, cmdMeta);

                System.Data.DataTable resultTable = cmd.ExecuteAndReturnDataTable();
                int[] availableTypes = new int[resultTable.Rows.Count];

                for (int i = 0; i < resultTable.Rows.Count; ++i)
                {
                    // Each row's "policyType" column is read as text and parsed back to an int. A
                    // null or non-numeric value throws FormatException, which is not caught here.
                    availableTypes[i] = System.Int32.Parse(resultTable.Rows[i]["policyType"].ToString());
                }
                return availableTypes;
            }
            catch (SPException e)
            {
                // A stored-procedure failure is logged with its error code and turned into an
                // empty array, so callers cannot tell "no types available" apart from a database
                // error.
                Logger.Error(@"Failed to retrieve available policy types from database - error: " + e.ErrorCode);
                return new int[0];
            }

        }

        #region IUserSessionAware Members

        /// <summary>
        ///     UserSession that this aware object is running in.
        /// </summary>
        [NotNull]
        public IUserSession UserSession
        {
            set
            {
                Contract.Requires(value != null);
                userSession = value;
            }
            get { return userSession; }
        }

        #endregion

    };

}
