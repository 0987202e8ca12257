using System.Reflection;
using log4net;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.Session;
using ExpressionCheckerLib;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Concrete rule service.
    /// </summary>
    internal class RuleService : IRuleService
    {
        /// <summary>
        /// Rules are looked up first among the persistent rules in the session and then through
        /// lightweight proxies built from the database descriptions.
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private DynamicDataProxy m_dynamicData;
        private ISessionRegistrar m_session;
        private IRuleDao m_ruleDao;
        private IRuleCCLDao m_ruleCcDao;
        private IContentConditionDao m_contentConditionDao;
        private ISyntaxChecker m_syntaxChecker;

        internal DynamicDataProxy DynamicData
        {
            get { return m_dynamicData; }
        }

        /// <summary>
        /// Copies a rule, creating a new rule.
        /// </summary>
        /// <param name="nameOfOriginal">The name of the rule to copy.</param>
        /// <param name="nameOfCopy">The name of the new rule.</param>
        /// <returns>The new rule.</returns>
        public IRule CopyRule(string nameOfOriginal, string nameOfCopy)
        {
            m_log.DebugFormat("CopyRule(\"{0}\", \"{1}\")", nameOfOriginal, nameOfCopy);
            IRule rule = GetRule(nameOfOriginal);

            // Throw if the copy name is already in use by another
            // database object in this session.
            if (m_session.Get<DatabaseObjectProxy<Rule>>(nameOfCopy) != null ||
                m_session.Get<PersistentContentRule>(nameOfCopy) != null ||
                m_session.Get<PersistentFileRule>(nameOfCopy) != null)
            {
                string text = "rule name \"" + nameOfCopy + "\" already in use";
                m_log.Info(text);
                throw new DuplicateNameException(text);
            }

            return rule.Copy(nameOfCopy);
        }

        /// <summary>
        /// Creates a new, empty content rule.
        /// </summary>
        /// <returns>The new rule.</returns>
        public IContentRule CreateContentRule()
        {
            return new PersistentContentRule(m_dynamicData, m_session, m_ruleDao, m_ruleCcDao, m_contentConditionDao, m_syntaxChecker);
        }

        /// <summary>
        /// Creates a new, empty file rule.
        /// </summary>
        /// <returns>The new rule.</returns>
        public IFileRule CreateFileRule()
        {
            return new PersistentFileRule(m_dynamicData, m_session, m_ruleDao);
        }

        /// <summary>
        /// Creating a rule from XML is not supported.
        /// </summary>
        /// <param name="xml">The XML from which to create the rule.</param>
        /// <returns>Always null.</returns>
        public IRule CreateRuleFromXml(string xml)
        {
            return null;
        }

        /// <summary>
        /// Always returns null, like CreateRuleFromXml.
        /// </summary>
        public IRule CreateRuleFromXmlBytes(byte[] xml)
        {
            return null;
        }

        /// <summary>
        /// Deletes an existing rule.
        /// </summary>
        /// <param name="name">The name of the rule.</param>
        public void DeleteRule(string name)
        {
            // Deletes through the persistent rule. GetRule has already removed the proxy, so the
            // lookup here normally finds nothing, and DeleteProxy ignores null.
            GetRule(name).Delete();
            DeleteProxy(m_session.Get<DatabaseObjectProxy<Rule>>(name));
        }

        /// <summary>
        /// Gets the known file types.
        /// </summary>
        public IFileTypeCollection GetFileTypes()
        {
            return new FileTypeCollection(m_dynamicData.FileTypes);
        }

        /// <summary>
        /// Gets the known device types.
        /// </summary>
        public IDeviceTypeDefnCollection GetDeviceTypes()
        {
            return new DeviceTypeDefnCollection(m_dynamicData.DeviceTypes);
        }

        /// <summary>
        /// Gets the known application categories.
        /// </summary>
        public IApplicationCategoryCollection GetApplicationCategories()
        {
            return new ApplicationCategoryCollection(m_dynamicData.Applications);
        }

        private System.Collections.Generic.List<DatabaseObjectProxy<Rule>> m_dtoProxies = new System.Collections.Generic.List<DatabaseObjectProxy<Rule>>();
        /// <summary>
        /// Only the keys are used, as a set of IDs. An ID is added once its rule is loaded in the
        /// session or deleted, so GetRuleDescriptions creates no duplicate proxy for it.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, int?> m_inUseOrDeletedDtoIds = new System.Collections.Generic.Dictionary<int, int?>();

        /// <summary>
        /// Constructs the rule service from the dynamic data, the session
        /// and the persistence objects.
        /// </summary>
        public RuleService(
            DynamicDataProxy dynamicData, 
            ISessionRegistrar session,
            IRuleDao ruleDao, 
            IRuleCCLDao ruleCcDao,
            IContentConditionDao contentConditionDao,
            ISyntaxChecker syntaxChecker)
        {
            m_dynamicData = dynamicData;

            m_session = session;
            m_ruleDao = ruleDao;
            m_ruleCcDao = ruleCcDao;
            m_contentConditionDao = contentConditionDao;
            m_syntaxChecker = syntaxChecker;

            // Builds the proxies at once, so GetRule can find rules by name before the
            // descriptions are ever listed.
            PopulateDtoProxies();
        }

        private void PopulateDtoProxies()
        {
            if (m_dtoProxies.Count == 0)
            {
                // Make sure the DatabaseObjectProxys are constructed and up to date
                // (we discard the RuleDescriptionCollection immediately)
                GetRuleDescriptions();
            }
        }

        private void DeleteProxy(DatabaseObjectProxy<Rule> proxy)
        {
            if (proxy != null)
            {
                // The ID is recorded before the proxy is deleted, so a later refresh cannot
                // recreate the proxy.
                m_inUseOrDeletedDtoIds[proxy.Id] = null;
                proxy.Delete();
            }
        }

        /// <summary>
        /// Gets the proxy for an existing rule.
        /// </summary>
        /// <param name="name">The name of the rule.</param>
        /// <returns>The rule.</returns>
        /// <exception cref="UnknownNameException"/>
        public IRule GetRule(string name)
        {
            m_log.DebugFormat("GetRule(\"{0}\")", name);
            // Session objects are checked first, because they hold any renames or edits not yet
            // saved.
            PersistentContentRule contentRule = m_session.Get<PersistentContentRule>(name);
            if (null != contentRule)
            {
                return contentRule;
            }
            PersistentFileRule fileRule = m_session.Get<PersistentFileRule>(name);
            if (null != fileRule)
            {
                return fileRule;
            }

            // object may not be retrieved by name, since some other object may
            // have been renamed to this name
            DatabaseObjectProxy<Rule> proxy = m_session.Get<DatabaseObjectProxy<Rule>>(name);
            if (proxy == null)
            {
                string text = "rule name \"" + name + "\" unknown";
                m_log.Info(text);
                throw new UnknownNameException(text);
            }

            // If a session object already holds this ID under another name, the stored name is out
            // of date, and loading it again would give two objects for the same row.
            IPersistentObject existingRuleWithId = m_session.Get<PersistentContentRule>(proxy.Id);
            if (existingRuleWithId == null)
            {
                existingRuleWithId = m_session.Get<PersistentFileRule>(proxy.Id);
            }
            if (existingRuleWithId != null)
            {
                throw new UnknownNameException("object, originally named \"" + name + "\", has been renamed in session");
            }

            IRule rule = PersistentRule.CreateRule(m_dynamicData, m_session, m_ruleDao, m_ruleCcDao, m_contentConditionDao, m_syntaxChecker, proxy.Id);

            // this proxy is now returned as a persistent rule, and is therefore
            // no longer needed.
            DeleteProxy(proxy);

            return rule;
        }
        /// <summary>
        /// Gets a collection of all existing rules.
        /// </summary>
        /// <returns>The collection, without repetition.</returns>
        public IRuleDescriptionCollection GetRuleDescriptions()
        {
            RuleDescriptionCollection descColl = new RuleDescriptionCollection();

            // First, add the persistent rules from the local session
            foreach (PersistentContentRule persContentRule in m_session.GetAll<PersistentContentRule>())
            {
                descColl.Add(persContentRule);
                m_inUseOrDeletedDtoIds[persContentRule.Id] = null;
            }

            foreach (PersistentFileRule persFileRule in m_session.GetAll<PersistentFileRule>())
            {
                descColl.Add(persFileRule);
                m_inUseOrDeletedDtoIds[persFileRule.Id] = null;
            }

            // refresh the DatabaseObjectProxys for the backend rules each time
            m_dtoProxies.ForEach(DatabaseObjectProxy<Rule>.Delete);
            m_dtoProxies.Clear();

            var dbDescriptions = m_ruleDao.GetRuleDescriptions();
            foreach (var dbDescription in dbDescriptions)
            {
                // If the described object is in use or deleted in the local session then it will
                // be in the m_inUseOrDeletedDtoIds dictionary, so we know we must not create an
                // associated proxy object.
                if (!m_inUseOrDeletedDtoIds.ContainsKey(dbDescription.Id))
                {
                    m_dtoProxies.Add(new DatabaseObjectProxy<Rule>(m_session, dbDescription.Name, dbDescription.Id));
                    descColl.Add(new RuleDescription(dbDescription));
                }
            }

            return descColl;
        }
    }
}
