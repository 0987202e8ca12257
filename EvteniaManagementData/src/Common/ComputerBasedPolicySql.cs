using System;
using System.Data;
using System.Data.SqlClient;
namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// DAL
    /// </summary>
    public sealed class ComputerBasedPolicySql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Fetch record(s) from the ComputerBasedPolicy using the supplied Type and Name
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchByTypeAndName(int type, string name)
        {
            // Type and name together select the policies. Several rows may come back, so a table
            // is returned.
            string commandName = "dbo.ComputerBasedPolicyByTypeAndNameGet";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            commandMetadata.AddParameter("@Type", type);
            commandMetadata.AddParameter("@Name", name);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        /// <summary>
        /// Fetch single row of the Computer Based Policy using the supplied unique Identity Tag
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchByIdentityTag(string identityTag)
        {
            // Even though the identity tag is described as unique, the caller still receives a
            // DataTable and must handle an empty one.
            string commandName = "dbo.ComputerBasedPolicyByIdentityTagGet";
            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            commandMetadata.AddParameter("@IdentityTag", identityTag);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        #endregion
    }
}
