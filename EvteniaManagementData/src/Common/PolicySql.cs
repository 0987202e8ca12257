using System;
using System.Data;
using System.Data.SqlClient;
namespace Evtenia.Management.Data.Common
{
    /// <summary>
    /// DAL
    /// </summary>
    public sealed class PolicySql : CrudPersister
    {
        #region Public interface

        /// <summary>
        /// Fetch a record from the Policy using the supplied Type and Name
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchByTypeAndName(int type, string name)
        {
            string commandName = "dbo.PolicyByTypeAndNameGet";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            commandMetadata.AddParameter("@Type", type);
            commandMetadata.AddParameter("@Name", name);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        /// <summary>
        /// Fetch a record from the Policy using the supplied unique Identity tag
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchByIdentityTag(string identityTag)
        {
            string commandName = "dbo.PolicyByIdentityTagGet";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            commandMetadata.AddParameter("@IdentityTag", identityTag);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        /// <summary>
        /// Fetch all policies of the supplied Type
        /// </summary>
        /// <returns>DataTable</returns>
        internal DataTable FetchAllByType(int type)
        {
            string commandName = "dbo.PolicyListGet";

            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata(commandName);
            commandMetadata.AddParameter("@Type", type);

            return ExecuteAndReturnDataTable(commandMetadata);
        }

        #region Manage the default policy settings

        /// <summary>
        /// Get the default policy id for the supplied type
        /// </summary>
        /// <returns>id</returns>
        internal int GetDefaultPolicyId(int policyType)
        {
            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.DefaultPolicyIdGet");
            commandMetadata.AddParameter("@PolicyType", policyType);
            // The output parameter is kept so that its value can be read after the command runs.
            SqlParameter output = commandMetadata.AddOutputParameter("@PolicyID", SqlDbType.Int);

            Execute(commandMetadata);

            // Fails loudly when the procedure set no value, for example when there is no default
            // for the type, and does not cast a DBNull.
            Utils.AssertThatObjectIsNotNull(output.Value, "Output SQL parameter value");
            // The cast requires the procedure to return an int. A value of any other type would
            // throw InvalidCastException here.
            return (int)output.Value;
        }

        /// <summary>
        /// Set the default policy id for the supplied type
        /// </summary>
        internal void SetDefaultPolicyId(int policyType, int policyId)
        {
            GeneralCommandMetadata commandMetadata = new GeneralCommandMetadata("dbo.DefaultPolicyIdSet");
            commandMetadata.AddParameter("@PolicyType", policyType);
            commandMetadata.AddParameter("@PolicyID", policyId);

            // Changing the default is a write, so it runs inside a transaction.
            ExecuteWithTransaction(commandMetadata);
        }
        #endregion

        #endregion
    }
}
