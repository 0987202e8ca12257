/*
 * Keeps a file rule's in-memory data in step with its database row within a session. Setters and
 * Set mark the state dirty, and Dirty also reads seven per-list flags from the base class.
 * UpdateDatabaseObject replaces a row whose Id is above zero with a copy, then writes name,
 * comment, type, a fresh GUID and the XML configuration. If it replaced the row, it refreshes the
 * policy associations. A file rule keeps no condition links, so Delete and loading handle only the
 * row itself, and DatabaseObjectCommitted drops the replaced row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Evtenia.Management.Session;
using System.Reflection;
using log4net;

using Evtenia.Management.DataControl.Dali;

using Evtenia.Management.Dali;
using Evtenia.Management.Auditing.Interfaces;


namespace Evtenia.Management.DataControl
{
	internal class PersistentFileRule : FileRule, IPersistentObject
	{
        /// <summary>
        /// After a save that replaced the row, this returns the copy rather than the row that was
        /// loaded.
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
                // The rename goes through the helper with the session and m_state; SetBaseName
                // stores the accepted value.
                PersistentObjectHelper.ChangeName<PersistentFileRule, Rule>(m_session, this, 
                    ref m_state, SetBaseName, base.Name, value);
            }
        }

        //------------------------------------------------------------------

        public override string Comment
        {
            get { return base.Comment; }
            set
            {
                // Only a real change marks the rule dirty.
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
                // An equal action leaves the state alone.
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
            // Set always dirties the rule, even when the incoming data matches.
            PersistentObjectHelper.ChangeName<PersistentFileRule, Rule>(m_session, this, 
                ref m_state, SetBaseName, base.Name, rule.Name);
            PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
            base.Set(rule);
        }

        //------------------------------------------------------------------

        public override IRule Copy(string nameOfCopy)
        {
            // Equal names throw before any copy is created or registered.
            if (Name == nameOfCopy)
            {
                throw new DuplicateNameException("Name of the copied "
                    + "rule must be different from original rule name");
            }

            // The copy constructor does not register the copy, so it is renamed first and
            // registered here under its new name.
            IRule result = new PersistentFileRule(this);
            result.Name = nameOfCopy;
            m_session.Register<PersistentFileRule>((PersistentFileRule)result);
            return result;
        }

        //------------------------------------------------------------------

		public override void Delete()
		{
			// Deletes the row, leaves the session and records Deleted, which makes Modified report
			// true.
			m_ruleDao.DeleteRule(m_dbRule);
			m_session.Unregister<PersistentFileRule>(this);
			m_state = PersistentObjectState.Deleted;
        }

        //------------------------------------------------------------------

        public override string[] GetPolicyNames()
        {
            // Until commit, policies are still linked to the replaced row, so its names are used,
            // filtered to policies whose Rules contain this instance.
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
                // True for local changes, a local delete or a row flagged deleted; otherwise the
                // row's ModifiedFlag decides.
                return (Dirty
                    || m_state == PersistentObjectState.Deleted
                    || m_dbRule.DeletedFlag)
                    ? true
                    : m_dbRule.ModifiedFlag;
			}
		}

        public void ForceModified()
        {
            // Only a clean in-use rule is pushed to InUseDirty.
            if (m_state == PersistentObjectState.InUse)
            {
                m_state = PersistentObjectState.InUseDirty;
            }
        }


        public ICollection<IPersistentObject> GetReferencingObjects()
        {
            return PersistentRule.GetReferencingPolicies(m_session, GetPolicyNames());
        }

        public void UpdateDatabaseObject(AuditEventBatch auditEventBatch = null)
        {
            // Refreshing policy links can call back into this method, and the flag stops that
            // re-entry. The flag is cleared even when an exception is thrown.
            if (m_updateDatabaseObjectInProgress == true)
            {
                m_log.Debug("Skipping UpdateDatabaseObject() since this method is already in progress");
                return;
            }
            m_updateDatabaseObjectInProgress = true;
            try
            {
            // When Dirty is false, nothing is written.
            if (Dirty == true)
            {
                bool objectReplaced = false;
                // Since the DaliDataControl does not yet support hierarchies
                // implement logic to work around the restriction.
                if (m_oldDbRule == null && m_dbRule.Id > 0)
                {
                    // Runs at most once per commit cycle, because m_oldDbRule stays set until
                    // DatabaseObjectCommitted clears it.
                    m_oldDbRule = m_dbRule;
                    m_dbRule = m_ruleDao.CopyRule(m_oldDbRule);
                    m_ruleDao.DeleteRule(m_oldDbRule);
                    objectReplaced = true;
                }

                // Update the database object using private data
                m_dbRule.Name = Name;
                m_dbRule.Comment = Comment;
                // The rule type is stored as its integer value.
                m_dbRule.RuleType = (int) Type;
                // First, get new Guid then set it on the dbRule.
                NewGuid();
                m_dbRule.GUID = Guid;
                m_dbRule.Configuration = ToXml();
                // ModifiedFlag keeps Modified true after Clean resets the local flags.
                m_dbRule.ModifiedFlag = true;

                if (objectReplaced)
                {
                    // Needed only when the row was replaced, since the policies pointed at the
                    // deleted row.
                    PersistentRule.RefreshPolicyAssociations(m_session, this, auditEventBatch);
                }

                // Clean runs last, so a failure earlier leaves the rule dirty for a retry.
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
            // Clearing the replaced row lets the next save replace the row again.
            m_oldDbRule = null;
            m_state = PersistentObjectState.Committed;
        }

        public void DatabaseObjectRollback()
        {
            m_state = PersistentObjectState.RolledBack;
        }


        //------------------------------------------------------------------
        // PersistentFileRule specific members and functions
        //------------------------------------------------------------------

        // Cannot set name on FileRule directly from above code,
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

            PersistentObjectHelper.UpdateStateForDataChange(ref m_state);

            // The XML is applied first and the row's name set afterwards, so the stored name is
            // what the rule ends up with.
            SetFromXml(m_dbRule.Configuration);

            // Cannot set name on FileRule directly from above code,
            // so set it via session based on this local method
            PersistentObjectHelper.ChangeName<PersistentFileRule, Rule>(m_session, this, 
                ref m_state, SetBaseName, base.Name, m_dbRule.Name);

			// The stored GUID is kept until the next save generates a new one.
			Guid = m_dbRule.GUID;
        }

        //------------------------------------------------------------------
        public bool Dirty
        {
            get
            {
                // check if something in the filerule has changed
                // either the meta data or one of its bits
                return (m_state != PersistentObjectState.InUseDirty
                && !DirtyFileNameExclusions
                && !DirtyDestinationDeviceConditions
                && !DirtyDestinationApplicationCategoryConditions
                && !DirtyDestinationApplicationIdentityConditions
                && !DirtyExcludedFileTypeConditions
                && !DirtyFileNameConditions
                && !DirtyFileTypeConditions)
                ? false : true;
            }
        }

        //------------------------------------------------------------------
        private void Clean()
        {
            // Clean resets the state and all seven flags that Dirty reads.
            m_state = PersistentObjectState.InUse;
            DirtyFileNameExclusions = false;
            DirtyDestinationDeviceConditions = false;
            DirtyDestinationApplicationCategoryConditions = false;
            DirtyDestinationApplicationIdentityConditions = false;
            DirtyExcludedFileTypeConditions = false;
            DirtyFileNameConditions = false;
            DirtyFileTypeConditions = false;
        }


        //------------------------------------------------------------------
        // Data members
        //------------------------------------------------------------------

        // internal

		private PersistentObjectState m_state = PersistentObjectState.Initialising;
		/// <summary>
		/// m_oldDbRule is non-null only between a save that replaced the row and the commit.
		/// </summary>
		private IDBRule m_oldDbRule, m_dbRule;
		private ISessionRegistrar m_session;

		private IRuleDao m_ruleDao;
        private bool m_updateDatabaseObjectInProgress = false;
        private static readonly ILog m_log = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);


        //------------------------------------------------------------------
        // Constructors
        //------------------------------------------------------------------

        // 1. Copy constructor used when other instance is copied
		private PersistentFileRule(PersistentFileRule other) : base(other)
		{
			m_session = other.m_session;
			m_ruleDao = other.m_ruleDao;
			// The copy gets its own database object through CopyRule but shares the session and
			// DAO.
			m_dbRule = m_ruleDao.CopyRule(other.m_dbRule);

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
		public PersistentFileRule(DynamicDataProxy dynamicData,
			ISessionRegistrar session, IRuleDao ruleDao) : base(dynamicData)
		{
			m_session = session;
			m_ruleDao = ruleDao;

			// A new rule starts InUseDirty with a fresh database object, so the first save writes
			// it.
			m_dbRule = m_ruleDao.CreateRule();
			m_state = PersistentObjectState.InUseDirty;
			m_session.Register<PersistentFileRule>(this);
		}


		// 3. Constructor used when creating local object from database object
		public PersistentFileRule(DynamicDataProxy dynamicData,
			ISessionRegistrar session, IRuleDao ruleDao,
			IDBRule dbRule) : base(dynamicData)
		{
			m_session = session;
			m_ruleDao = ruleDao;

			// Loading marks the state changed, so Clean follows, and registration happens once the
			// name is set.
			SetFromDatabaseObject(dbRule);
			Clean();

			m_session.Register<PersistentFileRule>(this);
		}
	}
}
