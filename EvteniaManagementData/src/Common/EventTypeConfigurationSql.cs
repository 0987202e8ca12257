/*
 * Provides two dashboard reads: the event configuration list and the main event data. Each calls a
 * stored procedure with the subestate id taken from this persister's SqlConnectionContext and
 * returns the resulting DataTable.
 */
using System.Data;
using System.Data.SqlClient;
namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// DAL
    /// </summary>
    public sealed class EventTypeConfigurationSql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Fetch all Events Configuration data for the dashboard
        /// </summary>
        /// <returns></returns>
        internal DataTable FetchAll()
        {
            // SqlConnectionContext must be assigned before this call, because the default
            // CrudPersister constructor leaves it unset.
            int subestateId = SqlConnectionContext.DatabaseAccessConfiguration.SubestateId;

            string commandName = "dbo.DashboardConfigurationEventsGetAll";
            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            commandMetadata.AddParameter("@SubestateID", subestateId);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        /// <summary>
        /// Fetch main Events data for the dashboard
        /// </summary>
        /// <returns></returns>
        internal DataTable DashboardDataGet()
        {
            // This uses the same subestate scoping as FetchAll; only the procedure name differs.
            int subestateId = SqlConnectionContext.DatabaseAccessConfiguration.SubestateId;

            string commandName = "dbo.DashboardEventsDataGet";
            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            commandMetadata.AddParameter("@SubestateID", subestateId);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        #endregion
    }
}
