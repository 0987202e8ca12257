/*
 * Static helpers that turn backend rule records into domain rule proxies and back, and that keep
 * the policies using a rule in step with it. ToRuleType converts the stored integer type, and
 * CreateRule uses it to load a rule by id and build a PersistentContentRule or a
 * PersistentFileRule. GetDBRule goes the other way, from one of those two proxies to its database
 * object. GetReferencingPolicies resolves policy names through the session's data-control service,
 * and RefreshPolicyAssociations uses it to make each of those policies write itself to its
 * database object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.Session;
using ExpressionCheckerLib;
using Evtenia.Management.Auditing.Interfaces;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Static methods for handling rules.
    /// </summary>
    internal sealed class PersistentRule
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets the rule type corresponding to the rule type specified
        /// in backend storage.
        /// </summary>
        /// <param name="dbRuleType">The database rule type.</param>
        /// <returns>The corresponding domain rule type.</returns>
        public static RuleType ToRuleType(int dbRuleType)
        {
            // Stored value 1 maps to ContentRule and 0 to FileRule. Any other value, for example
            // 2, is logged and raises ArgumentException, so CreateRule and the RuleDescription
            // constructor both fail on an unknown stored type.
            switch (dbRuleType)
            {
                case 1:
                    return RuleType.ContentRule;
                case 0:
                    return RuleType.FileRule;
                default:
                    string text = "unknown rule type";
                    m_log.Error(text);
                    throw new ArgumentException(text);
            }
        }

        /// <summary>
        /// Creates a rule of the appropriate type.
        /// </summary>
        /// <param name="dynamicData">The dynamic data</param>
        /// <returns>The created rule.</returns>
        public static IRule CreateRule(
            DynamicDataProxy dynamicData,
            ISessionRegistrar session,
            IRuleDao ruleDao,
            IRuleCCLDao ruleCcDao,
            IContentConditionDao contentConditionDao,
            ISyntaxChecker syntaxChecker,
            int id)
        {
            // A missing id becomes ObjectNotFoundException rather than a null return, so callers
            // never get a null rule for a bad id from this branch.
            IDBRule dbRule = ruleDao.GetRule(id);
            if (dbRule == null)
            {
                string text = "rule with id " + id + " does not exist";
                m_log.Error(text);
                throw new ObjectNotFoundException(text);
            }
            // ToRuleType has already thrown for unknown stored values, so the default branch is
            // reached only by a RuleType member other than the two handled here.
            switch (ToRuleType(dbRule.RuleType))
            {
                case RuleType.ContentRule:
                    // A content rule gets the rule-CCL DAO, the content-condition DAO and the
                    // syntax checker. A file rule needs only the rule DAO.
                    return new PersistentContentRule(dynamicData, session, ruleDao, ruleCcDao, contentConditionDao, syntaxChecker, dbRule);
                case RuleType.FileRule:
                    return new PersistentFileRule(dynamicData, session, ruleDao, dbRule);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the database representation of a domain rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <returns>The database rule.</returns>
        public static IDBRule GetDBRule(IRule rule)
        {
            // Only the two concrete proxy types carry a database rule. Any other IRule
            // implementation is logged and raises UnknownNameException.
            PersistentContentRule contentRule = rule as PersistentContentRule;
            if (contentRule != null)
            {
                return contentRule.DBRule;
            }
            PersistentFileRule fileRule = rule as PersistentFileRule;
            if (fileRule != null)
            {
                return fileRule.DBRule;
            }
            string text = "no known database object for rule with name" + rule.Name;
            m_log.Error(text);
            throw new UnknownNameException(text);
        }

        /// <summary>
        /// Gets a collection of all policies this object is associated with.
        /// </summary>
        /// <returns>A collection of all policies this
        /// object is associated with.</returns>
        public static ICollection<IPersistentObject> GetReferencingPolicies(ISessionRegistrar session, string[] policyNames)
        {
            // check policies
            List<IPersistentObject> referencingObjects = new List<IPersistentObject>();
            // If the session's service is not an IDataControlService, a warning is logged and an
            // empty list is returned instead of an exception.
            IDataControlService dataControlService = session.Service as IDataControlService;
            if (dataControlService != null)
            {
                IDataControlPolicyService policyService = dataControlService.DataControlPolicyService;

                foreach (string policyName in policyNames)
                {
                    IDataControlPolicy policy = policyService.GetPolicy(policyName);
                    // Policies that are not persistent objects are skipped, so the result may hold
                    // fewer entries than policyNames.
                    IPersistentObject policyObject = policy as IPersistentObject;
                    if (policyObject != null)
                    {
                        referencingObjects.Add(policyObject);
                    }
                }
            }
            else
            {
                m_log.Warn("GetReferencingPolicies : failed to cast session.Service as IDataControlService");
            }

            return referencingObjects;
        }

        /// <summary>
        /// Each policy that lists this rule rewrites its own database object, passing on the audit
        /// batch, which may be null. Policy names come from rule.GetPolicyNames().
        /// </summary>
        public static void RefreshPolicyAssociations(ISessionRegistrar session, IRule rule, AuditEventBatch auditEventBatch = null)
        {
            foreach (IPersistentObject referencingObject in GetReferencingPolicies(session, rule.GetPolicyNames()))
            {
                referencingObject.UpdateDatabaseObject(auditEventBatch);
            }
        }

        public PersistentRule()
        {
        }
    }
}
