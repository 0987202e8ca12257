using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Persists one table through the four stored procedures named in an ICrudCommandMetadata. It
    /// also runs ad-hoc procedures for subclasses through a single shared GeneralCommand. An
    /// instance is not safe to use from several threads at once, because each Execute call
    /// overwrites that command's connection context and metadata.
    /// </summary>
    public class CrudPersister : IPersister
    {
        /// <summary>
        /// Create a <see cref="CrudPersister"/> with a new <see cref="GeneralCommand"/> as the instance the Execute methods delegate to
        /// </summary>
        public CrudPersister()
        {
            generalCommand = new GeneralCommand();
        }
        
        /// <summary>
        /// Create a <see cref="CrudPersister"/> instance that will talk to the database referenced by
        /// <paramref name="sqlConnectionContext"/>. 
        /// <paramref name="sqlConnectionContext"/> may be changed later through the
        /// <see cref="SqlConnectionContext"/> property
        /// </summary>
        /// <remarks>Should use this constructor when <see cref="PersisterFactory"/> cannot create an instance of <see cref="CrudPersister"/> because an instance of <see cref="CrudPersister"/> has to commit its transaction on the SQL connection it has been provided</remarks>
        /// <param name="sqlConnectionContext">information on the database to connect to</param>
        protected CrudPersister(ISqlConnectionContext sqlConnectionContext)
            : this()
        {
            // Rejects a null context here, so a missing connection fails at construction and not
            // at the first query.
            Utils.AssertNullParameter(sqlConnectionContext, "sqlConnectionContext");
            this.SqlConnectionContext = sqlConnectionContext;
        }

        #region IPersister Members

        /// <summary>
        /// Get and set the <see cref="ISqlConnectionContext"/> object
        /// </summary>
        /// <remarks>The setter allows users to use the same <see cref="CrudPersister"/> instance to talk to a different database</remarks>
        public ISqlConnectionContext SqlConnectionContext
        {

            get { return m_sqlConnectionContext; }
            // Later Execute calls use the new context, because each one copies this property into
            // the shared GeneralCommand before it runs.
            set { m_sqlConnectionContext = value; }
        }

        /// <summary>
        /// Perform a Fetch operation by <paramref name="id"/> using the select command named in <paramref name="ccm"/>
        /// </summary>        
        /// <returns>the <see cref="DataRow"/> returned by the select command</returns>
        public DataRow FetchByID(int id, ICrudCommandMetadata ccm)
        {
            // The select procedure is called with an @ID parameter only. Any other parameters the
            // procedure declares must have defaults.
            GeneralCommandMetadata generalCommandMetadata = new GeneralCommandMetadata(ccm.SelectCommandName);
            generalCommandMetadata.Parameters.Add(new SqlParameter("@ID", id));
            return ExecuteAndReturnDataRow(generalCommandMetadata);
        }

        /// <summary>
        /// Perform an update to the database using the <see cref="DataTable.GetChanges"/> information
        /// </summary>
        /// <param name="dt">DataTable instance that has the changes we need to push to the database</param>        
        public void PersistAll(DataTable dt, ICrudCommandMetadata ccm)
        {
            #region Setup select adapter
            // The adapter is given this select command, but the row changes are written back only
            // through the insert, update and delete commands.
            SqlCommand selectCommand = new SqlCommand(ccm.SelectCommandName); // First one's the select       
            selectCommand.CommandType = CommandType.StoredProcedure;
            selectCommand.Parameters.Add("@ReturnValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            // The parameter name has no '@' prefix. Its source column "ID" makes the adapter bind
            // each row's ID value.
            selectCommand.Parameters.Add("ID", SqlDbType.Int, 0, "ID");
            #endregion Setup select adapter

            #region Setup Insert adapter
            // Setup the insert command
            SqlCommand insertCommand = new SqlCommand(ccm.InsertCommandName);
            insertCommand.CommandType = CommandType.StoredProcedure;
            insertCommand.Parameters.Add("@ReturnValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

            foreach (MemberToColumnMapEntry entry in ccm.MemberToColumnMap.GetAll())
            {
                // Each parameter takes its name and source column from the mapped column name, so
                // the DataTable columns and the procedure parameters must use those same names.
                SqlParameter newSqlParam = insertCommand.Parameters.Add(entry.ColumnName, entry.SqlType, entry.MaxSize, entry.ColumnName);
                newSqlParam.Direction = entry.Direction;
                // Numeric identities are automatically of SQL Type Output
                if (entry.ColumnName.Equals("ID"))
                {
                    // Forcing the ID parameter to Output lets the identity generated by the insert
                    // procedure flow back into the new row, whatever direction the map entry
                    // declares.
                    newSqlParam.Direction = ParameterDirection.Output;
                }
            }
            #endregion Setup Insert adapter

            #region Setup Update Adapter
            // Setup the update command
            SqlCommand updateCommand = new SqlCommand(ccm.UpdateCommandName);
            updateCommand.CommandType = CommandType.StoredProcedure;
            updateCommand.Parameters.Add("@ReturnValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            foreach (MemberToColumnMapEntry entry in ccm.MemberToColumnMap.GetAll())
            {
                SqlParameter newSqlParam = updateCommand.Parameters.Add(entry.ColumnName, entry.SqlType, entry.MaxSize, entry.ColumnName);
                // Unlike the insert, the update keeps the direction from each map entry, so ID is
                // sent in as an input key.
                newSqlParam.Direction = entry.Direction;
            }
            #endregion Setup Update Adapter

            #region Setup Delete Adapter
            // Setup the delete command
            SqlCommand deleteCommand = new SqlCommand(ccm.DeleteCommandName);
            deleteCommand.CommandType = CommandType.StoredProcedure;
            deleteCommand.Parameters.Add("@ReturnValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            // Delete binds only the row's ID, so the delete procedure must identify the row by
            // that alone.
            deleteCommand.Parameters.Add("ID", SqlDbType.Int, 0, "ID");
            #endregion Setup Delete Adapter

            // The transaction here is bubbly - if an outer transaction exists in the ADO.NET code the persisters ride along with that one.
            using (ITransactionScope transactionScope = SqlConnectionContext.CreateNestedTransactionScope())
            {
                // Every command must be enlisted before the adapter runs. Otherwise a command
                // would run outside the current transaction and its connection.
                SqlConnectionContext.AttachSqlTransaction(selectCommand);
                SqlConnectionContext.AttachSqlTransaction(insertCommand);
                SqlConnectionContext.AttachSqlTransaction(updateCommand);
                SqlConnectionContext.AttachSqlTransaction(deleteCommand);

                // The DataTable is expected to use the default source name "Table" mapped to the
                // map's table name. Its columns are mapped one-to-one by name.
                using (SqlDataAdapter sda = new SqlDataAdapter())
                {
                    // Bind select adapter to sda
                    sda.SelectCommand = selectCommand;
                    // Bind insert adapter to sda
                    sda.InsertCommand = insertCommand;
                    // Bind update adapter to sda
                    sda.UpdateCommand = updateCommand;
                    // Bind delete adapter to sda
                    sda.DeleteCommand = deleteCommand;
                    // Map table to precreated adapter table mapping
                    sda.TableMappings.Add("Table", ccm.MemberToColumnMap.TableName);

                    // Now the tablemappings we have are very basic, (Source=Dest) so process accordingly 
                    foreach (MemberToColumnMapEntry entry in ccm.MemberToColumnMap.GetAll())
                    {
                        // Map the db column names to those of the datatable
                        sda.TableMappings["Table"].ColumnMappings.Add(entry.ColumnName, entry.ColumnName);
                    }
                    // All the inserted, modified and deleted rows of dt are pushed in a single
                    // pass inside the scope.
                    DAUpdateHandler.DAUpdate(sda, dt);

                    // Commit is reached only if the update succeeds. An exception skips it, and
                    // disposing the scope then ends the transaction without this commit.
                    transactionScope.Commit();
                }
            }
        }

        /// <summary>
        /// Writes a parent-to-children relation in one call. The children are passed as a single
        /// delimited id string, and the parameter names come from the RelationUpdateMetadata.
        /// </summary>
        public void PersistRelation(int parentId, string objectIdList, RelationUpdateMetadata relationUpdateMetadata)
        {
            GeneralCommandMetadata generalCommandMetadata = new GeneralCommandMetadata(relationUpdateMetadata.CommandName);
            generalCommandMetadata.Parameters.Add(new SqlParameter(relationUpdateMetadata.IdColumnName, parentId));
            generalCommandMetadata.Parameters.Add(new SqlParameter(relationUpdateMetadata.IdListColumnName, objectIdList));
            ExecuteWithTransaction(generalCommandMetadata);
        }
        #endregion IPersister Members

        #region Implementation
        /// <summary>
        /// Execute the <paramref name="commandMetadata"/> using <see cref="GeneralCommand"/> and return the <see cref="DataTable"/>
        /// </summary>
        /// <param name="commandMetadata"></param>
        protected DataTable ExecuteAndReturnDataTable(GeneralCommandMetadata commandMetadata)
        {
            // Each of these helpers re-points the shared command at the current context and
            // metadata before executing. Concurrent calls on one instance would overwrite each
            // other's settings.
            generalCommand.SqlConnectionContext = this.SqlConnectionContext;
            generalCommand.CommandMetadata = commandMetadata;
            return generalCommand.ExecuteAndReturnDataTable();
        }

        protected DataRow ExecuteAndReturnDataRow(GeneralCommandMetadata commandMetadata)
        {
            generalCommand.SqlConnectionContext = this.SqlConnectionContext;
            generalCommand.CommandMetadata = commandMetadata;
            return generalCommand.ExecuteAndReturnDataRow();
        }
        
        protected XmlReader ExecuteAndReturnXmlReader(GeneralCommandMetadata commandMetadata)
        {
            generalCommand.SqlConnectionContext = this.SqlConnectionContext;
            generalCommand.CommandMetadata = commandMetadata;
            return generalCommand.ExecuteAndReturnXmlReader();
        }
        
        protected void Execute(GeneralCommandMetadata commandMetadata)
        {
            generalCommand.SqlConnectionContext = this.SqlConnectionContext;
            generalCommand.CommandMetadata = commandMetadata;
            generalCommand.Execute();
        }

        /// <summary>
        /// Same as Execute, except that GeneralCommand runs the command inside a transaction. The
        /// write methods in the subclasses use this variant.
        /// </summary>
        protected void ExecuteWithTransaction(GeneralCommandMetadata commandMetadata)
        {
            generalCommand.SqlConnectionContext = this.SqlConnectionContext;
            generalCommand.CommandMetadata = commandMetadata;
            generalCommand.ExecuteWithTransaction();
        }

        #endregion Implementation

        #region Data Members
        /// <summary>
        /// Represents the connection to the SQL database
        /// </summary>          
        private ISqlConnectionContext m_sqlConnectionContext;

        /// <summary>
        /// The object that encapsulates the details of how to execute a command with a SQLConnection 
        /// (which may have an optional transaction associated with it) - see <see cref="SqlConnectionContext"/>.
        /// All the Execute* methods delegate to it.
        /// </summary>        
        private readonly GeneralCommand generalCommand;

        #endregion Data Members
    }

}
