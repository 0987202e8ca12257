using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// This class encapsulates information about a Stored Procedure:
    /// its name and parameters.
    /// </summary>
    public class GeneralCommandMetadata
    {
        private readonly List<SqlParameter> parameters;

        /// <summary>
        /// Constructor. The return value parameter is always added first.
        /// </summary>
        public GeneralCommandMetadata(string commandName)
        {
            this.CommandName = commandName;
            this.parameters = new List<SqlParameter>();
            // The return value parameter is always at index 0, which
            // SPErrorHandler.ExtractReturnValue requires.
            SqlParameter p = new SqlParameter("@ReturnValue", SqlDbType.Int);
            p.Direction = ParameterDirection.ReturnValue;
            this.parameters.Add(p);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        ///
        public GeneralCommandMetadata(string commandName, IEnumerable<SqlParameter> parameters)
            : this(commandName)
        {
            // Return value parameters in the input list are dropped so only the one added first
            // remains.
            foreach (SqlParameter p in parameters)
            {
                // Skip any return value parameters
                if (p.Direction == ParameterDirection.ReturnValue)
                {
                    continue;
                }
                // The given parameter objects themselves are stored, not copies; their values are
                // overwritten after each execution.
                this.parameters.Add(p); 
             }
        }

        /// <summary>
        /// Get or set the CommandName
        /// </summary>
        public string CommandName
        {
            get { return this.commandName; }

            set { this.commandName = value; }
        }

        /// <summary>
        /// Get the parameters (read only). Note that you cannot
        /// add parameters directly to the collection as we require
        /// that the CommandName is set first. Use the AddParameter methods
        /// instead.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public List<SqlParameter> Parameters
        {
            // The list is returned as is, so callers can add to it; adding a second return value
            // parameter would not be caught here.
            get { return this.parameters; }
        }

        /// <summary>
        /// Add a custom parameter. This method must only be used to create input parameters.
        /// Output parameters must use one of the overloads of AddOutputParameter.
        /// </summary>
        ///
        public SqlParameter AddParameter(string name, object value)
        {
            // The SQL type is inferred from the value; a null value gives no type information.
            SqlParameter p = new SqlParameter(name, value ?? System.DBNull.Value);
            this.parameters.Add(p);
            return p;
        }

        /// <summary>
        /// Add a custom output parameter of the specified type. A type is required
        /// to be specified since the value of the parameter in the schema is
        /// set to null.
        /// </summary>
        ///
        public SqlParameter AddOutputParameter(string name, System.Data.SqlDbType type)
        {
            SqlParameter p = new SqlParameter(name, type);
            p.Direction = ParameterDirection.Output;
            this.parameters.Add(p);
            return p;
        }

        /// <summary>
        /// Add a custom output parameter of the specified type. A type is required
        /// to be specified since the value of the parameter in the schema is
        /// set to null.
        /// </summary>
        ///
        public SqlParameter AddOutputParameter(string name, System.Data.SqlDbType type, int size)
        {
            // A size is needed for variable-length output types, such as strings, so the returned
            // value is not truncated.
            SqlParameter p = new SqlParameter(name, type, size);
            p.Direction = ParameterDirection.Output;
            this.parameters.Add(p);
            return p;
        }

        private string commandName;
    }
}
