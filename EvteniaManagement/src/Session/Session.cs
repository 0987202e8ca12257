using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;

using log4net;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Dali;
using Spring.Context.Support;


namespace Evtenia.Management.Session
{
    /// <summary>
    /// Tracks the persistent objects edited within a business transaction.
    /// </summary>
    public class Session: ISession, ISessionRegistrar, IUserSessionAware
    {
        /// <summary>
        /// Constructor <c>Session</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public Session(IPersistSession dbSession, bool caseSensitive)
        {
            Contract.Requires(dbSession != null, "parameter dbSession must be valid");
            m_dbSession = dbSession;
            m_caseSensitive = caseSensitive;
        }

        /// <summary>
        /// Constructor <c>Session</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public Session(IPersistSession dbSession)
            : this(dbSession, false)
        {
        }
        
        #region Helpers

        /// <summary>
        /// Method <c>NameSpace</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        private static StringBuilder NameSpace<T>() where T : IPersistentObject
        {
            StringBuilder name = new StringBuilder(typeof(T).FullName);
            return name;
        }

        /// <summary>
        /// Method <c>FullName</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        private string FullName<T>(string name) where T : IPersistentObject
        {
            StringBuilder result = NameSpace<T>();
            // '#' separates the type name from the object name in the index key.
            result.Append("#");                                     // use '#' for namespace/name separator: no valid file can contain this character
            // Without case sensitivity keys are lower-cased, so "Alpha" and "alpha" share one
            // slot.
            result.Append(m_caseSensitive ? name : name.ToLowerInvariant());               // part of the database naming convention
            return result.ToString();
        }

        #endregion

        #region ISessionRegister

        /// <summary>
        /// Method <c>Register</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void Register<T>(T persistentObject) where T : class, IPersistentObject
        {
            if (persistentObject == null)
            {
                const string Message = "cannot register a null persistent object";
                m_log.Error(Message); throw new ArgumentNullException(Message);
            }
            if (persistentObject.Name == null)
            {
                const string Message = "cannot register a persistent object with a null name";
                m_log.Error(Message); throw new ArgumentNullException(Message);
            }
            string fullname = FullName<T>(persistentObject.Name);
            // Looks for this instance under any key, so a rename, including a change of case,
            // reuses its index entry.
            foreach (KeyValuePair<string, IPersistentObject> kv in m_persistentObjects) // need to check for a renaming modification that changes name capitalisation
            {
                if (kv.Value as T == persistentObject) // find the persisted object :- by instance
                {
                    // The same instance may be registered under another type's prefix, for example
                    // as a proxy; those entries are skipped.
                    if (!kv.Key.StartsWith(NameSpace<T>().ToString()))
                    {
                        continue;
                    }
                    if (fullname == kv.Key) // if the name hasn't changed then ignore this call
                    {
                        return;
                    }
                    else if (m_persistentObjects.ContainsKey(fullname)) // if the new fullname is already in use then unfortunately we have a problem...
                    {
                        string message = "name \"" + persistentObject.Name + "\" already in use in session";
                        m_log.Error(message); throw new DuplicateNameException(message);
                    }
                    else // replace index key to reflect a capitalisation change of the name
                    {
                        // Returning right after the change keeps the enumeration from continuing
                        // over the modified dictionary.
                        m_persistentObjects.Remove(kv.Key);
                        m_persistentObjects.Add(fullname, persistentObject);
                    }
                    return;
                }
                else if (kv.Key == fullname) // if a different instance is registered with the same name
                {
                    string message = "name \"" + persistentObject.Name + "\" already in use in session";
                    m_log.Error(message); throw new DuplicateNameException(message);
                }
            }
            m_persistentObjects.Add(fullname, persistentObject);
        }

        /// <summary>
        /// Method <c>Unregister</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void Unregister<T>(T persistentObject) where T : class, IPersistentObject
        {
            if (persistentObject == null)
            {
                const string Message = "cannot unregister a null persistent object";
                m_log.Error(Message); throw new ArgumentNullException(Message);
            }
            foreach (KeyValuePair<string, IPersistentObject> kv in m_persistentObjects)
            {
                // Both type prefix and instance must match; only the first such entry is removed.
                if (kv.Value as T == persistentObject && kv.Key.StartsWith(NameSpace<T>().ToString()))
                {
                    m_persistentObjects.Remove(kv.Key);
                    return;
                }
            }
        }

        #endregion

        #region ISessionRetriever

        /// <summary>
        /// Method <c>Get</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public T Get<T>(string name) where T : class, IPersistentObject
        {
            IPersistentObject persistentObject;
            // The name is normalised the same way as in Register, so lookups follow the session's
            // case rule.
            if (m_persistentObjects.TryGetValue(FullName<T>(name), out persistentObject))
                return persistentObject as T;
            else
                return null;
        }

        /// <summary>
        /// Method <c>Get</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public T Get<T>(int id) where T : class, IPersistentObject
        {
            // Linear scan; returns the first object of type T with that Id, or null.
            foreach (IPersistentObject persistentObject in m_persistentObjects.Values)
            {
                T requestedObject = persistentObject as T;
                if (requestedObject != null && requestedObject.Id == id)
                {
                    return requestedObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Method <c>GetAll</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public ICollection<T> GetAll<T>() where T: class, IPersistentObject
        {
            List<T> requestedObjects = new List<T>();
            foreach (IPersistentObject persistentObject in m_persistentObjects.Values)
            {
                T requestedObject = persistentObject as T;
                if (requestedObject != null)
                {
                    requestedObjects.Add(requestedObject);
                }
            }
            return requestedObjects;
        }

        /// <summary>
        /// Method <c>Any</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public bool Any<T>(string name)
        {
            foreach (IPersistentObject persistentObject in m_persistentObjects.Values)
            {
                // Checks the type with "is" rather than by key prefix, so subclasses and interface
                // types also match.
                if (persistentObject is T && NamesMatch(persistentObject.Name, name))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region NamesMatch

        /// <summary>
        /// Method <c>NamesMatch</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public bool NamesMatch(string name1, string name2)
        {
            // Throws NullReferenceException when name1 is null.
            return name1.Equals(
                name2,
                m_caseSensitive
                    ? StringComparison.InvariantCulture
                    : StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion

        #region Service

        /// <summary>
        /// Property <c>Service</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public object Service
        {
            get
            {
                return m_service;
            }
            set
            {
                m_service = value;
            }
        }

        #endregion

        #region CreateNestedDatabaseTransactionScope

        /// <summary>
        /// Method <c>CreateNestedDatabaseTransactionScope</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public ITransactionScope CreateNestedDatabaseTransactionScope()
        {
            return m_dbSession.CreateNestedDatabaseTransactionScope();
        }
    
        #endregion
        
        #region ISessionController

        /// <summary>
        /// Method <c>BeginEdit</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void BeginEdit()
        {
            try
            {
                // If the scope already exists the warning is logged and m_transaction keeps its
                // earlier value, which may still be null.
                m_transaction = m_dbSession.CreateBusinessTransactionScope();
            }
            catch (InvalidOperationException exception)
            {
                m_log.Warn("BeginEdit: business transaction scope already created", exception);
            }
            m_isBegun = true;
        }
        
        /// <summary>
        /// Method <c>PropagateDirtyToReferencingObjects</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        private void PropagateDirtyToReferencingObjects(IPersistentObject persistentObject, List<IPersistentObject> visited)
        {
            // Only modified objects spread dirtiness; the visited list stops cycles in the
            // reference graph.
            if (persistentObject.Modified)
            {
                visited.Add(persistentObject);
                foreach (IPersistentObject referencingObject in persistentObject.GetReferencingObjects())
                {
                    if (!visited.Contains(referencingObject))
                    {
                        m_log.DebugFormat("PropagateDirtyToReferencingObjects: propagating change from \"{0}\" to \"{1}\"",
                            persistentObject.Name,
                            referencingObject.Name);
                        referencingObject.ForceModified();
                        PropagateDirtyToReferencingObjects(referencingObject, visited);
                    }
                }
            }
        }

        /// <summary>
        /// Method <c>Save</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void Save()
        {
            Save(null);
        }

        /// <summary>
        /// Method <c>Save</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void Save(AuditEventBatch auditEventBatch)
        {
            // A batch is only made when there is a user session; otherwise there are no audit
            // records.
            if (auditEventBatch == null && UserSession != null)
                auditEventBatch = new AuditEventBatch(UserSession.SessionId);
            try
            {
                // A copy is iterated, so propagation can change objects without touching the
                // enumerated collection.
                List<IPersistentObject> persistentObjects = new List<IPersistentObject>(m_persistentObjects.Values);
                List<IPersistentObject> visited = new List<IPersistentObject>();
                
                foreach (IPersistentObject persistentObject in persistentObjects)
                {
                    IPersistentObject currentObject = persistentObject;
                    PropagateDirtyToReferencingObjects(currentObject, visited);
                }
                
                // Database objects are written only after all dirty flags have spread, so
                // referencing objects are saved too.
                foreach (IPersistentObject persistentObject in m_persistentObjects.Values)
                {
                    IPersistentObject currentObject = persistentObject; 
                    currentObject.UpdateDatabaseObject(auditEventBatch);
                }
                using (IAuditEvent auditEvent = auditEventBatch == null ? null : ((IAuditEventFactory)ContextRegistry.GetContext().GetObject("IAuditEventFactory")).Create(auditEventBatch))
                {
                    // A commit failure skips SetSucceeded; disposing the audit event still runs.
                    m_transaction.Commit();
                    if (auditEvent != null)
                        auditEvent.SetSucceeded("");
                }

                // Objects are notified only after a successful commit; on failure they stay
                // registered and m_isBegun stays true.
                foreach (IPersistentObject persistentObject in m_persistentObjects.Values)
                {
                    IPersistentObject currentObject = persistentObject;
                    currentObject.DatabaseObjectCommitted();
                }
                m_persistentObjects.Clear();
            }
            catch (Exception exception)
            {
                m_log.Error("Save: rethrowing exception", exception);
                throw;
            }
            m_isBegun = false;
        }

        /// <summary>
        /// Method <c>Cancel</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public void Cancel()
        {
            // Disposing without commit abandons the transaction before the objects roll back their
            // in-memory state.
            m_transaction.Dispose();
            foreach (IPersistentObject persistentObject in m_persistentObjects.Values)
            {
                persistentObject.DatabaseObjectRollback();
            }
            m_persistentObjects.Clear();
            m_isBegun = false;
        }
        
        /// <summary>
        /// Method <c>IsBegun</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public bool IsBegun()
        {
            return m_isBegun;
        }
        
        #endregion

        /// <summary>
        /// Property <c>UserSession</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public IUserSession UserSession
        {
            get { return m_userSession; }
            set
            {
                m_userSession = value;
            }
        }


        /// <summary>
        /// Method <c>GenerateAuditEventBatch</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public AuditEventBatch GenerateAuditEventBatch()
        {
            // Returns null when there is no user session, which Save treats as no auditing.
            if (m_userSession != null)
                return new AuditEventBatch(UserSession.SessionId);
            return null;
        }

        /// <summary>
        /// Variable <c>m_log</c> ...
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Variable <c>m_persistentObjects</c> ...
        /// </summary>
        private Dictionary<string, IPersistentObject> m_persistentObjects = new Dictionary<string, IPersistentObject>();
        
        /// <summary>
        /// Variable <c>m_dbSession</c> ...
        /// </summary>
        private IPersistSession m_dbSession;

        /// <summary>
        /// Variable <c>m_transaction</c> ...
        /// </summary>
        private ITransactionScope m_transaction;

        /// <summary>
        /// Variable <c>m_service</c> ...
        /// </summary>
        private Object m_service;

        /// <summary>
        /// Variable <c>m_isBegun</c> ...
        /// </summary>
        private bool m_isBegun = false;

        /// <summary>
        /// Variable <c>m_caseSensitive</c> ...
        /// </summary>
        private bool m_caseSensitive;

        /// <summary>
        /// Variable <c>m_userSession</c> ...
        /// </summary>
        private IUserSession m_userSession;
    }
}
