using System.Data;

namespace Evtenia.Management.Data.SubEstates
{
    /// <summary>
    /// DAL of sub-estate users, beyond the CRUD procedures.
    /// </summary>
    internal sealed class UserSql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Fetch the user with the given name; status 22 (ObjectNotFoundException) when there is
        /// none.
        /// </summary>
        /// <returns>DataRow</returns>
        internal DataRow FetchByName(string name)
        {
            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.SubEstateUserGetByName");
            commandMetadata.AddParameter("@Name", name);

            return ExecuteAndReturnDataRow(commandMetadata);
        }

        #endregion
    }
}
