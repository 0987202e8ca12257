/*
 * Keeps a content rule's in-memory data in step with its database row and its links to content
 * conditions, within a session that tracks each object's state. Setters and Set mark the object
 * dirty through PersistentObjectHelper, and Dirty combines that state with the base class's
 * per-list dirty flags. UpdateDatabaseObject writes name, comment, type, a fresh GUID, the XML
 * configuration and a rebuilt set of condition links into the database object. Before that, it
 * swaps a row whose Id is above zero for a copy. DatabaseObjectCommitted then drops the replaced
 * row, and the loading constructor reads the other way, rebuilding conditions from the stored
 * links and reusing instances already registered in the session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Evtenia.Management.Session;
using System.Reflection;

using log4net;

using Evtenia.Management.DataControl.Dali;
using EC = ExpressionCheckerLib;

using Evtenia.Management.Dali;
using Evtenia.Management.Auditing.Interfaces;


namespace Evtenia.Management.DataControl
{
    internal class PersistentContentRule : ContentRule, IPersistentObject
    {
        /// <summary>
        /// The database object that UpdateDatabaseObject writes into. After a save that replaced an
        /// existing row, this is the copy rather than the row that was loaded.
        /// </summary>
        public IDBRule DBRule
        {
            get { return m_dbRule; }
        }

        //------------------------------------------------------------------
        // IRule members
        //------------------------------------------------------------------

        public override string Name
        {
            get { return base.Name; }
            set
            {
                // Renames go through the helper rather than straight to base.Name, so it can use
                // the session and update m_state by reference. SetBaseName is the callback it uses
                // to store the new value.
                PersistentObjectHelper.ChangeName<PersistentContentRule, Rule>(m_session, this, 
                    ref m_state, SetBaseName, base.Name, value);
            }
        }

        //------------------------------------------------------------------

        public override string Comment
        {
            get { return base.Comment; }
            set
            {
                // Only a real change marks the object dirty. Assigning the same comment leaves
                // m_state alone, so an unchanged rule is not rewritten on the next save.
                if (base.Comment != value)
                {
                    PersistentObjectHelper.UpdateStateForDataChange(
                        ref m_state);
                    base.Comment = value;
                }
            }
        }

        //------------------------------------------------------------------

        public override ActionType Action
        {
            get { return base.Action; }
            set
            {
                // Same guard as Comment: assigning an equal action does not dirty the rule.
                if (base.Action != value)
                {
                    PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
                    base.Action = value;
                }
            }
        }

        //------------------------------------------------------------------
        // IRule functions
        //------------------------------------------------------------------

        public override void Set(IRule rule)
        {
            // The name goes through the helper first, then the state is marked changed
            // unconditionally, then the base copies the remaining data. So Set always dirties the
            // rule, even when the incoming data equals the current data.
            PersistentObjectHelper.ChangeName<PersistentContentRule, Rule>(m_session, this, 
                ref m_state, SetBaseName, base.Name, rule.Name);
            PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
            base.Set(rule);
        }

        //------------------------------------------------------------------
        public override IRule Copy(string nameOfCopy)
        {
            // A copy must have a different name. Equal names throw before any object is created or
            // registered.
            if (Name == nameOfCopy)
            {
                throw new DuplicateNameException("Name of the copied "
                    + "rule must be different from original rule name");
            }

            // The copy constructor gives the copy its own database object via CopyRule, but does
            // not register it. So it is renamed first and then registered here under its new name.
            IRule result = new PersistentContentRule(this);
            result.Name = nameOfCopy;
            m_session.Register<PersistentContentRule>((PersistentContentRule)result);
            return result;
        }

        //------------------------------------------------------------------
        public override void Delete()
        {
            // The links to content conditions are flagged deleted and removed before the rule row
            // itself is deleted. Then the object leaves the session and records Deleted, which
            // makes Modified report true.
            foreach (IRuleCCLDto ccDto in m_dbRule.ContentConditions2.Values)
            {
                ccDto.DeletedFlag = true;
            }
            m_dbRule.ContentConditions2.Clear();
            m_ruleDao.DeleteRule(m_dbRule);
            m_session.Unregister<PersistentContentRule>(this);
            m_state = PersistentObjectState.Deleted;
        }

        //------------------------------------------------------------------
        public override string[] GetPolicyNames()
        {
            // Between a save that replaced the row and the commit, m_oldDbRule holds the row the
            // policies were linked to, so its policy names are used. The lambda keeps only
            // policies in the session whose Rules still contain this instance.
            IDBRule dbRule = (m_oldDbRule != null ? m_oldDbRule : m_dbRule);
            return PersistentObjectHelper.GetAssociatedObjectNames<
                    PersistentDataControlPolicy>(m_session,
                dbRule.GetPolicyNames(),
                policy => policy.Rules.Contains(this));
        }


        //------------------------------------------------------------------
        // IPersistentObject members
        //------------------------------------------------------------------

        public int Id
        {
            // This Id changes after UpdateDatabaseObject replaces a stored row with a copy.
            get { return m_dbRule.Id; }
        }

        string IPersistentObject.Name
        {
            get { return base.Name; }
        }

        public bool Modified
        {
            get
            {
                // True for unsaved local changes, a local delete or a database object flagged
                // deleted. Otherwise the database object's ModifiedFlag decides, so a saved but
                // uncommitted rule still counts as modified.
                return (Dirty
                    || m_state == PersistentObjectState.Deleted
                    || m_dbRule.DeletedFlag)
                    ? true
                    : m_dbRule.ModifiedFlag;
            }
        }

        public void ForceModified()
        {
            // Only a clean in-use object is pushed to InUseDirty. Every other state is left as it
            // is.
            if (m_state == PersistentObjectState.InUse)
            {
                m_state = PersistentObjectState.InUseDirty;
            }
        }


        public ICollection<IPersistentObject> GetReferencingObjects()
        {
            // The referencing objects are the policies named by GetPolicyNames, resolved through
            // the PersistentRule helper.
            return PersistentRule.GetReferencingPolicies(m_session, GetPolicyNames());
        }

        public void UpdateDatabaseObject(AuditEventBatch auditEventBatch = null)
        {
            // Saving a condition or refreshing policy links can call back into this method; the
            // flag stops that re-entry. The flag is cleared even when an exception is thrown.
            if (m_updateDatabaseObjectInProgress == true)
            {
                m_log.Debug("Skipping UpdateDatabaseObject() since this method is already in progress");
                return;
            }
            m_updateDatabaseObjectInProgress = true;
            try
            {
            // When Dirty is false nothing is written, so repeated calls on an unchanged rule leave
            // the database object untouched.
            if (Dirty == true)
            {
                bool objectReplaced = false;
                // Since the DaliDataControl does not yet support hierarchies
                // implement logic to work around the restriction.
                if (m_oldDbRule == null && m_dbRule.Id > 0)
                {
                    // An Id above zero marks a row that is already stored. It is replaced by a
                    // copy and the original is deleted, and its condition links are flagged
                    // deleted and cleared so they go with it. Requiring m_oldDbRule to be null
                    // means this happens at most once until DatabaseObjectCommitted clears it.
                    m_oldDbRule = m_dbRule;
                    m_dbRule = m_ruleDao.CopyRule(m_oldDbRule);
                    m_ruleDao.DeleteRule(m_oldDbRule);
                    objectReplaced = true;
                    foreach (IRuleCCLDto ccDto in m_oldDbRule.ContentConditions2.Values)
                    {
                            ccDto.DeletedFlag = true;
                    }
                    m_oldDbRule.ContentConditions2.Clear();
                }

                // Update the database object using private data
                m_dbRule.Name = Name;
                m_dbRule.Comment = Comment;
                // The rule type is stored as its integer value.
                m_dbRule.RuleType = (int) Type;
                // First, get new Guid then set it on the dbRule.
                NewGuid();
                m_dbRule.GUID = Guid;
                // The configuration holds the XML from ToXml. SetFromDatabaseObject reads it back
                // with SetFromXml.
                m_dbRule.Configuration = ToXml();

                // We setting all content conditions for deletion first ,the
                // bring back the ones which are still needed
                foreach (IRuleCCLDto ccDto in m_dbRule.ContentConditions2.Values)
                {
                    ccDto.DeletedFlag = true;
                }
                m_dbRule.ContentConditions2.Clear();

                // Each current condition gets a fresh link from m_ruleCcDao. A condition that is
                // neither a predefined nor a custom persistent condition matches no branch and
                // gets no link.
                foreach (IContentCondition contentCondition in ContentConditions.ContentConditions)
                {
                    PersistentPredefinedContentCondition predefinedCondition = contentCondition as PersistentPredefinedContentCondition;
                    if (predefinedCondition != null)
                    {
                        // The condition saves itself first, so its database object is current
                        // before the link to it is created.
                        predefinedCondition.UpdateDatabaseObject(auditEventBatch);

                        IRuleCCLDto newRule = m_ruleCcDao.CreateNew(predefinedCondition.DBContentCondition);
                        // Only parameterizable conditions carry a quantity. For example, a
                        // condition added with quantity 3 stores 3, while one with no recorded
                        // quantity falls back to DefaultQuantityValue and logs a warning.
                        if (predefinedCondition.ParameterInfo != null)
                        {
                            if (ContentConditions.TryGetQuantity(predefinedCondition, out int quantity))
                            {
                                newRule.Quantity = quantity;
                            }
                            else
                            {
                                // use default value, no quantity for this content condition has been specified
                                newRule.Quantity = predefinedCondition.ParameterInfo.DefaultQuantityValue;
                                string s = "UpdateDatabaseObject: no quantity specified for parameterizable predefined content condition, default used";
                                m_log.Warn(s);
                            }
                            m_dbRule.ContentConditions2.Add(predefinedCondition.DBContentCondition, newRule);
                        }
                        else
                        {
                            // create new rule to content condition association for
                            // cases where parameters are either not available or not relevant and
                            // hence do not need to (or can be) specified
                            m_dbRule.ContentConditions2.Add(predefinedCondition.DBContentCondition, newRule);
                        }
                    }
                    else
                    {
                        PersistentCustomContentCondition customCondition = contentCondition as PersistentCustomContentCondition;

                        if (customCondition != null)
                        {
                            // In this branch the link is created before the custom condition saves
                            // itself, and the condition's database object is the key of the entry.
                            IRuleCCLDto newRule = m_ruleCcDao.CreateNew(customCondition.DBContentCondition);
                            customCondition.UpdateDatabaseObject(auditEventBatch);
                            m_dbRule.ContentConditions2.Add(customCondition.DBContentCondition, newRule);
                        }
                    }
                }
                // Setting ModifiedFlag keeps Modified true after Clean resets the local dirty
                // flags.
                m_dbRule.ModifiedFlag = true;

                if (objectReplaced)
                {
                    // Runs only when the row was replaced, because the policies were linked to the
                    // deleted row. The in-progress flag turns any re-entry from here into a no-op.
                    PersistentRule.RefreshPolicyAssociations(m_session, this, auditEventBatch);
                }

                // Clean runs last, so an exception earlier in the write leaves the rule dirty and
                // the next call writes it again.
                Clean();
            }
            }
            finally
            {
                m_updateDatabaseObjectInProgress = false;
            }
        }

        public void DatabaseObjectCommitted()
        {
            // Once committed, the replaced row is no longer needed. Clearing it lets the next save
            // replace the row again and sends GetPolicyNames back to m_dbRule.
            m_oldDbRule = null;
            m_state = PersistentObjectState.Committed;
        }

        public void DatabaseObjectRollback()
        {
            // Only the state is recorded; m_dbRule and m_oldDbRule stay as they are.
            m_state = PersistentObjectState.RolledBack;
        }


        //------------------------------------------------------------------
        // PersistentContentRule specific members and functions
        //------------------------------------------------------------------

        // Cannot set name on ContentRule directly from above code,
        // so this internal set method is used
        private void SetBaseName(String name)
        {
            base.Name = name;
        }

        //------------------------------------------------------------------
        private void SetFromDatabaseObject(IDBRule dbRule)
        {
            if (dbRule == null)
            {
                String errString = "no database object";
                m_log.Error(errString);
                throw new ObjectNotFoundException(errString);
            }

            m_dbRule = dbRule;

            // Loading marks the state changed; the loading constructor calls Clean afterwards to
            // reset it.
            PersistentObjectHelper.UpdateStateForDataChange(ref m_state);

            // The XML is applied before the stored name is set, so the row's name is what the rule
            // ends up with.
            SetFromXml(m_dbRule.Configuration);

            // Cannot set name on ContentRule directly from above code,
            // so set it via session based on this local method
            PersistentObjectHelper.ChangeName<PersistentContentRule, Rule>(m_session, this, 
                ref m_state, SetBaseName, base.Name, m_dbRule.Name);

            // The stored GUID is kept until the next save, which generates a new one.
            Guid = m_dbRule.GUID;

            // The condition list is rebuilt from the stored links. Read-only keys load as
            // predefined conditions and the rest as custom ones. An instance already registered in
            // the session under that Id is reused; otherwise a new one is built from the link's
            // database object.
            ContentConditions.Clear();
            foreach (KeyValuePair<IDBContentCondition, IRuleCCLDto> kv in m_dbRule.ContentConditions2)
            {
                if (kv.Key.ReadOnly == true)
                {
                    IPredefinedContentCondition predefinedCondition = m_session.Get<PersistentPredefinedContentCondition>(kv.Key.Id);
                    if (predefinedCondition == null)
                    {
                        predefinedCondition = new PersistentPredefinedContentCondition(DynamicData, m_session, kv.Key);
                    }
                    // A quantity is restored only for a parameterizable condition whose link
                    // exists; any other condition is added without one.
                    if (predefinedCondition.ParameterInfo != null && kv.Value != null)
                    {
                        ContentConditions.AddWithQuantity(predefinedCondition, kv.Value.Quantity);
                    }
                    else
                    {
                        ContentConditions.Add(predefinedCondition);
                    }
                }
                else
                {
                    IContentCondition customContentCondtion = m_session.Get<PersistentCustomContentCondition>(kv.Key.Id);
                    if (customContentCondtion == null)
                    {
                        customContentCondtion = new PersistentCustomContentCondition(DynamicData, m_session, m_syntaxChecker, m_contentConditionDao, kv.Key);
                    }
                    ContentConditions.Add(customContentCondtion);
                }
            }
        }

        //------------------------------------------------------------------
        public bool Dirty
        {
            get
            {
                // True when the state is InUseDirty or any of the six flags checked here is set.
                // For example, state InUse with only DirtyContentConditions set gives true.
                return (m_state != PersistentObjectState.InUseDirty
                    && !DirtyFileNameExclusions
                    && !DirtyDestinationDeviceConditions
                    && !DirtyDestinationApplicationCategoryConditions
                    && !DirtyDestinationApplicationIdentityConditions
                    && !DirtyExcludedFileTypeConditions
                    && !DirtyContentConditions)
                    ? false : true;
            }
        }

        //------------------------------------------------------------------
        private void Clean()
        {
            // Clean resets the state and exactly the flags that Dirty reads, so Dirty is false
            // afterwards.
            m_state = PersistentObjectState.InUse;
            DirtyFileNameExclusions = false;
            DirtyDestinationDeviceConditions = false;
            DirtyDestinationApplicationCategoryConditions = false;
            DirtyDestinationApplicationIdentityConditions = false;
            DirtyExcludedFileTypeConditions = false;
            DirtyContentConditions = false;
        }


        //------------------------------------------------------------------
        // Data members
        //------------------------------------------------------------------

        // internal

        private PersistentObjectState m_state = PersistentObjectState.Initialising;
        /// <summary>
        /// m_dbRule is the object written on save. m_oldDbRule holds the replaced row from a save
        /// that copied it until the commit, and is null otherwise.
        /// </summary>
        private IDBRule m_oldDbRule, m_dbRule;
        private ISessionRegistrar m_session;

        private IRuleDao m_ruleDao;
        private IRuleCCLDao m_ruleCcDao;
        private IContentConditionDao m_contentConditionDao;
        private EC.ISyntaxChecker m_syntaxChecker;
        /// <summary>
        /// Re-entry guard for UpdateDatabaseObject, reset in its finally block.
        /// </summary>
        private bool m_updateDatabaseObjectInProgress = false;
        private static readonly ILog m_log = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);


        //------------------------------------------------------------------
        // Constructors
        //------------------------------------------------------------------

        // 1. Copy constructor used when other instance is copied
        private PersistentContentRule(PersistentContentRule other) : base(other)
        {
            // The copy shares the session, DAOs and syntax checker with the original, but gets its
            // own database object through CopyRule.
            m_session = other.m_session;
            m_ruleDao = other.m_ruleDao;
            m_ruleCcDao = other.m_ruleCcDao;
            m_contentConditionDao = other.m_contentConditionDao;
            m_syntaxChecker = other.m_syntaxChecker;
            m_dbRule = m_ruleDao.CopyRule(other.m_dbRule);


            // A dirty original yields a dirty copy; every other state yields InUse.
            if (other.m_state == PersistentObjectState.InUseDirty)
            {
                m_state = PersistentObjectState.InUseDirty;
            }
            else
            {
                m_state = PersistentObjectState.InUse;
            }
        }


        // 2. Constructor used when creating default data
        internal PersistentContentRule(DynamicDataProxy dynamicData, ISessionRegistrar session,
            IRuleDao ruleDao, IRuleCCLDao ruleCcDao, IContentConditionDao contentConditionDao,
            EC.ISyntaxChecker syntaxChecker) : base(dynamicData)
        {
            // The session, the three DAOs and the syntax checker are required to be non-null.
            Contract.Requires(session != null);
            Contract.Requires(ruleDao != null);
            Contract.Requires(ruleCcDao != null);
            Contract.Requires(contentConditionDao != null);
            Contract.Requires(syntaxChecker != null);
            m_session = session;
            m_ruleDao = ruleDao;
            m_ruleCcDao = ruleCcDao;
            m_contentConditionDao = contentConditionDao;
            m_syntaxChecker = syntaxChecker;

            // A new rule gets a fresh database object and starts InUseDirty, so the first
            // UpdateDatabaseObject writes all its data.
            m_dbRule = m_ruleDao.CreateRule();
            m_state = PersistentObjectState.InUseDirty;
            m_session.Register<PersistentContentRule>(this);
        }


        // 3. Constructor used when creating local object from database object
        internal PersistentContentRule(DynamicDataProxy dynamicData,
            ISessionRegistrar session,
            IRuleDao ruleDao, IRuleCCLDao ruleCcDao, IContentConditionDao contentConditionDao,
            EC.ISyntaxChecker syntaxChecker, IDBRule dbRule) : base(dynamicData)
        {
            Contract.Requires(session != null);
            Contract.Requires(ruleDao != null);
            Contract.Requires(ruleCcDao != null);
            Contract.Requires(contentConditionDao != null);
            Contract.Requires(syntaxChecker != null);
            m_session = session;
            m_ruleDao = ruleDao;
            m_ruleCcDao = ruleCcDao;
            m_contentConditionDao = contentConditionDao;
            m_syntaxChecker = syntaxChecker;

            // Loading marks the state changed, so Clean follows to leave the freshly loaded rule
            // unmodified. Registration comes last, once the stored name is in place.
            SetFromDatabaseObject(dbRule);
            Clean();

            m_session.Register<PersistentContentRule>(this);
        }
    }
}
