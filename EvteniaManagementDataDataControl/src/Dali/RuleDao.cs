using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Evtenia.Management.Dali;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// A Data Access Object type corresponding to the <see cref="IDBRule"/> type.
    /// </summary>
    internal class RuleDao : TDaoEx<IDBRule, DBRule, RuleSql, RuleDataDefinition>, IRuleDao
    {
        #region Constructors
        private RuleDao() { }

        // The Dao objects can also be instantiated using the SqlContext resource management framework.
        internal RuleDao(ISqlConnectionContext scc) : base(scc) { }
        #endregion  // Constructors

        #region Overrides

        /// <summary>
        /// Registers the management object represented by the Dao with the database framework.  This allows
        /// generic object persistence and updating to occur, specifically through the use of the
        /// <see cref="BaseDatabase.FetchObjectsForTypeByRelation"/> and
        /// <see cref="BaseDatabase.UpdateRelation"/> methods.
        /// </summary>
        public override void RegisterPersister()
        {
            // tell the base guy to do his job.
            base.RegisterPersister();

            // Now register our 2nd type (a nested description object)
            IPersisterFactory pf;
            // Guarded so a repeated registration on the same context does not add the description
            // type twice.
            if (SqlContext.PersisterFactoryMap[typeof(IDBRuleDescription)] == null)
            {
                pf = new TPersisterFactory<RuleSql, RuleDescriptionDataDefinition>();
                SqlContext.PersisterFactoryMap.Add(typeof(IDBRuleDescription), pf);
            }

            // Now register our one-to-many relationship
            RuleCclDao rd = new RuleCclDao(this.SqlContext);
            // The link and content condition persisters are registered here too, so relation
            // fetches and updates from a rule can resolve both types.
            rd.RegisterPersister();

            ContentConditionDao ccDao = new ContentConditionDao(this.SqlContext);
            ccDao.RegisterPersister();
        }

        #endregion

        #region IRuleDao Members

        /// <summary>
        /// Implements the <see cref="IRuleDao.CopyRule"/> method.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public IDBRule CopyRule(IDBRule source)
        {
            // The copy gets a new identity from CreateNew. Only field values and links are carried
            // over.
            IDBRule newRule = this.CreateNew();

            newRule.Name = source.Name;
            newRule.Comment = source.Comment;
            newRule.Configuration = source.Configuration;
            newRule.ApplyToAllPolicies = source.ApplyToAllPolicies;
            newRule.RuleType = source.RuleType;

            RuleCclDao ruleCclDao = new RuleCclDao(this.SqlContext);

            foreach (KeyValuePair<IDBContentCondition, IRuleCCLDto> ccLink in source.ContentConditions2)
            {
                IDBContentCondition ccl = ccLink.Key;
                IRuleCCLDto ruleCcl = ccLink.Value;

                // A fresh link object is created for each content condition, so the copy never
                // shares link rows with the source. The content condition itself is reused.
                IRuleCCLDto newRuleCcl = (IRuleCCLDto)ruleCclDao.CreateNew(ccl);
                newRuleCcl.Quantity = ruleCcl.Quantity;
                newRule.ContentConditions2.Add(ccl, newRuleCcl);
            }

            return newRule;
        }

        /// <summary>
        /// Implements the <see cref="IRuleDao.CreateRule"/> method.
        /// </summary>
        /// <returns></returns>
        public IDBRule CreateRule()
        {
            return CreateNew();
        }

        /// <summary>
        /// Implements the <see cref="IRuleDao.DeleteRule"/> method.
        /// </summary>
        /// <param name="obj"></param>
        public void DeleteRule(IDBRule obj)
        {
            obj.DeletedFlag = true;
            // Deletion is a flagged submit rather than a direct delete call, so it goes through
            // the same persistence path as updates.
            Submit(obj);
        }

        /// <summary>
        /// Implements the <see cref="IRuleDao.GetRule"/> method.
        /// </summary>
        /// <param name="ruleId"></param>
        /// <returns></returns>
        public IDBRule GetRule(int ruleId)
        {
            return GetById(ruleId);
        }

        /// <summary>
        /// Implements the <see cref="IRuleDao.GetRuleDescriptions"/> method.
        /// </summary>
        /// <returns></returns>
        public IList<IDBRuleDescription> GetRuleDescriptions()
        {
            List<IDBRuleDescription> ruleDescrList = new List<IDBRuleDescription>();

            // We could use a MultiFetchSet here, but it would require us to connect to
            // the database twice, a waste of time.  Instead, we brute force the fetch below.
            RuleSql ruleSqlPersister = new RuleSql();
            ruleSqlPersister.SqlConnectionContext = SqlContext;
            DataTable dt = ruleSqlPersister.FetchAllRuleDescriptions();

            ICrudCommandMetadata dd =
                SqlContext.PersisterFactoryMap[typeof(IDBRuleDescription)].CrudCommandMetadata;

            foreach (DataRow dr in dt.Rows)
            {
                DBRuleDescription rule = new DBRuleDescription();
                rule.ReadFromDataRow(dr, dd.MemberToColumnMap);
                ruleDescrList.Add(rule);
            }

            // Wrapped read-only so callers cannot add to or remove from the returned list.
            return new ReadOnlyCollection<IDBRuleDescription>(ruleDescrList);
        }

        /// <summary>
        /// Specialized logic used by <see cref="DBRule"/>.
        /// </summary>
        /// <param name="ruleId"></param>
        /// <returns></returns>
        internal TracedList<IDBContentCondition> GetRuleContentConditions(int ruleId)
        {
            ContentConditionSql ccSqlPersister = new ContentConditionSql();
            ccSqlPersister.SqlConnectionContext = SqlContext;

            ICrudCommandMetadata dd =
                SqlContext.PersisterFactoryMap[typeof(IDBContentCondition)].CrudCommandMetadata;

            // Interesting issue here: the data definition coming from RuleDataDefinition will
            // not include the X-to-1 data table presence, so the generic
            // Fetch() operation will fail since for this specific table, the data
            // definition that we're supplying here will be different than the "generic"
            // version of the same data definition.
            DataTable dt =
                ccSqlPersister.FetchAllForRule(ruleId);

            UnitOfWorkList<IDBRule, IDBContentCondition, IDBRule> crudRuleContentConditions =
                new UnitOfWorkList<IDBRule, IDBContentCondition, IDBRule>(ruleId);

            // The cache is optional. Without it the list and its items are built but not tracked
            // by the unit of work.
            bool cacheIsPresent = (SqlContext.UnitOfWorkCache != null);
            ContentConditionDao ccDao = new ContentConditionDao(SqlContext);

            if (cacheIsPresent)
                SqlContext.UnitOfWorkCache.Add(crudRuleContentConditions);

            foreach (DataRow dr in dt.Rows)
            {
                DBContentCondition cc = new DBContentCondition();
                cc.ReadFromDataRow(dr, dd.MemberToColumnMap);
                // Each item gets the Dao, so later saves and lazy loads work from the loaded
                // object.
                cc.Dao = ccDao;

                if (cacheIsPresent)
                    SqlContext.UnitOfWorkCache.Add(cc);

                crudRuleContentConditions.Add(cc);
            }

            // Cleared after filling, so the loading adds are not treated as user changes to
            // submit.
            crudRuleContentConditions.ModifiedFlag = false;
            return crudRuleContentConditions;
        }

        internal Dictionary<string, int> GetPolicyNames(int ruleId)
        {
            RuleSql ruleSqlPersister = new RuleSql();
            ruleSqlPersister.SqlConnectionContext = SqlContext;
            DataTable dt = ruleSqlPersister.GetPolicyNames(ruleId);

            Dictionary<string, int> policyNames = new Dictionary<string, int>();

            foreach (DataRow dr in dt.Rows)
            {
                // Column 0 is the policy name and column 1 the ID. Dictionary.Add throws if two
                // policies return the same name.
                policyNames.Add(Utils.ObjToString(dr[0]), Utils.ObjToInt(dr[1]));
            }
            return policyNames;
        }

        #endregion
    }
}
