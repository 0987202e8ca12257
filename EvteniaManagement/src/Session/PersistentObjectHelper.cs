/*
 * Provides helpers that persistent objects use to guard writes by their lifecycle state, to rename
 * themselves inside a session without clashing with names already in use, and to list the names of
 * associated objects. UpdateStateForDataChange is the single state gate: ChangeName calls it
 * before invoking the caller's setter delegate, so a write to a committed, deleted or rolled-back
 * object fails before the name changes. After a checked rename, ChangeName re-registers the object
 * so the session's name index follows the new name. GetAssociatedObjectNames merges objects held
 * in the session with persisted name/id pairs, letting the in-memory state decide for any object
 * already loaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using log4net;


namespace Evtenia.Management.Session
{
    /// <summary>
    /// Helper methods for persistent objects.
    /// </summary>
    public static class PersistentObjectHelper
    {
        /// <summary>
        /// Method <c>UpdateStateForDataChange</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        public static void UpdateStateForDataChange(ref PersistentObjectState state)
        {
            // Only InUse is changed: Initialising and InUseDirty pass through, so writes made
            // while loading, or after the first change, do not alter the state again.
            switch (state)
            {
                case PersistentObjectState.Initialising: break;
                // The first write after loading marks the object dirty.
                case PersistentObjectState.InUse: state = PersistentObjectState.InUseDirty; break;
                case PersistentObjectState.InUseDirty: break;
                // Committed, Deleted and RolledBack are final: the message is logged, then an
                // InvalidOperationException is thrown and state is left as it was.
                case PersistentObjectState.Committed: 
                    { const string Message = "write not allowed - object already committed"; m_log.Error(Message); throw new InvalidOperationException(Message); }
                case PersistentObjectState.Deleted: 
                    { const string Message = "write not allowed - object already deleted"; m_log.Error(Message); throw new InvalidOperationException(Message); }
                case PersistentObjectState.RolledBack: 
                    { const string Message = "write not allowed - object already rolled back"; m_log.Error(Message); throw new InvalidOperationException(Message); }
            }
        }

        #region Name Manipulation Helpers

        #region Name Setter

        /// <summary>
        /// Delegate <c>SetName</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public delegate void SetName(string name);

        /// <summary>
        /// Method <c>ChangeName</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static void ChangeName<PersistentObjectType, DomainBaseType>(
            ISessionRegistrar session, 
            PersistentObjectType persistentObject, 
            ref PersistentObjectState state, 
            SetName setNameDelegate, 
            string currentName,
            string newName)
            where PersistentObjectType : class, IPersistentObject 
        {
            // Null is rejected before any comparison, so the session name checks below never see a
            // null new name.
            if (newName == null)
            {
                const string Message = "null name not allowed";
                m_log.Error(Message);
                throw new ArgumentNullException(Message); // cannot give an object a null name!
            }
            // Plain string equality: a rename to exactly the same text returns without touching
            // state, so it does not dirty the object.
            if (currentName != newName) // if the name are identical then nothing will change...
            {
                // The duplicate check and re-registration are skipped while initialising, or when
                // the session treats the names as equal, e.g. "Alpha" to "ALPHA" in a
                // case-insensitive session.
                if (state != PersistentObjectState.Initialising && !session.NamesMatch(currentName, newName))
                {
                    // Two clash tests: a proxy registered under the new name that carries a
                    // different Id, or any session object of DomainBaseType whose name matches
                    // under the session's case rule.
                    DatabaseObjectProxy<DomainBaseType> existingObject = session.Get<DatabaseObjectProxy<DomainBaseType>>(newName);
                    // A proxy with the same Id stands for this same object, so finding it is not a
                    // clash.
                    if ((existingObject != null && existingObject.Id != persistentObject.Id) || session.Any<DomainBaseType>(newName))
                    {
                        string message = "name, \"" + newName + "\" already in use";
                        m_log.Warn(message); 
                        throw new DuplicateNameException(message); // cannot change the name to one that is currently in use!
                    }
                    // The state check comes before the setter, so a rejected write leaves the name
                    // unchanged.
                    UpdateStateForDataChange(ref state);
                    setNameDelegate(newName);
                    // This must follow the setter, because Session.Register reads
                    // persistentObject.Name; it finds this instance and re-keys its entry to the
                    // new name.
                    session.Register<PersistentObjectType>(persistentObject); // re-register with the session so that it can be indexed by the new name
                }
                else
                {
                    // No re-registration here, so the session's index keeps the key it already
                    // had.
                    UpdateStateForDataChange(ref state);
                    setNameDelegate(newName);
                }
            }
        }

        #endregion

        #region AssociatedPersistedObjectNames Getter
        
        /// <summary>
        /// Delegate <c>IsAssociatedWithPersistentObject</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public delegate bool IsAssociatedWithPersistentObject
            <AssociatedType>
            (AssociatedType possiblyAssociatedObject)
            where AssociatedType : class, IPersistentObject;

        /// <summary>
        /// Method <c>GetAssociatedObjectNames</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static string[] GetAssociatedObjectNames<AssociatedType>(
            ISessionRegistrar session,
            IDictionary<string, int> associatedPersistedObjectNames,
            IsAssociatedWithPersistentObject<AssociatedType> isAssociatedDelegate)
            where AssociatedType : class, IPersistentObject
        {
            // Names come from two sources: session objects that pass the delegate, then persisted
            // names whose ids are not held in the session.
            List<string> names = new List<string>();
            List<int> ids = new List<int>();
            foreach (AssociatedType persistentObject in session.GetAll<AssociatedType>())
            {
                if (isAssociatedDelegate(persistentObject)) 
                    names.Add(persistentObject.Name);
                // Every session object's id is recorded, associated or not, so the in-memory
                // answer overrides the persisted list. Example: persisted {"A":1,"B":2}; the
                // session holds id 1 (no longer associated) and id 3 "C" (associated); the result
                // is ["C","B"].
                ids.Add(persistentObject.Id);
            }
            // Persisted entries are added by their key, that is the stored name, not any current
            // session name.
            foreach (KeyValuePair<string, int> kv in associatedPersistedObjectNames)
            {
                if (!ids.Contains(kv.Value))
                {
                    names.Add(kv.Key);
                }
            }
            // Session names come first, then the remaining persisted names.
            return names.ToArray();
        }
        #endregion

        #endregion

        /// <summary>
        /// Variable <c>m_log</c> ...
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
