/*
 * Runs lookup queries for content-condition data outside the generic CRUD path. Each method wraps
 * one stored procedure name in a GeneralCommandMetadata, adds at most one integer parameter, and
 * returns the whole result as a DataTable from ExecuteAndReturnDataTable. Callers convert the rows
 * themselves. RuleDao, for instance, sets SqlConnectionContext on a new instance, calls
 * FetchAllForRule and hydrates each row with the content-condition member map.
 */
using System.Data;
using System.Data.SqlClient;
using Evtenia.Management.Data;

namespace Evtenia.Management.Data.DataControl
{
    /// <summary>
    /// The Microsoft(c) SQL Server Data Access Policy object for working with Content Control List data.
    /// </summary>
    public class ContentConditionSql : CrudPersister
    {
        /// <summary>
        /// Implements methods used to persist Content Condition List data to/from the database.
        /// </summary>
        public ContentConditionSql()
        {
        }

        /// <summary>
        /// No parameter is added, so the procedure's full result set comes back.
        /// </summary>
        internal DataTable FetchAllContentControlListDescriptions()
        {
            GeneralCommandMetadata gcmd =
                new GeneralCommandMetadata("dbo.ContentControlListDescriptionGetAll");

            return ExecuteAndReturnDataTable(gcmd);
        }

        internal DataTable FetchAll()
        {
            GeneralCommandMetadata gcmd =
                new GeneralCommandMetadata("dbo.ContentControlListGetAll");

            return ExecuteAndReturnDataTable(gcmd);
        }

        /// <summary>
        /// RuleDao reads each returned row into a DBContentCondition, so the result columns must
        /// match that type's member map.
        /// </summary>
        internal DataTable FetchAllForRule(int ruleId)
        {
            GeneralCommandMetadata gcmd =
                new GeneralCommandMetadata("dbo.RuleContentControlListsGet");
            gcmd.AddParameter("@RuleId", ruleId);

            return ExecuteAndReturnDataTable(gcmd);
        }

        internal DataTable GetPolicyNames(int contentConditionId)
        {
            GeneralCommandMetadata gcmd =
                new GeneralCommandMetadata("dbo.ContentControlListPolicynamesGetAll");
            gcmd.AddParameter("@ContentControlListID", contentConditionId);

            return ExecuteAndReturnDataTable(gcmd);
        }

        internal DataTable GetRuleNames(int contentConditionId)
        {
            GeneralCommandMetadata gcmd =
                new GeneralCommandMetadata("dbo.ContentControlListRulenamesGetAll");
            gcmd.AddParameter("@ContentControlListID", contentConditionId);

            return ExecuteAndReturnDataTable(gcmd);
        }
    }
}
