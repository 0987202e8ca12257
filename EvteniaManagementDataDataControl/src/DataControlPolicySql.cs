/*
 * Lists policies and reads or sets the default data-control policy through stored procedures.
 * Every command carries the type value from the static m_policyType, so all instances send the
 * same type. GetDefaultPolicyId reads its answer from an output parameter after Execute, while
 * SetDefaultPolicyId sends its write through ExecuteWithTransaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.Data;

namespace Evtenia.Management.Data.DataControl
{
    /// <summary>
    /// The Microsoft(c) SQL Server Data Access Policy object for working with Data Control Policy data.
    /// </summary>
    public sealed class DataControlPolicySql : CrudPersister
    {
        public DataControlPolicySql()
        {
        }

        /// <summary>
        /// This overload hands an existing connection context to the base class.
        /// </summary>
        internal DataControlPolicySql(ISqlConnectionContext sqlConnectionContext) :
            base(sqlConnectionContext)
        {
        }

        internal DataTable FetchAll()
        {
            GeneralCommandMetadata gcmd =
                new GeneralCommandMetadata("dbo.PolicyListGet");

            gcmd.AddParameter("@Type", m_policyType);

            return ExecuteAndReturnDataTable(gcmd);
        }


        internal int GetDefaultPolicyId()
        {
            GeneralCommandMetadata gcmd =
                new GeneralCommandMetadata("dbo.DefaultPolicyIdGet");

            gcmd.AddParameter("@PolicyType", m_policyType);
            // The parameter object is kept so its Value can be read once Execute returns.
            SqlParameter param = gcmd.AddOutputParameter("@PolicyID", SqlDbType.Int);

            Execute(gcmd);

            // Better safe than sorry ...
            Utils.AssertThatObjectIsNotNull(param.Value, "Output SQL parameter value");
            // The cast unboxes, so it succeeds only if the output value is a boxed Int32.
            return (int)param.Value;
        }


        internal void SetDefaultPolicyId(int policyId)
        {
            GeneralCommandMetadata gcmd = 
                new GeneralCommandMetadata("dbo.DefaultPolicyIdSet");

            gcmd.AddParameter("@PolicyType", m_policyType);
            gcmd.AddParameter("@PolicyID", policyId);

            ExecuteWithTransaction(gcmd);
        }


        /// <summary>
        /// This field is static and is computed once from the enum, so every instance and every
        /// call sends the same type value.
        /// </summary>
        static int m_policyType = (int)PolicyType.DataControl;
    }
}
