namespace Evtenia.PurgeDB.Core
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using Evtenia.Management.Data;
    using Evtenia.Management.Dali;
    using Evtenia.PurgeDB.Actions;

    /// <summary>
    /// This class calls the relevant action factory and executes the action.
    /// </summary>
    internal class PurgeDBCore : IPurgeDBCore
    {
        /// <summary>
        /// Registry path of management tools.
        /// </summary>
        private const string ManagementToolsKeyPath = @"SOFTWARE\Evtenia\EE\Management Tools";

        /// <summary>
        /// Value name for the Management Studio DB connection string.
        /// </summary>
        private const string MsDbConnectionStringValue = "DatabaseConnectionMS";

        /// <summary>
        /// Registry path of server security.
        /// </summary>
        private const string SecurityKeyPath = @"SOFTWARE\Evtenia\ServerSecurity";

        /// <summary>
        /// Value name for the Security DB connection string.
        /// </summary>
        private const string SecurityDbConnectionStringValue = "DatabaseConnection";

        /// <summary>
        /// Logging category for the auditing tool.
        /// </summary>
        private const string AuditingCategory = "auditing";

        /// <summary>
        /// The configuration parsed from the command line.
        /// </summary>
        private readonly Configuration configuration;

        /// <summary>
        /// The action factory.
        /// </summary>
        private readonly IActionFactory factory = new ActionFactory();

        /// <summary>
        /// The full database connection string
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Initializes a new instance of the <see cref="PurgeDBCore"/> class.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public PurgeDBCore(Configuration config)
        {
            this.configuration = config;
        }

        /// <summary>
        /// Gets or set the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString
        {
            get { return this.connectionString; }
            set { this.connectionString = value; }
        }

        /// <summary>
        /// Starts an action.
        /// </summary>
        /// <returns>Number of records that were removed.</returns>
        public int StartAction()
        {
            // A connection string supplied by the caller always wins; the registry is read only
            // when none was set, and the value read is kept for later calls.
            if (string.IsNullOrEmpty(this.ConnectionString))
            {
                this.ConnectionString = this.GetConnectionStringFromRegistry();
            }

            // The registry value can itself be empty, so the check is repeated after the lookup
            // rather than trusting that a read without an exception produced something usable.
            if (string.IsNullOrEmpty(this.ConnectionString))
            {
                throw new PurgeDBException((int)ErrorCode.FailedToGetConnectionString, @"The connection string is missing.");
            }

            DatabaseAccessConfiguration dbConfig = new DatabaseAccessConfiguration(this.ConnectionString);
            // A timeout of zero lets the purge procedure run for as long as it needs, so a large
            // purge is not cut off part way through.
            dbConfig.CommandTimeout = 0;
            IPersistSession session = new PersistSessionFactory(dbConfig).Create();
            IPersistSessionContext persistSessionContext = session as IPersistSessionContext;
            // The command below needs the SQL connection context, which only the context interface
            // exposes; a session that does not implement it fails here, before the action is
            // built.
            Utils.AssertThatObjectIsNotNull(persistSessionContext, "cast to IPersistSessionContext");

            IAction action = this.factory.Create(this.configuration);

            GeneralCommand cmd = new GeneralCommand(persistSessionContext.SqlConnectionContext, action.Command);
            try
            {
                cmd.Execute();
                // The count comes only from an output parameter named @NumPurged of type Int; a
                // parameter with a different name, direction or type is ignored.
                foreach (SqlParameter sqlParam in cmd.CommandMetadata.Parameters)
                {
                    if (sqlParam.ParameterName == "@NumPurged" && sqlParam.Direction == System.Data.ParameterDirection.Output && sqlParam.SqlDbType == System.Data.SqlDbType.Int)
                    {
                        return Utils.ObjToInt(sqlParam.Value);
                    }
                }
            }
            catch (ConnectionException e)
            {
                // The password is stripped before the connection string goes into the message, so
                // credentials do not end up in logs or on screen.
                throw new PurgeDBException((int)ErrorCode.FailedToConnectToTheDatabase, @"Failed to connect to database: " + RemovePassword(persistSessionContext.SqlConnectionContext.DatabaseAccessConfiguration.ConnectionString) + ".", e);
            }
            catch (Exception e)
            {
                // Any other failure, including a PurgeDBException raised inside the try block, is
                // wrapped as StoredProcedureCallReturnedError with the original kept as the inner exception.
                throw new PurgeDBException((int)ErrorCode.StoredProcedureCallReturnedError, @"Error whilst executing the SQL stored procedure.", e);
            }

            // Zero is returned when the command succeeds but exposes no matching @NumPurged
            // parameter, so a zero here does not prove that nothing was removed.
            return 0;
        }

        /// <summary>
        /// Gets the connection string from registry.
        /// </summary>
        /// <returns>The connection string.</returns>
        internal string GetConnectionStringFromRegistry()
        {
            try
            {
                string connectionString;

                // This tool is compiled x86 only.
                if (this.configuration.Category.Equals(AuditingCategory, StringComparison.OrdinalIgnoreCase))
                {
                    connectionString = RegistryValue.ReadRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, SecurityKeyPath, SecurityDbConnectionStringValue);
                }
                else
                {
                    connectionString = RegistryValue.ReadRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, ManagementToolsKeyPath, MsDbConnectionStringValue);
                }

                return connectionString;
            }
            catch (Exception e)
            {
                // Registry failures are rethrown with the same error code as a missing connection
                // string, but only the message is kept, not the original exception.
                throw new PurgeDBException((int)ErrorCode.FailedToGetConnectionString, @"Failed to get connection string from registry: " + e.Message);
            }
        }

        /// <summary>
        /// Removes the password from a connection string so that it can be shown in messages.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>The connection string without its password.</returns>
        private static string RemovePassword(string connectionString)
        {
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                // The key is removed by name only, so the result still carries every other
                // setting, such as server and user, for diagnosis.
                builder.Remove("Password");
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                // A string the builder cannot parse yields an empty result rather than the raw
                // text, which might still contain the password.
                return string.Empty;
            }
        }
    }
}
