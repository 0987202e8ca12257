/*
 * Gives data access to data control policies on top of the generic TDaoEx base. Copying makes a
 * new policy with fresh correlation and identity GUIDs and adds the source's rule objects to it.
 * Policy names are read row by row into a name-to-id map. The default policy id is read and
 * written through DataControlPolicySql. GetDataControlPolicyRules is the loader behind
 * DataControlPolicyDto.Rules, and it relies on RegisterPersister having registered the rule
 * persister as well.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.Data.Common.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// This class implements IDataControlPolicyDao for use with data control.
    /// It contains all the methods necessary to insert, update, and delete objects of type IDBDataControlPolicy in the database.
    /// </summary>
    public sealed class DataControlPolicyDao : TDaoEx<IDBDataControlPolicy, DataControlPolicyDto, DataControlPolicySql, DataControlPolicyDataDefinition>, IDataControlPolicyDao
    {
        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public DataControlPolicyDao()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scc">the sql connection context</param>
        public DataControlPolicyDao(ISqlConnectionContext scc) : base(scc)
        {
        }

        #region IDataControlPolicyDao Members

        /// <summary>
        /// <see cref="IDataControlPolicyDao.CreatePolicy"/>
        /// </summary>
        public IDBDataControlPolicy CreatePolicy()
        {
            return CreateNew();
        }

        /// <summary>
        /// <see cref="IDataControlPolicyDao.CopyPolicy"/>
        /// </summary>
        public IDBDataControlPolicy CopyPolicy(IDBDataControlPolicy source)
        {
            IDBDataControlPolicy cloned = CreatePolicy();
            cloned.Name = source.Name;
            cloned.ContentXml = source.ContentXml;
            // Both tags get new GUIDs, so the copy does not share correlation or identity with its
            // source.
            cloned.CorrelationId = Guid.NewGuid().ToString();
            cloned.IdentityTag = Guid.NewGuid().ToString();
            // Reading source.Rules may trigger its lazy load from the database; rules are added by
            // reference, so both policies hold the same rule objects.
            foreach (IDBRule rule in source.Rules)
            {
                cloned.Rules.Add(rule);
            }
            return cloned;
        }

        /// <summary>
        /// <see cref="IDataControlPolicyDao.DeletePolicy"/>
        /// </summary>
        public void DeletePolicy(IDBDataControlPolicy dbPolicy)
        {
            dbPolicy.DeletedFlag = true;
            Submit(dbPolicy);
        }

        /// <summary>
        /// <see cref="IDataControlPolicyDao.GetPolicy"/>
        /// </summary>
        public IDBDataControlPolicy GetPolicy(int policyId)
        {
            return GetById(policyId);
        }

        /// <summary>
        /// <see cref="IDataControlPolicyDao.GetPolicyNames"/>
        /// </summary>
        public IDictionary<string, int> GetPolicyNames()
        {
            DataControlPolicySql crudCommands = new DataControlPolicySql(SqlContext);
            DataTable dt = crudCommands.FetchAll();
            ICrudCommandMetadata metadata = SqlContext.PersisterFactoryMap[DtoInterfaceType].CrudCommandMetadata;
            // A single PolicyDto is reused for every row; only its Name and Id are read before the
            // next row overwrites it.
            PolicyDto dto = new PolicyDto();
            Dictionary<string, int> policies = new Dictionary<string, int>();
            foreach (DataRow dr in dt.Rows)
            {
                dto.ReadFromDataRow(dr, metadata.MemberToColumnMap);
                // The indexer assignment lets a duplicate name keep the last row's id instead of
                // throwing: rows "A"→3 then "A"→5 give A→5.
                policies[dto.Name] = dto.Id;
            }
            return policies;
        }

        /// <summary>
        /// <see cref="IDataControlPolicyDao.GetDefaultPolicyId"/>
        /// </summary>
        public int GetDefaultPolicyId()
        {
            DataControlPolicySql crudCommands = new DataControlPolicySql(SqlContext);
            return crudCommands.GetDefaultPolicyId();
        }

        /// <summary>
        /// <see cref="IDataControlPolicyDao.SetDefaultPolicyId"/>
        /// </summary>
        public void SetDefaultPolicyId(int policyId)
        {
            DataControlPolicySql crudCommands = new DataControlPolicySql(SqlContext);
            crudCommands.SetDefaultPolicyId(policyId);
        }

        internal TracedList<IDBRule> GetDataControlPolicyRules(int policyId)
        {
            RuleSql ruleCrud = new RuleSql();
            ruleCrud.SqlConnectionContext = SqlContext;
            // This lookup needs the IDBRule persister to be registered already, which this class's
            // RegisterPersister arranges.
            ICrudCommandMetadata ruleMetadata = SqlContext.PersisterFactoryMap[typeof(IDBRule)].CrudCommandMetadata;

            DataTable dt = ruleCrud.FetchAllForPolicy(policyId);

            // The list is keyed by the owning policy id.
            UnitOfWorkList<IDBDataControlPolicy, IDBRule, IDBDataControlPolicy> rules
                = new UnitOfWorkList<IDBDataControlPolicy, IDBRule, IDBDataControlPolicy>(policyId);

            bool useCache = SqlContext.UnitOfWorkCache != null;

            RuleDao ruleDao = new RuleDao(SqlContext);

            if (useCache)
            {
                // The list is added to the cache before any rule is read.
                SqlContext.UnitOfWorkCache.Add(rules);
            }
            foreach (DataRow dr in dt.Rows)
            {
                DBRule dbRule = new DBRule();
                dbRule.ReadFromDataRow(dr, ruleMetadata.MemberToColumnMap);

                // Setting Dao and SqlContext lets each DBRule lazy-load its content conditions and
                // policy names through RuleDao later.
                dbRule.Dao = ruleDao;
                dbRule.SqlContext = ruleDao.SqlContext;
                if (useCache)
                {
                    SqlContext.UnitOfWorkCache.Add(dbRule);
                }
                ((TracedList<IDBRule>)rules).Add(dbRule);
            }
            // The flag is cleared after filling, so the initial load is not recorded as a change.
            rules.ModifiedFlag = false;
            return rules;
        }

        #endregion

        /// <summary>
        /// <see cref="TDao{I,T,C,D}.RegisterPersister"></see>
        /// </summary>
        public override void RegisterPersister()
        {
            // The base call registers the policy persister; the RuleDao call then adds the rule
            // persister that GetDataControlPolicyRules reads.
            base.RegisterPersister();
            RuleDao ruleDao = new RuleDao(SqlContext);
            ruleDao.RegisterPersister();
        }
    }
}
