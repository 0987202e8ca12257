using System.Data;
using System.Data.SqlClient;
using Evtenia.Management.Data;

namespace Evtenia.Management.Data.DataControl
{
    /// <summary>
    /// The Microsoft(c) SQL Server Data Access Policy object for working with Data Control Rule data.
    /// </summary>
    public class RuleSql : CrudPersister
    {
        public RuleSql()
        {
        }

        internal DataTable FetchAllRuleDescriptions()
        {
            GeneralCommandMetadata gcmd =
                new GeneralCommandMetadata("dbo.RuleDescriptionGetAll");

            return ExecuteAndReturnDataTable(gcmd);
        }

        /// <summary>
        /// Retrieves all of the rules associated with the specified policy.
        /// </summary>
        /// <param name="policyId">The ID of the policy to fetch rules for.</param>
        /// <returns></returns>
        internal DataTable FetchAllForPolicy(int policyId)
        {
            GeneralCommandMetadata gcmd =
                new GeneralCommandMetadata("dbo.PolicyRulesGet");
            gcmd.AddParameter("@PolicyID", policyId);

            return ExecuteAndReturnDataTable(gcmd);
        }

        internal DataTable GetPolicyNames(int ruleId)
        {
            GeneralCommandMetadata gcmd =
                new GeneralCommandMetadata("dbo.RulePolicyNamesGet");
            gcmd.AddParameter("@RuleID", ruleId);

            return ExecuteAndReturnDataTable(gcmd);
        }
    }
}
