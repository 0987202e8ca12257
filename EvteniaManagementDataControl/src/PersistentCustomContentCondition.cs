/*
 * Keeps a user-defined content condition in step with its database object within a session.
 * Setters and Set mark the state dirty, and Dirty also reads DirtyExpressions.
 * UpdateDatabaseObject writes name, comment, a false ReadOnly flag and the XML configuration, then
 * clears the flags. Policy and rule names come from the database object's lists, filtered against
 * the instances registered in the session. Delete removes the condition from every registered
 * content rule before deleting its row. The constructors either create a new database object and
 * start dirty, load an existing one by object or Id and start clean, or build from XML given as a
 * string or bytes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Evtenia.Management.Session;

using log4net;
using EC = ExpressionCheckerLib;
using Evtenia.Management.DataControl.Dali;

using Evtenia.Management.Dali;
using Evtenia.Management.Auditing.Interfaces;


namespace Evtenia.Management.DataControl
{
    internal class PersistentCustomContentCondition : CustomContentCondition, IPersistentObject
    {
        /// <summary>
        /// Content rules use this object as the key of their links to this condition.
        /// </summary>
        public IDBContentCondition DBContentCondition
        {
            get { return m_dbContentCondition; }
        }

        //------------------------------------------------------------------
        // IContentCondition members
        //------------------------------------------------------------------

        public override string Name
        {
            get { return base.Name; }
            set
            {
		        // The rename goes through the helper with the session and m_state; SetBaseName
		        // stores the accepted value.
		        PersistentObjectHelper.ChangeName<PersistentCustomContentCondition, ContentCondition>(m_session, this, 
                    ref m_state, SetBaseName, base.Name, value);
            }
        }

        //------------------------------------------------------------------

        public override string Comment
        {
            get { return base.Comment; }
            set
            {
                // Only a different comment marks the condition dirty.
                if (base.Comment != value)
                {
                    PersistentObjectHelper.UpdateStateForDataChange(
                        ref m_state);
                    base.Comment = value;
                }
            }
        }

        //------------------------------------------------------------------

        public override int TriggerWeight
        {
            get { return base.TriggerWeight; }
            set
            {
                // Same guard as Comment: an equal weight leaves the state alone.
                if (base.TriggerWeight != value)
                {
                    PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
                    base.TriggerWeight = value;
                }
            }
        }

        //------------------------------------------------------------------

        public override string[] GetPolicyNames()
        {
            // Candidate names come from the database object, and IsAssociated keeps those policies
            // whose content rules still hold this instance.
            return PersistentObjectHelper.GetAssociatedObjectNames<
                PersistentDataControlPolicy>(
                    m_session, m_dbContentCondition.GetPolicyNames(),
                    IsAssociated);
        }

        //------------------------------------------------------------------

        public override string[] GetRuleNames()
        {
            // A stored rule name is kept only if the registered rule's ContentConditions contains
            // this instance.
            return PersistentObjectHelper.GetAssociatedObjectNames<
                PersistentContentRule>(
                    m_session, m_dbContentCondition.GetRuleNames(),
                    contentRule => contentRule.ContentConditions.Contains(this));
        }


        //------------------------------------------------------------------
        // IPersistentObject functions
        //------------------------------------------------------------------

        public override void Set(IContentCondition contentCondition)
        {
            // Set marks the state changed unconditionally after the rename, then lets the base
            // copy the remaining data.
            PersistentObjectHelper.ChangeName<PersistentCustomContentCondition, ContentCondition>(m_session, this,
		        ref m_state, SetBaseName, base.Name, contentCondition.Name);
            PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
            base.Set(contentCondition);
        }

        //------------------------------------------------------------------

        public override ICustomContentCondition Copy(string nameOfCopy)
        {
            // The copy gets its own database object from CopyContentCondition and takes the dirty
            // state of the original. The name is then set through the overridden setter, which
            // involves the session.
            ICustomContentCondition result =
                new PersistentCustomContentCondition(this);
            result.Name = nameOfCopy;
            return result;
        }


        //------------------------------------------------------------------

        public override void Delete()
        {
            // Every registered content rule that holds this condition drops it, so the rules no
            // longer reference it when its row is deleted.
            foreach (PersistentContentRule contentRule in m_session.GetAll<PersistentContentRule>())
            {
                if (contentRule.ContentConditions.Contains(this))
                {
                    contentRule.ContentConditions.Remove(this);
                }
            }

            m_contentConditionDao.DeleteContentCondition(DBContentCondition);
            m_session.Unregister<PersistentCustomContentCondition>(this);
            m_state = PersistentObjectState.Deleted;
        }


        //------------------------------------------------------------------
        // IPersistentObject members
        //------------------------------------------------------------------

        public int Id
        {
            // This is the Id of the database object, which changes only if a different object is
            // loaded.
            get { return m_dbContentCondition.Id; }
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
                // deleted; otherwise the database object's ModifiedFlag decides.
                return (Dirty 
                    || m_state == PersistentObjectState.Deleted 
                    || m_dbContentCondition.DeletedFlag) 
                    ? true : m_dbContentCondition.ModifiedFlag; 
            }
        }

        public void ForceModified()
        {
            // Only a clean in-use condition is pushed to InUseDirty.
            if (m_state == PersistentObjectState.InUse)
            {
                m_state = PersistentObjectState.InUseDirty;
            }
        }

        public ICollection<IPersistentObject> GetReferencingObjects()
        {
            List<IPersistentObject> referencingObjects = new List<IPersistentObject>();

            // The rules are looked up by name through the session's data control service, and the
            // cast throws if the service is not one. A name that does not resolve to an
            // IPersistentObject adds nothing, because the as-cast yields null.
            IRuleService ruleService = ((IDataControlService)m_session.Service).RuleService;

            string[] ruleNames = GetRuleNames();
            foreach (string ruleName in ruleNames)
            {
                IRule rule = ruleService.GetRule(ruleName);
                IPersistentObject persistentObject = rule as IPersistentObject;
                if (persistentObject != null)
                {
                    referencingObjects.Add(persistentObject);
                }
            }

            return referencingObjects;
        }

        public void UpdateDatabaseObject(AuditEventBatch auditEventBatch = null)
        {
            // When Dirty is false, nothing is written.
            if (Dirty == true)
            {
                // Update the database object using private data
                m_dbContentCondition.Name = Name;
                m_dbContentCondition.Comment = Comment;
                // IsReadOnly flag in DAL managed object is ignored, so use
                // this DAL interface property instead of setting
                // DBContentCondition.IsReadOnly
                m_dbContentCondition.ReadOnly = false;
                m_dbContentCondition.Configuration = ToXml();
                // ModifiedFlag keeps Modified true after Clean resets the local flags.
                m_dbContentCondition.ModifiedFlag = true;

                Clean();
            }
        }

        public void DatabaseObjectCommitted()
        {
            // Nothing else needs clearing here, because conditions never swap their database
            // object on save.
            m_state = PersistentObjectState.Committed;
        }

        public void DatabaseObjectRollback()
        {
            m_state = PersistentObjectState.RolledBack;
        }


        //------------------------------------------------------------------
        // PersistentCustomContentCondition specific members and functions
        //------------------------------------------------------------------

        // Cannot set name on CustomContentCondition directly from above code,
        // so this internal set method is used
        private void SetBaseName(String name)
        {
            base.Name = name;
        }

        //------------------------------------------------------------------
        private void SetFromDatabaseObject(IDBContentCondition dbContentCondition)
        {
            // A null database object, as from a failed lookup by Id, is logged and raised as
            // ObjectNotFoundException.
            if (dbContentCondition == null)
            {
                String errString = "no database object";
                m_log.Error(errString);
                throw new ObjectNotFoundException(errString);
            }

            m_dbContentCondition = dbContentCondition;

            // Loading marks the state changed; the loading constructor calls Clean afterwards.
            PersistentObjectHelper.UpdateStateForDataChange(ref m_state);

            // The XML is applied before the stored name is set, so the row's name is what the
            // condition ends up with.
            SetFromXml(m_dbContentCondition.Configuration);

            // Cannot set name on CustomContentCondition directly from above code,
            // so set it via session based on this local method
            PersistentObjectHelper.ChangeName<PersistentCustomContentCondition, ContentCondition>(m_session, this, 
                ref m_state, SetBaseName, base.Name, m_dbContentCondition.Name);
        }

        //------------------------------------------------------------------
        public bool Dirty
        {
            get
            {
                // True when the state is InUseDirty or the expressions have changed.
                return (m_state == PersistentObjectState.InUseDirty
                        || DirtyExpressions == true)
                        ? true : false;
            }
        }

        //------------------------------------------------------------------
        private void Clean()
        {
            // Clean resets both inputs of Dirty, so Dirty is false afterwards.
            m_state = PersistentObjectState.InUse;
            DirtyExpressions = false;
        }


        //------------------------------------------------------------------

        // Check if the content condition is associated with the given
        // policy method used by function GetPolicyNames() to call
        // helper function PersistentObjectHelper.GetAssociatedObjectNames()
        private bool IsAssociated(PersistentDataControlPolicy policy)
        {
            // Rules that are not content rules are skipped, and the first content rule holding
            // this instance returns true. A policy with no rules gives false.
            foreach (IRule rule in policy.Rules)
            {
                IContentRule contentRule = rule as IContentRule;
                if (contentRule != null)
                {
                    if (contentRule.ContentConditions.Contains(this))
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        //------------------------------------------------------------------
        // Data members
        //------------------------------------------------------------------

        // internal

        private PersistentObjectState m_state = PersistentObjectState.Initialising;
        /// <summary>
        /// The database object this condition reads from and writes to; it is never swapped during
        /// a save.
        /// </summary>
        private IDBContentCondition m_dbContentCondition;
        private ISessionRegistrar m_session;

        private IContentConditionDao m_contentConditionDao;
        private static readonly ILog m_log = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);


        //------------------------------------------------------------------
        // Constructors
        //------------------------------------------------------------------

        // 1. Copy constructor used when other instance is copied
        private PersistentCustomContentCondition(PersistentCustomContentCondition other) : base(other)
        {
            // The copy shares the session and DAO with the original but has its own copied
            // database object.
            m_session = other.m_session;
            m_contentConditionDao = other.m_contentConditionDao;
            m_dbContentCondition = m_contentConditionDao.CopyContentCondition(
                other.m_dbContentCondition);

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
        public PersistentCustomContentCondition(DynamicDataProxy dynamicData, ISessionRegistrar session,
                EC.ISyntaxChecker syntaxChecker, IContentConditionDao contentConditionDao) 
            : base(dynamicData, syntaxChecker)
        {
            // A new condition gets a fresh database object and starts InUseDirty, so the first
            // save writes all its data.
            m_session = session;
            m_contentConditionDao = contentConditionDao;

            m_dbContentCondition = contentConditionDao.CreateContentCondition();
            m_state = PersistentObjectState.InUseDirty;
            m_session.Register<PersistentCustomContentCondition>(this);
        }


        // 3. Constructor used when creating local object from database object
        public PersistentCustomContentCondition(DynamicDataProxy dynamicData, ISessionRegistrar session,
                EC.ISyntaxChecker syntaxChecker, IContentConditionDao contentConditionDao,
                IDBContentCondition dbContentCondition) : base(dynamicData, syntaxChecker)
        {
            m_session = session;
            m_contentConditionDao = contentConditionDao;

            // Clean follows loading so a freshly read condition is not reported as modified;
            // registration comes last.
            SetFromDatabaseObject(dbContentCondition);
            Clean();

            m_session.Register<PersistentCustomContentCondition>(this);
        }


        // 4. Constructor used when creating new local object
        public PersistentCustomContentCondition(DynamicDataProxy dynamicData, ISessionRegistrar session,
                EC.ISyntaxChecker syntaxChecker, IContentConditionDao contentConditionDao, 
                int id) : this(dynamicData, session, syntaxChecker, 
                contentConditionDao, contentConditionDao.GetContentCondition(id))
        {
        }

        // 5. Constructor used when creating a new local object from an XML string
        public PersistentCustomContentCondition(DynamicDataProxy dynamicData, ISessionRegistrar session,
                EC.ISyntaxChecker syntaxChecker, IContentConditionDao contentConditionDao,
                string xml) : base(dynamicData, syntaxChecker)
        {
            m_session = session;
            m_contentConditionDao = contentConditionDao;

            // The fresh database object is filled only on save. The state is set to InUseDirty
            // after SetFromXml, so the parsed data is written then.
            m_dbContentCondition = contentConditionDao.CreateContentCondition();
            SetFromXml(xml);
            m_state = PersistentObjectState.InUseDirty;
            m_session.Register<PersistentCustomContentCondition>(this);
        }

        /// <summary>
        /// Same as the string constructor, except that the XML arrives as bytes and the byte
        /// overload of SetFromXml parses it.
        /// </summary>
        public PersistentCustomContentCondition(DynamicDataProxy dynamicData, ISessionRegistrar session,
                EC.ISyntaxChecker syntaxChecker, IContentConditionDao contentConditionDao,
                byte[] xml) : base(dynamicData, syntaxChecker)
        {
            m_session = session;
            m_contentConditionDao = contentConditionDao;

            m_dbContentCondition = contentConditionDao.CreateContentCondition();
            SetFromXml(xml);
            m_state = PersistentObjectState.InUseDirty;
            m_session.Register<PersistentCustomContentCondition>(this);
        }
    }
}
