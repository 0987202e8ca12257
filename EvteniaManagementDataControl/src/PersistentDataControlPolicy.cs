/*
 * Keeps one data control policy in a session and writes it to its database record: settings live
 * in private fields and are serialized to policy XML through the Assembler and PolicyScribe, while
 * rules are rebuilt from the record's rule list, reusing instances the session already holds.
 * Setters go through DataChange, and Dirty also counts changes in the rule and email-address
 * collections. UpdateDatabaseObject saves each rule, rebuilds the record's rule list, writes the
 * XML and name, optionally audits, stamps a fresh correlation ID and clears the flags. After
 * DatabaseObjectCommitted or DatabaseObjectRollback, DataChange's Contract.Requires check fails
 * for any setter change and ForceModified does nothing.
 */
using System;
using Evtenia.Management.Collections;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.Protocol.DataControl;
using log4net;
using System.Collections.Generic;
using Evtenia.Management.Common.Dali;
using Evtenia.Management;
using Evtenia.Management.Session;
using Evtenia.Management.Dali;
using Evtenia.Management.Utils;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Auditing.Interfaces;
using ExpressionCheckerLib;

namespace Evtenia.Management.DataControl
{
    internal class PersistentDataControlPolicy : IDataControlPolicy, IPersistentObject
    {
        /// <summary>
        /// Converts between the policy DTO and its XML text in both directions: reading in
        /// SetFromXML and writing in ToXml.
        /// </summary>
        private PolicyScribe m_scribe = new PolicyScribe();

        /// <summary>
        /// Database record this object writes into; it is cast to IPolicyDto to reach its Name,
        /// ContentXml and CorrelationId.
        /// </summary>
        private IDBDataControlPolicy m_dbPolicy;
        /// <summary>
        /// Used to find rule objects already loaded in the session by id and to register this
        /// policy.
        /// </summary>
        private ISessionRegistrar m_session;
        private IDataControlPolicyDao m_policyDao;
        private IRuleDao m_ruleDao;
        private IRuleCCLDao m_ruleCcDao;
        private IContentConditionDao m_contentConditionDao;
        private ISyntaxChecker m_syntaxChecker;

        /// <summary>
        /// Tracks only this object's own field changes; the rule and email collections keep their
        /// own Dirty flags.
        /// </summary>
        private bool m_dirty;
        /// <summary>
        /// Set by commit or rollback and never cleared, so the object is read-only from then on.
        /// </summary>
        private bool m_transactionFinished;
        private DynamicDataProxy m_dynamicData;

        private static readonly ILog m_log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private bool m_scanningEnabled;
        private bool m_snmpAlert;
        private string m_name = "";
        private RuleCollection m_rules = new RuleCollection();
        private bool m_desktopAlert;
        private string m_desktopAlertMessageForBlocked = "";
        private string m_desktopAlertMessageForOverridable = "";
        private bool m_displayMatchedRulesInDesktopMessageBlocked;
        private bool m_displayMatchedRulesInDesktopMessageOverridable;
        private bool m_emailAlert;
        private MarkedStringCollection m_messagingEmailAddresses = new MarkedStringCollection();
        /// <summary>
        /// Guards UpdateDatabaseObject against being entered again while a call to it is still
        /// running.
        /// </summary>
        private bool m_updateDatabaseObjectInProgress;

        /// <summary>
        /// Applies the stored XML first and the record's Name afterwards, so the record's name wins
        /// over any name the XML assembly sets. Each database rule becomes a file rule or content
        /// rule according to its RuleType; the session instance with the same id is reused if
        /// present, otherwise a new persistent rule is built from the record. Rules of any other
        /// type are skipped.
        /// </summary>
        private void SetFromDataBaseObject()
        {
            SetFromXML(((IPolicyDto)m_dbPolicy).ContentXml);
            this.m_name = ((IPolicyDto)m_dbPolicy).Name;

            foreach(IDBRule db_rule in m_dbPolicy.Rules)
            {
                if (db_rule.RuleType == (int)RuleType.FileRule)
                {
                    IFileRule obj = m_session.Get<PersistentFileRule>(db_rule.Id);
                    if (obj == null)
                    {
                        obj = new PersistentFileRule(m_dynamicData, m_session, m_ruleDao, db_rule);
                    }
                    m_rules.Add(obj);
                }
                else if (db_rule.RuleType == (int)RuleType.ContentRule)
                {
                    IContentRule obj = m_session.Get<PersistentContentRule>(db_rule.Id);
                    if (obj == null)
                    {
                        obj = new PersistentContentRule(m_dynamicData, m_session, m_ruleDao, m_ruleCcDao, m_contentConditionDao, m_syntaxChecker, db_rule);
                    }
                    m_rules.Add(obj);
                }
            }
        }

        /// <summary>
        /// If the XML is null or empty, or fails schema deserialization with
        /// InvalidOperationException, only a warning is logged and the factory values set by
        /// Initialise stay in place. Other exceptions propagate to the caller.
        /// </summary>
        private void SetFromXML(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                policy dto;
                try
                {
                    dto = m_scribe.FromXml(new System.IO.StringReader(xml));
                }
                catch (InvalidOperationException e)
                {
                    m_log.Warn("SetFromXml: Config Xml for data control policy is not conforming to schema, default config values will be used.", e);
                    return;
                }
                Assembler.CreateDataControlPolicy(dto, this);
            }
            else
            {
                m_log.Warn("SetFromXml: Xml for data control policy is either empty or null");
            }
        }

        /// <summary>
        /// True if any of the three flags is set. For example, adding an email address makes the
        /// policy dirty even when m_dirty is still false.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return m_dirty || m_messagingEmailAddresses.Dirty || m_rules.Dirty;
            }
        }

        /// <summary>
        /// Resets all three flags so a following save sees nothing to write until something changes
        /// again.
        /// </summary>
        private void Clean()
        {
            m_dirty = false;
            m_messagingEmailAddresses.Dirty = false;
            m_rules.Dirty = false;
        }

        public string ToXml()
        {
            policy dto = Assembler.CreateDataControlPolicyDto(this);
            return m_scribe.ToXml(dto);
        }

        /// <summary>
        /// Every setter calls this before assigning, so a change refused after the transaction ends
        /// leaves the field as it was.
        /// </summary>
        private void DataChange()
        {
            Contract.Requires(!this.m_transactionFinished, "Session is finished, no update allowed!");
            this.m_dirty = true;
        }

        /// <summary>
        /// Stores the dependencies and then applies the factory configuration, which overwrites the
        /// record's CorrelationId with the service default.
        /// </summary>
        private void Initialise(
            DynamicDataProxy dynamicData,
            ISessionRegistrar session,
            IRuleDao ruleDao,
            IRuleCCLDao ruleCcDao,
            IContentConditionDao contentConditionDao,
            ISyntaxChecker syntaxChecker,
            IDataControlPolicyDao dbPolicyDao,
            IDBDataControlPolicy dbPolicy)
        {
            this.m_dynamicData = dynamicData;
            this.m_policyDao = dbPolicyDao;
            this.m_session = session;
            this.m_ruleDao = ruleDao;
            this.m_ruleCcDao = ruleCcDao;
            this.m_contentConditionDao = contentConditionDao;
            this.m_syntaxChecker = syntaxChecker;
            this.m_dbPolicy = dbPolicy;

            SetToFactoryConfiguration();
        }

        /// <summary>
        /// To create new object
        /// </summary>
        public PersistentDataControlPolicy(
            DynamicDataProxy dynamicData,
            ISessionRegistrar session,
            IRuleDao ruleDao,
            IRuleCCLDao ruleCcDao,
            IContentConditionDao contentConditionDao,
            ISyntaxChecker syntaxChecker,
            IDataControlPolicyDao dbPolicyDao)
        {
            // A new database record is created. m_dirty is forced on so the new policy is saved
            // even if no property changes, while the collection flags that the
            // factory-configuration clears may have set are reset.
            Initialise(dynamicData, session, ruleDao, ruleCcDao, contentConditionDao, syntaxChecker, dbPolicyDao, dbPolicyDao.CreatePolicy());
            this.m_dirty = true;
            this.m_rules.Dirty = false;
            m_messagingEmailAddresses.Dirty = false;
            session.Register(this);
        }

        /// <summary>
        /// To load existing object from database
        /// </summary>
        public PersistentDataControlPolicy(
            DynamicDataProxy dynamicData,
            ISessionRegistrar session,
            IRuleDao ruleDao,
            IRuleCCLDao ruleCcDao,
            IContentConditionDao contentConditionDao,
            ISyntaxChecker syntaxChecker,
            IDataControlPolicyDao dbPolicyDao,
            IDBDataControlPolicy dbPolicy)
        {
            // Read before Initialise because SetToFactoryConfiguration replaces the record's
            // CorrelationId with the default value.
            string storedCorrelationId = ((IPolicyDto)dbPolicy).CorrelationId;
            Initialise(dynamicData, session, ruleDao, ruleCcDao, contentConditionDao, syntaxChecker, dbPolicyDao, dbPolicy);
            // The loaded record keeps its stored correlation ID; only a change gives it a new one.
            ((IPolicyDto)dbPolicy).CorrelationId = storedCorrelationId;
            SetFromDataBaseObject();
            // Loading goes through the setters and collection adds, which mark the object dirty;
            // Clean makes a freshly loaded policy count as unmodified.
            Clean();
            session.Register(this);
        }

        /// <summary>
        /// To create copy
        /// </summary>
        /// <param name="other"></param>
        public PersistentDataControlPolicy(PersistentDataControlPolicy other)
        {
            // Gets a new database record of its own but shares the session and DAOs with the
            // original. It is not registered here; registration happens when Copy sets the new
            // name.
            m_policyDao = other.m_policyDao;
            m_dbPolicy = m_policyDao.CreatePolicy();
            m_session = other.m_session;
            m_ruleDao = other.m_ruleDao;
            m_ruleCcDao = other.m_ruleCcDao;
            m_contentConditionDao = other.m_contentConditionDao;
            m_syntaxChecker = other.m_syntaxChecker;

            m_name = other.m_name;
            m_scanningEnabled = other.m_scanningEnabled;
            m_snmpAlert = other.m_snmpAlert;
            m_rules = new RuleCollection(other.m_rules);
            m_desktopAlert = other.m_desktopAlert;
            m_desktopAlertMessageForBlocked = other.m_desktopAlertMessageForBlocked;
            m_desktopAlertMessageForOverridable = other.m_desktopAlertMessageForOverridable;
            m_displayMatchedRulesInDesktopMessageBlocked = other.m_displayMatchedRulesInDesktopMessageBlocked;
            m_displayMatchedRulesInDesktopMessageOverridable = other.m_displayMatchedRulesInDesktopMessageOverridable;
            m_emailAlert = other.m_emailAlert;
            m_messagingEmailAddresses = new MarkedStringCollection(other.m_messagingEmailAddresses);
            // A copy of a clean policy starts clean, and only becomes dirty through the Name
            // assignment in Copy.
            m_dirty = other.m_dirty;
        }

        public IDBDataControlPolicy DBPolicy
        {
            get { return m_dbPolicy; }
        }

        /// <summary>
        /// The name is set through the property so that DataChange and session registration run.
        /// For example, copying policy "A" as "B" marks the copy dirty and registers it, whereas
        /// copying "A" as "A" changes nothing, so neither step happens.
        /// </summary>
        public IDataControlPolicy Copy(string nameOfCopy)
        {
            IDataControlPolicy dataControlPolicyCopy = new PersistentDataControlPolicy(this);

            dataControlPolicyCopy.Name = nameOfCopy;

            return dataControlPolicyCopy;
        }

        #region IDataControlPolicy Members

        #region constants

        /// <summary>
        /// Assigns fields directly instead of calling DataChange, so it never sets m_dirty and is
        /// not blocked after the transaction ends.
        /// </summary>
        public void SetToFactoryConfiguration()
        {
            m_scanningEnabled = false;
            m_snmpAlert = false;
            m_rules.Clear();
            m_desktopAlert = true;
            m_desktopAlertMessageForBlocked = "";
            m_desktopAlertMessageForOverridable = "";
            m_displayMatchedRulesInDesktopMessageBlocked = true;
            m_displayMatchedRulesInDesktopMessageOverridable = true;
            m_emailAlert = false;
            m_messagingEmailAddresses.Clear();
            ((IPolicyDto)m_dbPolicy).CorrelationId = DataControlPolicyService.DefaultCorrelationId;
        }

        #endregion

        public bool DesktopAlert
        {
            get
            {
                return m_desktopAlert;
            }

            set
            {
                // Like every setter here, it skips equal values, so assigning the current value
                // neither marks the policy dirty nor hits the finished-transaction check.
                if (m_desktopAlert != value)
                {
                    DataChange();
                    m_desktopAlert = value;
                }
            }
        }

        public string DesktopAlertMessageForBlocked
        {
            get
            {
                return m_desktopAlertMessageForBlocked;
            }

            set
            {
                if (m_desktopAlertMessageForBlocked != value)
                {
                    DataChange();
                    m_desktopAlertMessageForBlocked = value;
                }
            }
        }

        public string DesktopAlertMessageForOverridable
        {
            get
            {
                return m_desktopAlertMessageForOverridable;
            }

            set
            {
                if (m_desktopAlertMessageForOverridable != value)
                {
                    DataChange();
                    m_desktopAlertMessageForOverridable = value;
                }
            }
        }

        public bool EmailAlert
        {
            get
            {
                return m_emailAlert;
            }

            set
            {
                if (m_emailAlert != value)
                {
                    DataChange();
                    m_emailAlert = value;
                }
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }

            set
            {
                if (m_name != value)
                {
                    DataChange();
                    m_name = value;
                    // Registers again with the session after the rename; this step runs only when
                    // the name actually changes.
                    this.m_session.Register(this);
                }
            }
        }

        public bool ScanningEnabled
        {
            get
            {
                return m_scanningEnabled;
            }

            set
            {
                if (m_scanningEnabled != value)
                {
                    DataChange();
                    m_scanningEnabled = value;
                }
            }
        }

        public bool SnmpAlert
        {
            get
            {
                return m_snmpAlert;
            }

            set
            {
                if (m_snmpAlert != value)
                {
                    DataChange();
                    m_snmpAlert = value;
                }
            }
        }

        #endregion

        #region IPersistentObject Members

        public int Id { get { return m_dbPolicy.Id; } }

        string IPersistentObject.Name { get { return m_name; } }

        /// <summary>
        /// Also true when the database record itself is flagged as deleted or modified, even if no
        /// in-memory state changed.
        /// </summary>
        public bool Modified { get { return Dirty || m_dbPolicy.DeletedFlag || m_dbPolicy.ModifiedFlag; } }

        public void ForceModified()
        {
            //We should not make the object dirty if the object has been committed to database.
            if (!m_transactionFinished)
            {
                m_dirty = true;
            }
        }

        /// <summary>
        /// This object does not depend on any other objects.
        /// </summary>
        public ICollection<IPersistentObject> GetReferencingObjects()
        {
            // A new empty array on each call.
            return new IPersistentObject[0];
        }

        /// <summary>
        /// Does nothing unless the transaction is still open and the policy is dirty.
        /// </summary>
        public void UpdateDatabaseObject(AuditEventBatch auditEventBatch = null)
        {
            if (m_updateDatabaseObjectInProgress)
            {
                m_log.Debug("Skipping UpdateDatabaseObject() since this method is already in progress");
                return;
            }

            // The flag is cleared even when a rule save or serialisation throws.
            m_updateDatabaseObjectInProgress = true;
            try
            {
            //Obvious check - should only update if not finished and is dirty
            if (!m_transactionFinished && Dirty)
            {
                // The record's rule list is rebuilt from scratch in collection order. Each rule
                // writes its own record before its database record is added.
                m_dbPolicy.Rules.Clear();
                foreach (IRule rule in m_rules)
                {
                    (rule as IPersistentObject).UpdateDatabaseObject(auditEventBatch);
                    m_dbPolicy.Rules.Add(PersistentRule.GetDBRule(rule));
                }

                ((IPolicyDto)m_dbPolicy).ContentXml = ToXml();
                ((IPolicyDto)m_dbPolicy).Name = m_name;

                // An audit entry is added only when a batch is supplied.
                if (auditEventBatch != null)
                {
                    // A policy saved before any default exists is not the default.
                    bool isDefault;
                    try
                    {
                        // If no default policy exists, ObjectNotFoundException is caught and the
                        // policy is treated as not the default.
                        isDefault = m_dbPolicy.Id == m_policyDao.GetDefaultPolicyId();
                    }
                    catch (ObjectNotFoundException)
                    {
                        isDefault = false;
                    }

                    unchecked
                    {
                        // Audited under the target name "Default" for the default policy and under
                        // its own name otherwise, with the XML just written to the record.
                        auditEventBatch.Add(AuditAction.AddedAction,
                            AuditTargetType.DataControlPolicy,
                            (isDefault ? "Default" :m_name),
                            AuditParameterType.String, string.Empty, (int)RemotingActionCode.MC_CREATE_UPDATE_CONTROL_POLICY, m_dbPolicy.ContentXml);
                    }
                }

                // Set Correlation ID each time the object is modified (i.e. during Save/Commit).
                //   Manually-generated GUIDs are set exactly when their policies are changed
                ((IPolicyDto)m_dbPolicy).CorrelationId = Guid.NewGuid().ToString();
                ((IDto)m_dbPolicy).ModifiedFlag = true;

                // Cleared only after the record is fully written, so a save that throws keeps the
                // policy dirty.
                this.Clean();
            }
            }
            finally
            {
                m_updateDatabaseObjectInProgress = false;
            }
        }

        public void DatabaseObjectCommitted()
        {
            // Commit and rollback have the same effect here: both end editing.
            m_transactionFinished = true;
        }

        public void DatabaseObjectRollback()
        {
            m_transactionFinished = true;
        }

        #endregion

        #region IDataControlPolicy Members


        public bool DisplayMatchedRulesInDesktopMessageBlocked
        {
            get
            {
                return m_displayMatchedRulesInDesktopMessageBlocked;
            }

            set
            {
                if (m_displayMatchedRulesInDesktopMessageBlocked != value)
                {
                    DataChange();
                    m_displayMatchedRulesInDesktopMessageBlocked = value;
                }
            }
        }

        public bool DisplayMatchedRulesInDesktopMessageOverridable
        {
            get
            {
                return m_displayMatchedRulesInDesktopMessageOverridable;
            }

            set
            {
                if (m_displayMatchedRulesInDesktopMessageOverridable != value)
                {
                    DataChange();
                    m_displayMatchedRulesInDesktopMessageOverridable = value;
                }
            }
        }

        public IMarkedStringCollection MessagingEmailAddresses
        {
            get
            {
                // Returns the live collection; changes made through it are tracked by its own
                // Dirty flag, not by m_dirty.
                return m_messagingEmailAddresses;
            }
        }

        public IRuleCollection Rules
        {
            get
            {
                // Returns the live rule collection; changes to it are saved because Dirty includes
                // its Dirty flag.
                return m_rules;
            }
        }

        #endregion
    }
}
