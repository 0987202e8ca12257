using System.Data;
using System.Data.SqlClient;

namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// DAL
    /// </summary>
    public sealed class DataSourceSql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Fetch record from the DataSourceEntry using the supplied Name
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchByName(string dataSourceName)
        {
            string commandName = "dbo.DataSourceEntryGetByName";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            // Matches on the data source name. An unknown name gives an empty table.
            commandMetadata.AddParameter("@DataSourceName", dataSourceName);

            return ExecuteAndReturnDataTable(commandMetadata);
        }
		
        /// <summary>
        /// Fetch all record from the DataSourceEntry
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchAll()
        {
            // Returns every data source entry, with no parameters.
            string commandName = "dbo.DataSourceEntryGetAll";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);

            return ExecuteAndReturnDataTable(commandMetadata);
        }
        
        #endregion
    }
}
