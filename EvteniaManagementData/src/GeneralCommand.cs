using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml;
using Evtenia.Management;
using Evtenia.Management.Dali;
using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// This Command class is used for commands that are NOT bound to a
    /// transaction.
    /// </summary>
    /// <remarks>
    /// A Command Object is thought to have well defined input and output
    /// parameters.
    /// </remarks>
    public class GeneralCommand
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public GeneralCommand() {}

        /// <summary>
        /// Constructor. Bind this command to a connection context. There
        /// is one connection context per database.
        /// </summary>
        ///
        public GeneralCommand(ISqlConnectionContext sqlConnectionContext, GeneralCommandMetadata commandMetadata)
        {
            // No null check here; the Impl methods assert the context and metadata at execution
            // time.
            this.sqlConnectionContext = sqlConnectionContext;

            this.CommandMetadata = commandMetadata;
        }

        /// <summary>
        /// Get or set the connection context.
        /// </summary>
        public ISqlConnectionContext SqlConnectionContext
        {
            get { return this.sqlConnectionContext; }
            set { this.sqlConnectionContext = value; }
        }

        /// <summary>
        /// Execute this command against the stored procedure specified in its
        /// constructor. Return the result as a data table.
        /// This method may be redirected to a duplicate database if the
        /// initial call to the method results in a transient exception
        /// of type deadlock or failover.
        /// </summary>
        ///
        public DataTable ExecuteAndReturnDataTable()
        {
            // Each retry runs the Impl method again from the start, building a fresh SqlCommand
            // from the metadata.
            return (DataTable) Utils.ExecuteAndHandleTransientErrors(
                this.sqlConnectionContext,
                new Utils.MethodThatMayThrowTransientError(this.ExecuteAndReturnDataTableImpl));
        }

        /// <summary>
        /// Execute this command against the stored procedure specified in its
        /// constructor. Return the result as a data row.
        /// This method may be redirected to a duplicate database if the
        /// initial call to the method results in a transient exception
        /// of type deadlock or failover.
        /// </summary>
        ///
        public DataRow ExecuteAndReturnDataRow()
        {
            return (DataRow) Utils.ExecuteAndHandleTransientErrors(
                this.sqlConnectionContext,
                new Utils.MethodThatMayThrowTransientError(this.ExecuteAndReturnDataRowImpl));
        }

        /// <summary>
        /// Execute this command against the stored procedure specified in its
        /// constructor. Return the result as an XmlReader.
        /// This method may be redirected to a duplicate database if the
        /// initial call to the method results in a transient exception
        /// of type deadlock or failover.
        /// </summary>
        ///
        public XmlReader ExecuteAndReturnXmlReader()
        {
            return (XmlReader) Utils.ExecuteAndHandleTransientErrors(
                this.sqlConnectionContext,
                new Utils.MethodThatMayThrowTransientError(this.ExecuteAndReturnXmlReaderImpl));
        }

        /// <summary>
        /// <para>
        /// Execute this command against the stored procedure specified
        /// in its constructor. Any data returned by the command is discarded.
        /// </para>
        /// This method may be redirected to a duplicate database if the
        /// initial call to the method results in a transient exception
        /// of type deadlock or failover.
        /// </summary>
        ///
        public void Execute()
        {
            Utils.ExecuteAndHandleTransientErrors(
                this.sqlConnectionContext,
                new Utils.MethodThatMayThrowTransientError(this.ExecuteImpl));
        }

        /// <summary>
        /// <para>
        /// Execute this command with a wrapping transaction scope (for use by TCs only).
        /// Best used if calling a SP that does not use datasets.
        /// If called within an existing scope this will result in a nested scope.
        /// </para>
        /// This method may be redirected to a duplicate database if the
        /// initial call to the method results in a transient exception
        /// of type deadlock or failover.
        /// </summary>
        ///
        public void ExecuteWithTransaction()
        {
            Utils.ExecuteAndHandleTransientErrors(
                this.sqlConnectionContext,
                new Utils.MethodThatMayThrowTransientError(this.ExecuteWithTransactionImpl));
        }

        /// <summary>
        /// Create a copy of the passed SqlParameter
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private static SqlParameter Clone(SqlParameter source)
        {
            // Copying the parameters keeps the shared metadata parameters out of the SqlCommand,
            // since a SqlParameter may belong to only one command's collection.
            SqlParameter p = new SqlParameter(source.ParameterName, source.SqlDbType);
            p.Direction = source.Direction;
            p.Value     = source.Value;
            p.Size      = source.Size;
            return p;
        }

        /// <summary>
        /// Create a version of the SqlCommand object from the metadata.
        /// This is lightweight metadata (we pay for copying
        /// strings but hey ...).
        /// </summary>
        private SqlCommand CreateSqlCommand()
        {
            // Parameters are copied in metadata order, so index i in the command matches index i
            // in the metadata, which ExtractParameterValues relies on.
            SqlCommand sqlCommand = new SqlCommand(this.CommandMetadata.CommandName);
            sqlCommand.CommandType = CommandType.StoredProcedure;

            // Attach the connection object
            this.SqlConnectionContext.AttachSqlConnection(sqlCommand);

            foreach (SqlParameter p in this.CommandMetadata.Parameters)
            {
                sqlCommand.Parameters.Add(Clone(p));
            }
            return sqlCommand;
        }

        /// <summary>
        /// write back the values from the schema to any output parameters
        /// </summary>
        /// <param name="cmd"></param>
        private void ExtractParameterValues(SqlCommand cmd)
        {
            if (this.CommandMetadata.Parameters.Count != cmd.Parameters.Count)
            {
                throw new ArgumentException("ExtractParameterValues: The number of command parameters does not match the length of th ecommand metadata parameter list.");
            }

            for (int i = 0; i < this.CommandMetadata.Parameters.Count; i++)
            {
                // Copies every value back, including inputs and the return value, by position.
                this.CommandMetadata.Parameters[i].Value = cmd.Parameters[i].Value;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private XmlReader ExecuteAndReturnXmlReaderImpl()
        {
            Utils.AssertThatObjectIsNotNull(this.SqlConnectionContext, "SqlConnectionContext");
            Utils.AssertThatObjectIsNotNull(this.CommandMetadata, "CommandMetadata");

            XmlReader xmlReader = null;

            // scope the connection
            using (IOpenConnectionScope scope = this.SqlConnectionContext.CreateOpenConnectionScope())
            {
                //--------------------------------------------
                // Build the SqlCommand
                //--------------------------------------------
                using (SqlCommand sqlCommand = CreateSqlCommand())
                {
                    try
                    {
                        // The result is copied into memory so the returned reader stays
                        // readable after the command and connection scope are disposed.
                        using (XmlReader dbReader = sqlCommand.ExecuteXmlReader())
                        {
                            xmlReader = CopyXmlReader(dbReader);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // Indicates that the last operation was an insert
                        // or other non data retrieving command
                    }
                    catch (Exception e)
                    {
                        log.ErrorFormat("Exception thrown while executing command {0} ({1}: {2}).", this.CommandMetadata.CommandName, e.GetType(), e.Message);

                        // Analyse the exception, convert it
                        // to a suitable SEC exception and throw it.
                        //
                        // AnalyseAndConvertException throws a new exception so we never get past
                        // this point in the catch block.
                        SPErrorHandler.AnalyseAndConvertException(e);
                    }

                    //
                    // Extract and check the return value. This should always be the first
                    // parameter in the parameter list of the Sqlcommand.
                    //
                    SPErrorHandler.CheckReturnCode(sqlCommand);
                } // sqlCommand.Dispose()
            }

            return xmlReader;
        }

        /// <summary>
        /// Copy the whole content of the passed reader into an in-memory reader.
        /// </summary>
        private static XmlReader CopyXmlReader(XmlReader source)
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            using (XmlWriter writer = XmlWriter.Create(text, writerSettings))
            {
                writer.WriteNode(source, true);
            }
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            return XmlReader.Create(new StringReader(text.ToString()), readerSettings);
        }

        /// <summary>
        /// Execute the specified command with the specified input parameters and
        /// return the results table.
        /// </summary>
        ///
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private DataTable ExecuteAndReturnDataTableImpl()
        {
            Utils.AssertThatObjectIsNotNull(this.SqlConnectionContext, "SqlConnectionContext");
            Utils.AssertThatObjectIsNotNull(this.CommandMetadata, "CommandMetadata");

            DataTable table;

            // scope the connection
            using (IOpenConnectionScope scope = this.SqlConnectionContext.CreateOpenConnectionScope())
            {
                //--------------------------------------------
                // Build the SqlCommand
                //--------------------------------------------
                using (SqlCommand sqlCommand = CreateSqlCommand())
                {
                    // Create the adapter
                    using (SqlDataAdapter da = new SqlDataAdapter(sqlCommand))
                    {
                        // Fill both runs the procedure and reads the result; output and return
                        // values are available only after the reader it uses is closed, which Fill
                        // does.
                        table = new DataTable();

                        try
                        {
                            // Read the values into the dataset

                            da.Fill(table);

                            // Set the output values
                            ExtractParameterValues(sqlCommand);
                        }
                        catch (Exception e)
                        {
                            log.ErrorFormat("Exception thrown while executing command {0} ({1}: {2}).", this.CommandMetadata.CommandName, e.GetType(), e.Message);

                            // Converts the exception (including SqlExceptions)
                            // to a suitable SEC Foundation exception and throws it.
                            SPErrorHandler.AnalyseAndConvertException(e);
                        }

                        //-----------------------------------------------------
                        // Return value is the first parameter. The following code
                        // should be the final test of the execution result.
                        //-----------------------------------------------------
                        SPErrorHandler.CheckReturnCode(sqlCommand);
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Execute the specified command with the specified input parameters and
        /// return the results as an element of a data table.
        /// </summary>
        ///
        private DataRow ExecuteAndReturnDataRowImpl()
        {
            Utils.AssertThatObjectIsNotNull(this.SqlConnectionContext, "SqlConnectionContext");
            Utils.AssertThatObjectIsNotNull(this.CommandMetadata, "CommandMetadata");

            // Calls the public retrying method, so this Impl is itself run inside a retry loop and
            // retries can nest.
            DataTable table = this.ExecuteAndReturnDataTable();

            // An empty result is an error here rather than a null row.
            if (table.Rows.Count == 0)
            {
                log.Error("ExecuteAndReturnDataRow: successful command execution did not return any data");
                throw new GeneralException("ExecuteAndReturnDataRow: successful command execution did not return any data");
            }

            return table.Rows[0];

        }

        /// <summary>
        /// This method allows you to perform the specified action against the
        /// database access to the database is maintained for the time the method
        /// is active with the Connection being closed before returning.
        /// </summary>
        ///
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private object ExecuteImpl()
        {
            Utils.AssertThatObjectIsNotNull(this.SqlConnectionContext, "SqlConnectionContext");
            Utils.AssertThatObjectIsNotNull(this.CommandMetadata, "CommandMetadata");

            // scope the connection
            using (IOpenConnectionScope scope = this.SqlConnectionContext.CreateOpenConnectionScope())
            {
                //--------------------------------------------
                // Build the SqlCommand
                //--------------------------------------------
                using (SqlCommand sqlCommand = CreateSqlCommand())
                {
                    try
                    {
                        sqlCommand.ExecuteNonQuery();

                        // Set the output values
                        ExtractParameterValues(sqlCommand);
                    }
                    catch (Exception e)
                    {
                        log.ErrorFormat("Exception thrown while executing command {0} ({1}: {2}).", this.CommandMetadata.CommandName, e.GetType(), e.Message);

                        //
                        // AnalyseAndConvertException throws a new exception so we never get past
                        // this point in the catch block.
                        //
                        // We cannot guarantee the state of the output parameters
                        // in the schema so we cannot extract them.
                        //
                        SPErrorHandler.AnalyseAndConvertException(e);
                    }

                    // --------------------
                    // Check the integrity of the results.
                    // -------------------
                    SPErrorHandler.CheckReturnCode(sqlCommand);
                }
            }

            return null;
        }

        /// <summary>
        /// This method allows you to perform the specified action against the
        /// database in a transaction which is automatically committed if no error
        /// occurs. Any data returned by the command is discarded.
        /// </summary>
        ///
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private object ExecuteWithTransactionImpl()
        {
            Utils.AssertThatObjectIsNotNull(this.SqlConnectionContext, "SqlConnectionContext");
            Utils.AssertThatObjectIsNotNull(this.CommandMetadata, "CommandMetadata");

            // The SqlCommand instance for this request from this thread
            // Note: always wrap an instance of Disposable in a using statement
            using (SqlCommand sqlCommand = CreateSqlCommand())
            {
                // The scope is created after the command, so the command is attached to its
                // transaction explicitly below.
                using (ITransactionScope scope = this.SqlConnectionContext.CreateNestedTransactionScope())
                {
                    // Attach this command to the transaction
                    this.SqlConnectionContext.AttachSqlTransaction(sqlCommand);

                    try
                    {
                        sqlCommand.ExecuteNonQuery();

                        // Set the output values
                        ExtractParameterValues(sqlCommand);
                    }
                    catch (Exception e)
                    {
                        log.ErrorFormat("Exception thrown while executing command {0} ({1}: {2}).", this.CommandMetadata.CommandName, e.GetType(), e.Message);

                        // All exceptions get passed to this class.
                        // Analyse the exception, convert it
                        // to a suitable SEC exception and throw it.
                        //
                        // AnalyseAndConvertException throws a new exception so we never get past
                        // this point in the catch block.
                        //
                        // We cannot guarantee the state of the output parameters
                        // in the schema so we cannot extract them.
                        //
                        SPErrorHandler.AnalyseAndConvertException(e);
                    }

                    // Check the integrity of the results.
                    SPErrorHandler.CheckReturnCode(sqlCommand);

                    // Now close the transaction
                    scope.Commit();
                }
            }

            return null;
        }

        private ISqlConnectionContext sqlConnectionContext;
        private GeneralCommandMetadata commandMetadata;

        /// <summary>Get or set the metadata</summary>
        public GeneralCommandMetadata CommandMetadata
        {
            get { return this.commandMetadata; }

            set { this.commandMetadata = value; }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
