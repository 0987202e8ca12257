using System;
using System.Data;
using System.Data.SqlClient;

using Evtenia.Management;
using Evtenia.Management.Dali;
using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Encapsulates a database connection context
    /// </summary>
    public class SqlConnectionContext : ISqlConnectionContext, IConnectionOpener, IConnectionCloser
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // ///////////////////
        // fields
        // ///////////////////

        // Encapsulates the information needed to access the database
        readonly DatabaseAccessConfiguration databaseAccessConfiguration;

        // SQL connection
        SqlConnection sqlConnection;

        // Encapsulates the management of nested transactions
        NestedSqlTransaction nestedTransaction;

        // Implements the factory pattern for persisters
        readonly PersisterFactoryMap persisterFactoryMap;

        // Encapsulates the state of a business transaction
        readonly BusinessTransaction businessTransaction;
  
        bool isDisposed = false;
        
        // ///////////////////
        // constructors
        // ///////////////////
        
        /// <summary>
        /// Should be called by the container
        /// </summary>
        /// <param name="databaseAccessConfiguration"></param>
        internal SqlConnectionContext(DatabaseAccessConfiguration databaseAccessConfiguration)
        {
            Utils.AssertNullParameter(databaseAccessConfiguration, "SqlConnectionContext constructor");

            this.databaseAccessConfiguration = databaseAccessConfiguration;
            persisterFactoryMap = new PersisterFactoryMap();
            businessTransaction = new BusinessTransaction(this);
        }

        // Note: We create a new SqlConnection object when the "Connection" property is requested
        // and we do not have one yet, and when CloseConnection finds the current one not open.

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void CreateNewConnection()
        {
            try
            {
                sqlConnection = new SqlConnection(DatabaseAccessConfiguration.ConnectionString);
            }
            catch (Exception exception)
            {
                string errorMessage = "Failed to create SqlConnection object. Please check if the connection string is correct.";
                log.Error(errorMessage, exception);
                throw new GeneralException(errorMessage, exception);
            }
        }

        // /////////////////
        // properties
        // /////////////////
        public DatabaseAccessConfiguration DatabaseAccessConfiguration
        {
            get { return databaseAccessConfiguration; }
        }

        internal INestedTransaction NestedTransaction
        {
            get { return NestedSqlTransaction; }
        }

        private NestedSqlTransaction NestedSqlTransaction
        {
            get
            {
                if (nestedTransaction == null)
                {
                    nestedTransaction = new NestedSqlTransaction(Connection);
                }
                return nestedTransaction;
            }
        }

        internal SqlConnection Connection
        {
            get
            {
                if (sqlConnection == null)
                {  
                    CreateNewConnection();
                }
                return sqlConnection;
            }
        }

        // /////////////////
        // methods
        // /////////////////

        // Do not keep a connection open after a business method finishes because
        // plugins must be stateless.
        //
        // In particular no active connection scope should be present when the transaction commits.

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2124:WrapVulnerableFinallyClausesInOuterTry")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public IConnectionCloser OpenConnection()
        {
            string errorMessage;
            System.Security.Principal.WindowsImpersonationContext impersonationContext = null;
            int retryNumber = databaseAccessConfiguration.ExecutionRetryNumber;

            // Returns null to mark that this call opened nothing, so the matching scope must not
            // close the connection.
            if (Connection.State == ConnectionState.Open)
            {
                return null;
            }

            // Connecting, executing or broken states cannot be opened again and are reported
            // instead of retried.
            if (Connection.State != ConnectionState.Closed)
            {
                errorMessage = "The connection is not in closed state: stateID=" + Connection.State;
                log.Error(errorMessage);
                throw new GeneralException(errorMessage);
            }

            do
            {
                try
                {
                    if (databaseAccessConfiguration.UserIdentity != null)
                    {
                        try
                        {
                            // Impersonation wraps only the open call, so the connection is made
                            // under this identity and undone in the finally block of every
                            // attempt.
                            impersonationContext = databaseAccessConfiguration.UserIdentity.Impersonate();
                        }
                        catch (Exception impEx)
                        {
                            log.Error("OpenConnection: Impersonation failed", impEx);
                            throw new GeneralException("OpenConnection: Impersonation failed", impEx);
                        }
                    }
                    // This may fail, and the execution engine will take the number of retry attempts specified in the
                    // 'DatabaseAccessConfiguration.ExecutionRetryNumber' property of the Configuration object
                    // (a wireless environment may need retrying)
                    Connection.Open();
                    // Setting the countdown to 0 ends the loop after the first success.
                    retryNumber = 0;
                }
                catch (SqlException sqlEx)
                {
                    // Bummer. This may be a 'temporary fault' - check if we should retry.
                    // Note that we do not report the exception in an exception handler box because
                    // we will check if we need to retry and only report if we don't
                    log.Error("Failed to open connection. Retry countdown value = " + retryNumber, sqlEx);

                    // With ExecutionRetryNumber 5 there are at most 5 attempts and 4 pauses; a
                    // value of 0 or less still makes one attempt.
                    if (--retryNumber < 1)
                    {
                        log.Error("Retry execution countdown value is 0. Re-throwing the connection error ...");

                        // No more retries left - re-throw the connection exception
                        throw new ConnectionException("Failed to open connection.", sqlEx);
                    }

                    // Wait for a while before re-trying
                    System.Threading.Thread.Sleep(databaseAccessConfiguration.MilisecondsToWaitBeforeRetry);
                }
                catch (Exception other)
                {
                    // Only SqlException is treated as possibly temporary; any other failure ends
                    // the loop at once.
                    log.Error("Unexpected error while trying to open a connection.", other);
                    throw new GeneralException("Unexpected error while trying to open a connection.", other);
                }
                finally
                {
                    if (impersonationContext != null)
                    {
                        impersonationContext.Undo();
                    }
                }
            } while (retryNumber > 0);

            // The context itself is the closer, so closing the scope calls CloseConnection.
            return this;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void CloseConnection()
        {
            if (Connection.State != ConnectionState.Closed)
            {
                // If the connection state is somehow inconsistent and SQL OpenConnection has failed
                // earlier, we do not want to let that error
                // affect the application further by letting the SQL connection object leak,
                // so any connection that is neither open nor closed is replaced
                // by a new connection object
                if (Connection.State != ConnectionState.Open)
                {
                    // Re-instantiate
                    try
                    {
                        CreateNewConnection();
                    }
                    catch (Exception e)
                    {
                        log.Error("Suppressing error while re-instantiating SQL connection object.", e);
                    }
                }
                else
                {
                    try
                    {
                        Connection.Close();
                    }
                    catch (Exception e)
                    {
                        log.Error("Suppressing error while closing the connection.", e);
                    }
                }
            }
        }

        public IOpenConnectionScope CreateOpenConnectionScope()
        {
            return new OpenConnectionScope(this);
        }

        public ITransactionScope CreateNestedTransactionScope()
        {
            // Returns a SqlTransactionScope; this and NestedSqlTransactionScope have identical
            // behaviour.
            return new SqlTransactionScope(this);
        }

        public ITransactionScope CreateBusinessTransactionScope()
        {
            return new BusinessTransactionScope(businessTransaction);
        }

        public IPersisterFactoryMap PersisterFactoryMap
        {
            get { return persisterFactoryMap; }
        }

        // /////////////////////
        // 'ISqlConnectionContext' members
        // /////////////////////
        public bool TransactionIsActive()
        {
            // The level is 0 when no database transaction is open (the id only grows).
            return NestedSqlTransaction.NestedTransactionState.TransactionLevel > 0;
        }

        public bool BusinessTransactionIsActive()
        {
            return UnitOfWorkCache != null;
        }

        /// <summary>
        /// Points the input command to our Connection object.
        /// </summary>
        /// <param name="cmd">command to use our connection object</param>
        /// <remarks>The SqlCommand object is the entity that should ask for a connection because
        /// the connection gets closed every time business logic finishes</remarks>
        public void AttachSqlConnection(SqlCommand cmd)
        {
            if (cmd == null)
            {
                log.Error("Null passed to AttachSqlConnection");
                throw new ArgumentException("Null passed to AttachSqlConnection");
            }
            // The connection is attached at use time because it is closed after each business
            // method and may be replaced by CloseConnection.
            cmd.Connection = Connection;
            // A command run while a transaction is pending must carry it (SqlClient refuses it
            // otherwise), so reads inside a nested scope join the open transaction.
            cmd.Transaction = NestedSqlTransaction.SqlTransaction;
            cmd.CommandTimeout = DatabaseAccessConfiguration.CommandTimeout;
        }

        /// <summary>
        /// Points the input command to the transaction scope of this context.
        /// </summary>
        /// <param name="cmd">command to add to the transaction scope</param>
        /// <remarks>The command is provided with a connection when its execution
        /// is requested, as this is the only way to ensure it gets 
        /// its opened connection.</remarks>
        public void AttachSqlTransaction(SqlCommand cmd)
        {
            // Requires an outer Begin; a command sent without the transaction would be refused by
            // SqlClient while one is pending.
            if (NestedSqlTransaction.SqlTransaction == null)
            {
                log.Error("AttachSqlTransaction called before starting a transaction");
                throw new InvalidOperationException("AttachSqlTransaction called before starting a transaction");
            }

            AttachSqlConnection(cmd);
            cmd.Transaction = NestedSqlTransaction.SqlTransaction;
        }

        public IUnitOfWorkCache UnitOfWorkCache
        {
            get { return businessTransaction.Cache; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);  // dispose managed resources
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    // dispose managed resources
                    if (sqlConnection != null)
                    {
                        // Dispose instead of just Close
                        sqlConnection.Dispose();
                        sqlConnection = null;
                    }
                }
            }
            isDisposed = true;
        }

        ~SqlConnectionContext()
        {
            Dispose(false);    // dispose unmanaged resources
        }

        #endregion IDisposable Members
    }
}
