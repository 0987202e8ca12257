/*
 * Creates, looks up and copies data control policies, checking the session registrar before the
 * policy DAO. Name lookups go through a name-to-id map that GetPolicyNames reloads from the DAO on
 * every call, so GetPolicy fetches the full name list whenever the policy is not already in the
 * session. Policies read from the database are wrapped in new PersistentDataControlPolicy objects
 * that share this service's dependencies. GetDefaultPolicy creates and stores a new default policy
 * when the DAO reports none.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.Dali;
using ExpressionCheckerLib;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.DynamicData;
using Evtenia.Management.Session;

namespace Evtenia.Management.DataControl
{
    class DataControlPolicyService : IDataControlPolicyService
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Exposed through DefaultCorrelationId; nothing else in this class reads it.
        /// </summary>
        private static string m_defaultCorrelationId = "FactoryDefault";
        /// <summary>
        /// The whole map is replaced on each GetPolicyNames call; it is never updated entry by
        /// entry.
        /// </summary>
        IDictionary<string, int> m_namesIds = new Dictionary<string, int>();

        DynamicDataProxy m_dynamicData;
        ISessionRegistrar m_session;
        IDataControlPolicyDao m_policyDao;
        IRuleDao m_ruleDao;
        IRuleCCLDao m_ruleCcDao;
        IContentConditionDao m_contentConditionDao;
        ISyntaxChecker m_syntaxChecker;

        public DataControlPolicyService(DynamicDataProxy dynamicData, ISessionRegistrar session, IDataControlPolicyDao policyDao, IRuleDao ruleDao, IRuleCCLDao ruleCcDao, IContentConditionDao contentConditionDao, ISyntaxChecker syntaxChecker)
        {
            // Only the session is checked; the other dependencies are stored as given.
            Contract.Requires(session != null, "parameter ISessionRegistrar session must be valid"); 
            m_dynamicData = dynamicData;
            m_session = session;
            m_policyDao = policyDao;
            m_ruleDao = ruleDao;
            m_ruleCcDao = ruleCcDao;
            m_contentConditionDao = contentConditionDao;
            m_syntaxChecker = syntaxChecker;
        }

        bool GetIdFromName(string name, out int id)
        {
            // Called to refresh the map first, so the id reflects the DAO's current names.
            GetPolicyNames();
            return m_namesIds.TryGetValue(name, out id);
        }

        public IDataControlPolicy CreatePolicy()
        {
            return new PersistentDataControlPolicy(m_dynamicData, m_session, m_ruleDao, m_ruleCcDao, m_contentConditionDao, m_syntaxChecker, m_policyDao);
        }

        public IDataControlPolicy CopyPolicy(string nameOfOriginal, string nameOfCopy)
        {
            IDataControlPolicy original = GetPolicy(nameOfOriginal);
            // Throws ObjectNotFoundException through GetPolicy when the original name is unknown.
            return original.Copy(nameOfCopy);
        }

        public IDataControlPolicy GetPolicy(string name)
        {
            // Check the session first.
            PersistentDataControlPolicy policy = m_session.Get<PersistentDataControlPolicy>(name);
            if (policy != null)
            {
                return policy;
            }

            // Determine the id of the policy of the given name, if it exists.
            int id;
            if (GetIdFromName(name, out id))
            {
                // Fetch the policy from the database.
                IDBDataControlPolicy dbPolicy = m_policyDao.GetPolicy(id);
                // The name was mapped to an id, but the row for that id is missing.
                if (dbPolicy == null)
                {
                    string msg = "data control policy with id " + id + " does not exist";
                    m_log.Error(msg);
                    throw new Evtenia.Management.Dali.ObjectNotFoundException(msg);
                }

                // Create and return a proxy for the policy.
                return new PersistentDataControlPolicy(
                    m_dynamicData, m_session, m_ruleDao, m_ruleCcDao,
                    m_contentConditionDao, m_syntaxChecker, m_policyDao, dbPolicy);
            }

            string msgUnknown = "policy name " + name + " is unknown";
            m_log.Error(msgUnknown);
            throw new Evtenia.Management.Dali.ObjectNotFoundException(msgUnknown);
        }

        public string[] GetPolicyNames()
        {
            List<string> names = new List<string>();
            List<int> ids = new List<int>();

            // Session policies are listed under their current Name. For example, if the session
            // holds id 7 as "A2" and the DAO maps "A" to 7, only "A2" is returned.
            foreach (PersistentDataControlPolicy policy in
                m_session.GetAll<PersistentDataControlPolicy>())
            {
                names.Add(policy.Name);
                ids.Add(policy.Id);
            }

            // Side effect: this replaces the map that GetIdFromName reads.
            m_namesIds = m_policyDao.GetPolicyNames();
            foreach (string name in m_namesIds.Keys)
            {
                if (!ids.Contains(m_namesIds[name]))
                {
                    names.Add(name);
                }
            }

            return names.ToArray();
        }

        public static string DefaultCorrelationId
        {
            get { return m_defaultCorrelationId; }
        }

        public IDataControlPolicy GetDefaultPolicy()
        {
            IDBDataControlPolicy dbPolicy;
            try
            {
                // The catch below handles ObjectNotFoundException from either DAO call.
                dbPolicy = m_policyDao.GetPolicy(
                    m_policyDao.GetDefaultPolicyId());

                // If the default policy is loaded into session, return that one.
                // Otherwise create a proxy for the default policy.
                PersistentDataControlPolicy policy =
                        m_session.Get<PersistentDataControlPolicy>(dbPolicy.Name);
                if (policy != null)
                    return policy;
            }
            catch (Evtenia.Management.Dali.ObjectNotFoundException)
            {
                // No default policy - create one.
                m_log.Info("GetDefaultPolicy : default policy does not exist, one will be created");
                using (ITransactionScope scope = m_session.CreateNestedDatabaseTransactionScope())
                {
                    dbPolicy = m_policyDao.CreatePolicy();
                    // A random GUID name is used, so the new policy needs no chosen name.
                    dbPolicy.Name = Guid.NewGuid().ToString();
                    // Submitted and committed before setting the default, so the default id points
                    // at a saved row.
                    m_policyDao.Submit(dbPolicy);
                    scope.Commit();
                    m_policyDao.SetDefaultPolicyId(dbPolicy.Id);
                    // Load object again to get version number.
                    dbPolicy = m_policyDao.GetPolicy(dbPolicy.Id);
                }
            }

            // Both paths end here: an existing default that was not in the session, or the policy
            // just created and reloaded.
            return new PersistentDataControlPolicy(
                m_dynamicData, m_session, m_ruleDao, m_ruleCcDao,
                m_contentConditionDao, m_syntaxChecker, m_policyDao, dbPolicy);
        }
    }
}
