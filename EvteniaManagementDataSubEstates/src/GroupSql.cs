using System.Data;

namespace Evtenia.Management.Data.SubEstates
{
    /// <summary>
    /// DAL of groups, beyond the CRUD procedures.
    /// </summary>
    internal sealed class GroupSql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Fetch the group with the given external tag; status 22 (ObjectNotFoundException) when
        /// there is none.
        /// </summary>
        /// <returns>DataRow</returns>
        internal DataRow FetchByExternalTag(string externalTag)
        {
            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.GroupGetByExternalTag");
            commandMetadata.AddParameter("@ExternalTag", externalTag);

            return ExecuteAndReturnDataRow(commandMetadata);
        }

        /// <summary>
        /// Fetch the external tag of the system group.
        /// </summary>
        /// <returns>DataRow whose column 0 is the tag</returns>
        internal DataRow FetchSystemIdentifier()
        {
            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.GroupSystemIdentifierGet");

            return ExecuteAndReturnDataRow(commandMetadata);
        }

        #endregion
    }
}
