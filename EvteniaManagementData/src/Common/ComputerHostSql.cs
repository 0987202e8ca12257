using System.Data;
using System.Data.SqlClient;

namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// Sql implementation that sits between the BL and DAL layers
    /// </summary>
    public sealed class ComputerHostSql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Standard constructor
        /// </summary>
        public ComputerHostSql() : base()
        {
        }

        #endregion

        #region Internal interface

        /// <summary>
        /// Fetch the computer host information for the supplied RMS address from the database
        /// </summary>
        /// <returns>DataTable containing the matching computer host</returns>
        internal DataTable FetchByRmsAddress(string rmsAddress)
        {
            // Looks up hosts by RMS address. The result is a table, because the procedure may
            // return zero rows or several.
            string commandName = "dbo.ComputerHostByRmsAddressGet";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            
            // The parameter name must match the one the procedure declares, including the '@'.
            commandMetadata.AddParameter("@RmsAddress", rmsAddress);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        #endregion
    }
}
