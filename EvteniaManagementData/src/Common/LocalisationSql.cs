using System.Data;
using System.Data.SqlClient;
using Evtenia.Management;

namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// DAL
    /// </summary>
    public sealed class LocalisationSql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Fetch record from the Localisation using the localisation type and language
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchLocalisation(int type, string language)
        {
            string commandName = "dbo.LocalisationGet";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            // Both the type and the language must match for a row to come back. If the language
            // has no entries the table is empty.
            commandMetadata.AddParameter("@LocalisationType", type);
            commandMetadata.AddParameter("@Language", language);

            return ExecuteAndReturnDataTable(commandMetadata);
        }
        #endregion
    }
}
