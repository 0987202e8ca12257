using System;
using System.Data;
using System.Data.SqlClient;
using Evtenia.Management;

namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// DAL
    /// </summary>
    public sealed class DashboardDefaultEventThresholdsSql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Fetch record from the DashboardDefaultEventThreshold using the supplied Type
        /// </summary>
        /// <returns>DataTable</returns>

        internal DataTable FetchByEventType(EventType eventType)
        {
            string commandName = "dbo.DashboardDefaultEventThresholdGetByEventType";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            // The enum value is passed as-is. The procedure's parameter must accept the enum's
            // underlying integer.
            commandMetadata.AddParameter("@EventType", eventType);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        /// <summary>
        /// Fetch all the records from the DashboardDefaultEventThreshold
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchAll()
        {
            // Takes no parameters and returns every threshold row.
            string commandName = "dbo.DashboardDefaultEventThresholdGetAll";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            return ExecuteAndReturnDataTable(commandMetadata);
        }

        #endregion
    }
}
