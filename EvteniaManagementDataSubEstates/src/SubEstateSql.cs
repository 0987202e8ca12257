using System.Data;

namespace Evtenia.Management.Data.SubEstates
{
    /// <summary>
    /// DAL of sub-estates, beyond the CRUD procedures.
    /// </summary>
    internal sealed class SubEstateSql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Fetch every sub-estate
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchAll()
        {
            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.SubEstateGetAll");

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        /// <summary>
        /// Fetch the sub-estates holding the group with the given identity (external) tag; an
        /// unknown tag gives an empty table.
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchByGroup(string groupIdentityTag)
        {
            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.SubEstateGetByGroup");
            commandMetadata.AddParameter("@ExternalTag", groupIdentityTag);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        #endregion
    }
}
