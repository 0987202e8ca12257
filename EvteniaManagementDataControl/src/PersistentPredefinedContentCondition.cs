using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.Session;
using Evtenia.Management.Auditing.Interfaces;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Implementation of read-only <see cref="IPredefinedContentCondition"/>.
    /// </summary>
    internal class PersistentPredefinedContentCondition : PredefinedContentCondition, IPersistentObject
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The database object is written back only through UpdateDatabaseObject; the fields here
        /// are its in-memory view.
        /// </summary>
        IDBContentCondition m_dbContentCondition; // DAO : content condition
        ISessionRegistrar m_session;
        private PersistentObjectState m_state = PersistentObjectState.Initialising;

        /// <summary>
        /// Sets the values of this persistable object from the
        /// entity retrieved from backend storage.
        /// </summary>
        /// <param name="dbContentCondition">The object
        /// from which this object receives its values.</param>
        private void SetFromDatabaseObject(IDBContentCondition dbContentCondition)
        {
            // A null database object means the row could not be found, so it is reported as
            // ObjectNotFoundException.
            if (dbContentCondition == null)
            {
                string text = "no database object";
                m_log.Error(text);
                throw new ObjectNotFoundException(text);
            }
            m_dbContentCondition = dbContentCondition;
            // The state is updated before SetFromXml, because SetFromXml calls the overridden Set,
            // which changes the state again.
            PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
            
            SetFromXml(m_dbContentCondition.Configuration);
        }

        /// <summary>
        /// Constructs the proxy, creating a new object
        /// in backend storage.
        /// </summary>
        /// <param name="session">The containing session.</param>
        /// <param name="contentConditionDao">The dao for
        /// retrieval from and storage to backend.</param>
        public PersistentPredefinedContentCondition(
            DynamicDataProxy dynamicData,
            ISessionRegistrar session,
            IContentConditionDao contentConditionDao)
            : base(dynamicData)
        {
            // Creates a new database row, so the state starts as InUseDirty and the row is saved when
            // the session commits.
            m_session = session;
            m_dbContentCondition = contentConditionDao.CreateContentCondition();
            m_state = PersistentObjectState.InUseDirty;

            m_session.Register(this);
        }

        /// <summary>
        /// Constructs the proxy, updating this object with the state
        /// from backend storage.
        /// </summary>
        /// <param name="session">The containing session.</param>
        /// <param name="dbContentCondition">The database object
        /// from which to retrieve state.</param>
        public PersistentPredefinedContentCondition(
            DynamicDataProxy dynamicData,
            ISessionRegistrar session,
            IDBContentCondition dbContentCondition)
            : base(dynamicData)
        {
            m_session = session;
            SetFromDatabaseObject(dbContentCondition);
            // Loading from storage is not a user change, so the state is forced back to InUse
            // after SetFromXml has dirtied it.
            Clean();

            // Registration comes last, so the session sees a fully initialised object.
            m_session.Register(this);
        }

        /// <summary>
        /// Gets whether this object is a new or a modified object.
        /// </summary>
        public bool Dirty
        {
            get { return m_state == PersistentObjectState.InUseDirty; }
        }

        private void Clean()
        {
            m_state = PersistentObjectState.InUse;
        }

        /// <summary>
        /// Gets the database object representing the state
        /// of this object.
        /// </summary>
        public IDBContentCondition DBContentCondition
        {
            get { return m_dbContentCondition; }
        }

        // used by GetPolicyNames()
        private bool IsAssociated(PersistentDataControlPolicy policy)
        {
            foreach (IRule rule in policy.Rules)
            {
                IContentRule contentRule = rule as IContentRule;
                if (null != contentRule)
                {
                    // Equality is by reference, so only the instance registered in this session
                    // counts as associated.
                    if (contentRule.ContentConditions.Contains(this))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the names of the policies this object is associated with.
        /// </summary>
        /// <returns>The associated policy names.</returns>
        public override string[] GetPolicyNames()
        {
            // Combines the names stored in the database with the policies loaded in the session,
            // checking each loaded policy with IsAssociated.
            return PersistentObjectHelper.GetAssociatedObjectNames<PersistentDataControlPolicy>(
                m_session, 
                m_dbContentCondition.GetPolicyNames(), 
                new PersistentObjectHelper.IsAssociatedWithPersistentObject<PersistentDataControlPolicy>(IsAssociated));
        }

        /// <summary>
        /// Gets the names of the rules this object is associated with.
        /// </summary>
        /// <returns>The associated rule names.</returns>
        public override string[] GetRuleNames()
        {
            return PersistentObjectHelper.GetAssociatedObjectNames<PersistentContentRule>(
                m_session, m_dbContentCondition.GetRuleNames(),
                delegate(PersistentContentRule contentRule)
                {
                    return contentRule.ContentConditions.Contains(this);
                });
        }

        /// <summary>
        /// Copies all persistable values from another content condition.
        /// </summary>
        /// <param name="contentCondition">Content condition from which to retrieve values.</param>
        public override void Set(IContentCondition contentCondition)
        {
            // The state is marked changed before the copy so that Modified reports true even if
            // the copy throws part way.
            PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
            base.Set(contentCondition);
            // Registers again so the session tracks the object after each change.
            m_session.Register(this);
        }

        /// <summary>
        /// Gets the ID of this persistable object.
        /// </summary>
        public int Id
        {
            get { return m_dbContentCondition.Id; }
        }

        string IPersistentObject.Name
        {
            get { return base.Name; }
        }

        /// <summary>
        /// Gets whether the persistable object needs saving to database.
        /// </summary>
        public bool Modified
        {
            get 
            {
                // Also true when the database object carries its own deleted or modified flag,
                // even if this proxy is InUse.
                return Dirty || m_state == PersistentObjectState.Deleted || m_dbContentCondition.DeletedFlag
                    || m_dbContentCondition.ModifiedFlag;
            }
        }

        public void ForceModified()
        {
            // Moves only from InUse to InUseDirty; the other states are left unchanged.
            if (m_state == PersistentObjectState.InUse)
            {
                m_state = PersistentObjectState.InUseDirty;
            }
        }

        public System.Collections.Generic.ICollection<IPersistentObject> GetReferencingObjects()
        {
            // check rules
            List<IPersistentObject> referencingObjects = new List<IPersistentObject>();

            // Assumes the session service is an IDataControlService; any other service makes this
            // cast throw.
            IRuleService ruleService = ((IDataControlService)m_session.Service).RuleService;
            foreach (string ruleName in GetRuleNames())
            {
                IRule rule = ruleService.GetRule(ruleName);
                IPersistentObject ruleObject = rule as IPersistentObject;
                // Rules that are not persistent objects are skipped, not returned.
                if (ruleObject != null)
                {
                    referencingObjects.Add(ruleObject);
                }
            }

            return referencingObjects;
        }

        /// <summary>
        /// Stores this instance in the underlying database.
        /// </summary>
        public void UpdateDatabaseObject(AuditEventBatch auditEventBatch = null)
        {
            // Saves only when InUseDirty. After the write the state is set back to InUse, and the
            // ModifiedFlag then makes Modified true until commit.
            if (Dirty)
            {
                m_dbContentCondition.Name = base.Name;
                m_dbContentCondition.Configuration = Configuration;
                // Predefined conditions are always stored as read-only.
                m_dbContentCondition.ReadOnly = true;
                m_dbContentCondition.ModifiedFlag = true;

                Clean();
            }
        }

        /// <summary>
        /// Notifies this instance that its underlying database object
        /// has been successfully committed to persistent storage.
        /// </summary>
        public void DatabaseObjectCommitted()
        {
            m_state = PersistentObjectState.Committed;
        }

        /// <summary>
        /// Notifies this instance that the underlying database object is no
        /// longer present in persistent storage.
        /// </summary>
        public void DatabaseObjectRollback()
        {
            m_state = PersistentObjectState.RolledBack;
        }
    }
}
