using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Dali;
using Evtenia.Management.Auditing.Interfaces;

namespace Evtenia.Management.Services.DomainInfrastructure
{
    /// <summary>
    /// Implementation of a unit of work, to manage cdm transactions.
    /// </summary>
    internal sealed class UnitOfWork
        : IUnitOfWork
    {
	    /// <summary>
	    /// This starts as a DummyAuditEventFactory set in the constructor and can be swapped
	    /// through the internal property before Commit.
	    /// </summary>
	    private IAuditEventFactory auditEventFactory;
        
        [NotNull]
        private readonly IDatabaseSessionHolder databaseSessionHolder;

        [NotNull]
        private readonly ITypePersistenceRegistrar typePersistenceRegistrar;

        [NotNull]
        private readonly IdentityMap identityMap;

        /// <summary>
        /// Every tracked object has exactly one entry here and exactly one object in the identity
        /// map under the same key; the assertions in the Register methods check this.
        /// </summary>
        [NotNull]
        private readonly Dictionary<ObjectIdentityKey, ObjectState> objectStateMap;

        /// <summary>
        /// Only objects in the Clean state have an entry here. It holds the hash taken at
        /// registration, which Commit compares against to find clean objects that were modified
        /// without RegisterDirty.
        /// </summary>
        [NotNull]
        private readonly Dictionary<ObjectIdentityKey, Hash> cleanObjectHashes;

        /// <summary>
        /// Constructor to initialize the identity map to be used.
        /// </summary>
        /// <param name="databaseSessionHolder">an implementation of IDatabaseSessionHolder</param>
        public UnitOfWork(IDatabaseSessionHolder databaseSessionHolder)
            : this(databaseSessionHolder, new TypePersistenceRegistrar())
        {
        }

        /// <summary>
        /// Internal constructor that allows setting the type persistence registrar
        /// </summary>
        /// <param name="databaseSessionHolder">an implementation of IDatabaseSessionHolder</param>
        /// <param name="typePersistenceRegistrar">an implementation of ITypePersistenceRegistrar</param>
        internal UnitOfWork(IDatabaseSessionHolder databaseSessionHolder,
                                ITypePersistenceRegistrar typePersistenceRegistrar)
        {
            Contract.Requires(databaseSessionHolder != null);
            Contract.Requires(typePersistenceRegistrar != null);
            
            this.databaseSessionHolder = databaseSessionHolder;
            this.typePersistenceRegistrar = typePersistenceRegistrar;
            this.objectStateMap = new Dictionary<ObjectIdentityKey, ObjectState>();
            this.cleanObjectHashes = new Dictionary<ObjectIdentityKey, Hash>();
            this.identityMap = new IdentityMap();

            this.AuditEventFactory = new DummyAuditEventFactory();
        }

        /// <summary>
        /// Internal property for providing alternate AuditEventFactories
        /// </summary>
        internal IAuditEventFactory AuditEventFactory
        {
			get { return auditEventFactory; }
            set { auditEventFactory = value; }
        }

        #region IUnitOfWork

        /// <summary>
        /// Registers a new domain object to be saved in persistent storage when the
        /// unit of work is committed.
        /// </summary>
        /// <param name="obj">the new domain object to save.</param>
        public void RegisterNew(IDomainObject obj)
        {
            Contract.Requires(obj != null);

            ObjectState state;
            // Registering an already tracked object goes through the state-transition rules
            // instead of being added a second time.
            if (TryGetObjectState(obj, out state))
            {
                ChangeObjectState(obj, state, ObjectState.New);
            }
            else
            {
                AddNewObject(obj);
            }

            ObjectIdentityKey key = GetObjectIdentityKey(obj);
            Contract.Assert(identityMap.Contains(obj));
            Contract.Assert(objectStateMap.ContainsKey(key));
            Contract.Assert(objectStateMap[key] == ObjectState.New);
            Contract.Assert(!cleanObjectHashes.ContainsKey(key));
        }

        /// <summary>
        /// Registers a domain object as clean, i.e. ignored by database operations.
        /// Use this when storing domain objects retrieved from persistent storage.
        /// </summary>
        /// <param name="obj">the domain object to register as clean.</param>
        public void RegisterClean(IDomainObject obj)
        {
            Contract.Requires(obj != null);

            ObjectState state;
            if (TryGetObjectState(obj, out state))
            {
                ChangeObjectState(obj, state, ObjectState.Clean);
            }
            else
            {
                AddCleanObject(obj);
            }

            ObjectIdentityKey key = GetObjectIdentityKey(obj);
            Contract.Assert(identityMap.Contains(obj));
            Contract.Assert(objectStateMap.ContainsKey(key));
            Contract.Assert(objectStateMap[key] == ObjectState.Clean);
            Contract.Assert(cleanObjectHashes.ContainsKey(key));
        }

        /// <summary>
        /// Registers a dirty domain object, i.e. modified to be saved in the database.
        /// Makes sense only when tracking the object changes with domain object implementation.
        /// </summary>
        /// <param name="obj">the domain object to save.</param>
        public void RegisterDirty(IDomainObject obj)
        {
            Contract.Requires(obj != null);

            ObjectIdentityKey key = GetObjectIdentityKey(obj);
            // Dirty requires an earlier New or Clean registration, so an unknown object cannot
            // reach an Update call.
            if (!objectStateMap.ContainsKey(key))
            {
                throw new InvalidOperationException("Cannot register object as Dirty before it has been registered New or Clean.");
            }

            // A New object stays New when registered dirty, because the insert will already write
            // its current values.
            ChangeObjectState(obj, objectStateMap[key], ObjectState.Dirty);

            Contract.Assert(identityMap.Contains(obj));
            Contract.Assert(objectStateMap.ContainsKey(key));
            Contract.Assert(
                    objectStateMap[key] == ObjectState.Dirty ||
                    objectStateMap[key] == ObjectState.New);
            Contract.Assert(!cleanObjectHashes.ContainsKey(key));
        }

        /// <summary>
        /// Registers a domain object to remove from persistent storage when unit of work is committed.
        /// </summary>
        /// <param name="obj">the domain object to be removed.</param>
        public void RegisterDeleted(IDomainObject obj)
        {
            Contract.Requires(obj != null);

            ObjectIdentityKey key = GetObjectIdentityKey(obj);
            if (!objectStateMap.ContainsKey(key))
            {
                throw new InvalidOperationException("Cannot register object as Deleted before it has been registered New or Clean.");
            }

            // If the object is New, this removes it from tracking entirely rather than marking it
            // Deleted, since it never reached the database.
            ChangeObjectState(obj, objectStateMap[key], ObjectState.Deleted);

            Contract.Assert(!cleanObjectHashes.ContainsKey(key));
        }

        /// <summary>
        /// Removes the registration of the given domain object from the Unit Of Work.
        /// </summary>
        /// <param name="obj">the object to unregister</param>
        public void Unregister(IDomainObject obj)
        {
            Contract.Requires(obj != null);

            // Unregistering an object that is not tracked does nothing.
            if (!IsRegistered(obj))
            {
                return;
            }

            ObjectIdentityKey key = GetObjectIdentityKey(obj);

            Contract.Assert(objectStateMap.ContainsKey(key));
            Contract.Assert(identityMap.Contains(obj));

            objectStateMap.Remove(key);
            identityMap.Remove(obj);
            if (cleanObjectHashes.ContainsKey(key))
            {
                cleanObjectHashes.Remove(key);
            }

            Contract.Ensures(!objectStateMap.ContainsKey(key));
            Contract.Ensures(!identityMap.Contains(obj));
            Contract.Ensures(!cleanObjectHashes.ContainsKey(key));
        }

        /// <summary>
        /// Checks if the domain object has been registered as clean/dirty or new.
        /// </summary>
        /// <param name="obj">the domain object.</param>
        /// <returns>True if the domain object has registered to the current identity map.</returns>
        public bool IsRegistered(IDomainObject obj)
        {
            Contract.Requires(obj != null);

            ObjectIdentityKey key = GetObjectIdentityKey(obj);
            if (objectStateMap.ContainsKey(key))
            {
                Contract.Assert(identityMap.Contains(obj));
                return true;
            }

            Contract.Assert(!identityMap.Contains(obj));
            Contract.Assert(!cleanObjectHashes.ContainsKey(key));
            return false;
        }

        /// <summary>
        /// Returns the identity map
        /// </summary>
        /// <returns>IIdentityMap</returns>
        public IIdentityMap IdentityMap
        {
            get
            {
                Contract.Ensures(identityMap != null);
                return identityMap;
            }
        }

        /// <summary>
        /// Returns the database session holder object 
        /// </summary>
        /// <returns>IDatabaseSessionHolder</returns>
        public IDatabaseSessionHolder DatabaseSessionHolder
        {
            get
            {
                Contract.Ensures(databaseSessionHolder != null);
                return databaseSessionHolder;
            }
        }

        /// <summary>
        /// Returns the type persistence registrar
        /// </summary>
        public ITypePersistenceRegistrar TypePersistenceRegistrar
        {
            get
            {
                Contract.Ensures(typePersistenceRegistrar != null);
                return typePersistenceRegistrar;
            }
        }

        /// <summary>
        /// Commits the unit of work, i.e. tells it that transaction is complete and
        /// changes in memory should be persisted.
        /// </summary>
        public void Commit()
        {
            // All inserts, updates and deletes run in one business transaction. If anything throws
            // before ts.Commit, disposing the scope leaves the changes uncommitted, but the
            // in-memory maps may already have been partly cleared.
            using (ITransactionScope ts = databaseSessionHolder.PersistSession.CreateBusinessTransactionScope())
            {
                AuditEventBatch auditEvents = null;
                if(this.databaseSessionHolder.UserSession != null)
                {
                    // Audit events are only collected when a user session is present; otherwise
                    // the persisters receive null.
                    auditEvents = new AuditEventBatch(this.databaseSessionHolder.UserSession.SessionId);
                }

                /// Calling the persisters for dirty an new may register new stuff to the UOW
                /// So persist while any items remaining in the identity map.
                List<ObjectIdentityKey> processed; 
                // Persisters may register further objects while they run, so the loop repeats
                // until the identity map is empty. If a persister keeps registering new objects on
                // every pass, the loop never ends.
                do
                {
                    // Keys are gathered here and removed after all four passes. GetByState returns
                    // a copy, so the state map itself is never changed while it is being
                    // enumerated.
                    processed = new List<ObjectIdentityKey>();

                    // Order within one pass is inserts, then updates, then deletes. For example, a
                    // new parent is inserted before a dirty child that refers to it is updated.
                    foreach (ObjectIdentityKey key in GetByState(ObjectState.New))
                    {
                        IDomainObject obj = identityMap.Find(key);
                        Contract.Assert(obj != null);
                        IDomainObjectPersister persister = typePersistenceRegistrar.GetPersister(key.Type);
                        Contract.Assert(persister != null);

                        persister.Insert(obj, auditEvents);
                        processed.Add(key);
                    }
                    foreach (ObjectIdentityKey key in GetByState(ObjectState.Dirty))
                    {
                        IDomainObject obj = identityMap.Find(key);
                        Contract.Assert(obj != null);
                        IDomainObjectPersister persister = typePersistenceRegistrar.GetPersister(key.Type);
                        Contract.Assert(persister != null);

                        persister.Update(obj, auditEvents);
                        processed.Add(key);
                    }

                    foreach (ObjectIdentityKey key in GetByState(ObjectState.Clean))
                    {
                        IDomainObject obj = identityMap.Find(key);
                        Contract.Assert(obj != null);

                        // check for changes
                        Contract.Assert(cleanObjectHashes.ContainsKey(key));
                        // A Clean object is written only if its current hash differs from the one
                        // stored at registration, so unchanged objects cause no database work.
                        if (cleanObjectHashes[key] != ((IHashableObject) obj).GetObjectHash())
                        {
                            IDomainObjectPersister persister = typePersistenceRegistrar.GetPersister(key.Type);
                            Contract.Assert(persister != null);

                            persister.Update(obj, auditEvents);
                        }

                        processed.Add(key);
                    }

                    foreach (ObjectIdentityKey key in GetByState(ObjectState.Deleted))
                    {
                        IDomainObject obj = identityMap.Find(key);
                        Contract.Assert(obj != null);
                        IDomainObjectPersister persister = typePersistenceRegistrar.GetPersister(key.Type);
                        Contract.Assert(persister != null);

                        persister.Delete(obj, auditEvents);
                        processed.Add(key);
                    }

                    foreach (ObjectIdentityKey key in processed)
                    {
                        identityMap.Remove(identityMap.Find(key));
                        objectStateMap.Remove(key);
                    }
                } while (identityMap.Count > 0);

                // The hashes are cleared only after the loop, because the clean pass of every
                // iteration still needs them.
                cleanObjectHashes.Clear();

                // The audit event is created before the commit, so it exists whether or not the
                // commit succeeds. It is disposed in the finally block either way.
                IAuditEvent auditEvent = this.AuditEventFactory.Create(auditEvents);
                try
                {
                    // SetSucceeded runs only when ts.Commit returns without throwing.
                    ts.Commit();
                
                    if (auditEvent != null)
                    {
                        // We just use Succeeded as a place holder at the moment.
                        auditEvent.SetSucceeded(String.Empty);
                    }

                }
                finally
                {
                    if (auditEvent != null)
                        auditEvent.Dispose();
                }

            }


            Contract.Ensures(identityMap.Count == 0);
            Contract.Ensures(objectStateMap.Count == 0);
            Contract.Ensures(cleanObjectHashes.Count == 0);
        }

        /// <summary>
        /// Discards the unit of work, i.e. clears all pending changes from both 
        /// the memory as well as the database (if any changes had been made).
        /// </summary>
        public void Discard()
        {
            // Discard drops only what is tracked in memory; it makes no database calls.
            foreach (ObjectIdentityKey key in objectStateMap.Keys)
            {
                IDomainObject obj = identityMap.Find(key);
                Contract.Assert(obj != null);
                identityMap.Remove(obj);
            }

            objectStateMap.Clear();
            cleanObjectHashes.Clear();

            Contract.Ensures(identityMap.Count == 0);
            Contract.Ensures(objectStateMap.Count == 0);
            Contract.Ensures(cleanObjectHashes.Count == 0);
        }

        #endregion

        /// <summary>
        /// This returns a snapshot list, so callers may change the state map while they iterate
        /// over it.
        /// </summary>
        internal ReadOnlyCollection<ObjectIdentityKey> GetByState(ObjectState state)
        {
            List<ObjectIdentityKey> result = new List<ObjectIdentityKey>();
            foreach (ObjectIdentityKey key in objectStateMap.Keys)
            {
                if (objectStateMap[key] == state)
                {
                    result.Add(key);
                }
            }

            return result.AsReadOnly();
        }

        private void AddNewObject(IDomainObject obj)
        {
            Contract.Requires(obj != null);

            ObjectIdentityKey key = GetObjectIdentityKey(obj);

            Contract.Assert(!objectStateMap.ContainsKey(key));
            objectStateMap[key] = ObjectState.New;

            Contract.Assert(!identityMap.Contains(obj));
            identityMap.Add(obj);

            Contract.Assert(identityMap.Contains(obj));
            Contract.Assert(objectStateMap.ContainsKey(key));
            Contract.Assert(objectStateMap[key] == ObjectState.New);
            Contract.Assert(!cleanObjectHashes.ContainsKey(key));
        }

        private void AddCleanObject(IDomainObject obj)
        {
            Contract.Requires(obj != null);

            ObjectIdentityKey key = GetObjectIdentityKey(obj);

            Contract.Assert(!objectStateMap.ContainsKey(key));
            objectStateMap[key] = ObjectState.Clean;

            Contract.Assert(!identityMap.Contains(obj));
            identityMap.Add(obj);

            Contract.Assert(!cleanObjectHashes.ContainsKey(key));
            // The hash is taken when the object is registered. Anything changed before
            // registration counts as the clean baseline and is never written by Commit.
            cleanObjectHashes[key] = ((IHashableObject) obj).GetObjectHash();

            Contract.Assert(identityMap.Contains(obj));
            Contract.Assert(objectStateMap.ContainsKey(key));
            Contract.Assert(objectStateMap[key] == ObjectState.Clean);
            Contract.Assert(cleanObjectHashes.ContainsKey(key));
        }

        /// <summary>
        /// Actually removes new objects immediately from memory. No need to perform
        /// database operations.
        /// </summary>
        /// <param name="obj">the domain object to delete.</param>
        private void DeleteNewObject(IDomainObject obj)
        {
            Contract.Requires(obj != null);

            Contract.Assert(identityMap.Contains(obj));

            ObjectIdentityKey key = GetObjectIdentityKey(obj);

            Contract.Assert(objectStateMap.ContainsKey(key));
            Contract.Assert(objectStateMap[key] == ObjectState.New);
            Contract.Assert(!cleanObjectHashes.ContainsKey(key));

            objectStateMap.Remove(key);
            identityMap.Remove(obj);

            Contract.Assert(!identityMap.Contains(obj));
            Contract.Assert(!objectStateMap.ContainsKey(key));
            Contract.Assert(!cleanObjectHashes.ContainsKey(key));
        }

        /// <summary>
        /// Changes the identity map and tracking map to reflect given state change.
        /// </summary>
        /// <param name="obj">the object whose state changes.</param>
        /// <param name="oldState">the present state of the domain object</param>
        /// <param name="newState">the new state for the domain object</param>
        private void ChangeObjectState(IDomainObject obj, ObjectState oldState, ObjectState newState)
        {
            Contract.Assert(obj != null);

            ObjectIdentityKey key = GetObjectIdentityKey(obj);
            Contract.Assert(objectStateMap.ContainsKey(key));

            // Registering in the same state is allowed. For Clean, a different instance with the
            // same key replaces the stored one, but only if the stored one is unchanged since
            // registration. For the other states it must be the very same instance.
            if (oldState == newState)
            {
                IDomainObject original = identityMap.Find(key);

                if (oldState == ObjectState.Clean)
                {
                    // In case of clean objects it is easy to discard the new instance and keep the old one. That way we have
                    // less checks and state transitions when updating the data. This enables us to ignore programmer's multiple
                    // calls to RegisterClean -method (even if they happen sequentially). The common use for this scenario would be in creating the
                    // domain object, when some properties are set before registering it to the unit of work. This would result in
                    // an additional Clean-to-Clean state transition.

                    if (!ReferenceEquals(original, obj))
                    {
                        Contract.Assert(cleanObjectHashes.ContainsKey(key));

                        // we may lose modification to entities unless original is replaced by new ones!
                        if (cleanObjectHashes[key] != ((IHashableObject) original).GetObjectHash())
                        {
                            throw new InvalidOperationException("State transition not allowed. You are losing modifications to an object by registering it as clean again.");
                        }

                        identityMap.Remove(original);
                        identityMap.Add(obj);
                        cleanObjectHashes[key] = ((IHashableObject) obj).GetObjectHash();
                    }
                    
                }
                else
                {
                    if (!ReferenceEquals(original, obj))
                    {
                        throw new InvalidOperationException(string.Format("State transition from {0} to {1} is invalid. The object being registered should be the same as the one in the identity map.", oldState, newState));
                    }
                }

                // Thats it, no other transitions are valid.
                return;
            }

            // New to Dirty keeps the New state, since the insert will write the latest values
            // anyway.
            if (oldState == ObjectState.New && newState == ObjectState.Dirty)
            {
                // No need to do anything.
                // New objects are registered immediately to the UOW since in EF you can't register
                // the domain object  to multiple UOWs with the same key.
                return;
            }

            // A tracked object can never return to New or Clean, and a deleted object cannot
            // become dirty again. Each of these transitions throws.
            if ((oldState == ObjectState.New && newState == ObjectState.Clean) ||
                (oldState == ObjectState.Clean && newState == ObjectState.New) ||
                (oldState == ObjectState.Dirty && newState == ObjectState.New) ||
                (oldState == ObjectState.Deleted && newState == ObjectState.New) ||
                (oldState == ObjectState.Dirty && newState == ObjectState.Clean) ||
                (oldState == ObjectState.Deleted && newState == ObjectState.Clean) ||
                (oldState == ObjectState.Deleted && newState == ObjectState.Dirty))
            {

                throw new InvalidOperationException(
                    string.Format("State transition from {0} to {1} not allowed for a objects of type {2}.",
                                    oldState.ToString("G"), newState.ToString("G"), obj.GetType()));
            }

            // A New object that is deleted never reached the database, so it is simply dropped
            // from memory.
            if (oldState == ObjectState.New && newState == ObjectState.Deleted)
            {
                // Cannot perform state transition, object existed only in memory
                DeleteNewObject(obj);
                return;
            }

            if (oldState == ObjectState.Clean && newState == ObjectState.Dirty ||
                    oldState == ObjectState.Clean && newState == ObjectState.Deleted ||
                    oldState == ObjectState.Dirty && newState == ObjectState.Deleted)
            {
                objectStateMap[key] = newState;
                Contract.Assert(newState != ObjectState.Clean);
                // After this transition the object is no longer Clean, so its hash is dropped to
                // keep the rule that only Clean objects have a hash.
                cleanObjectHashes.Remove(key);
                return;
            }

            Contract.Assert(false, "Unexpected! State transition not handled.");
        }

        /// <summary>
        /// Gets the state of the object from the state map.
        /// </summary>
        /// <param name="obj">domain object.</param>
        /// <param name="state">sets the state of the object as a result of operation</param>
        /// <returns>true if operation succeeded, false if it fails.</returns>
        private bool TryGetObjectState(IDomainObject obj, out ObjectState state)
        {
            Contract.Requires(obj != null);
            return objectStateMap.TryGetValue(GetObjectIdentityKey(obj), out state);
        }

        /// <summary>
        /// Gets the key of the object.
        /// </summary>
        /// <param name="obj">domain object.</param>
        /// <returns>Key which represents the object.</returns>
        private static ObjectIdentityKey GetObjectIdentityKey(IDomainObject obj)
        {
            Contract.Requires(obj != null);

            return new ObjectIdentityKey(obj);
        }

        internal enum ObjectState
        {
            New,
            Clean,
            Dirty,
            Deleted,
        }

     }

    internal sealed class TypePersistenceRegistrar
        : ITypePersistenceRegistrar
    {
        [NotNull]
        private Dictionary<Type, IDomainObjectPersister> registry;

        /// <summary>
        /// Initializes the registrar with persisters for all entities.
        /// Persisters should access Unit-of-Work only via their own getters.
        /// </summary>
        public TypePersistenceRegistrar()
            : this(new Dictionary<Type, IDomainObjectPersister>())
        {
        }

        internal TypePersistenceRegistrar(Dictionary<Type, IDomainObjectPersister> registry)
        {
            this.registry = registry;
        }

        public void RegisterPersister(IDomainObjectPersister persister)
        {
            Contract.Requires(persister != null);

            // Persisters are keyed by their PersistableType. Registering a second persister for
            // the same type replaces the first.
            registry[persister.PersistableType] = persister;
        }

        public IDomainObjectPersister GetPersister(Type domainObjectType)
        {
            Contract.Requires(domainObjectType != null);
            // Lookup is by exact type, so an object whose type has no registered persister fails
            // here at Commit time.
            Contract.Requires(registry.ContainsKey(domainObjectType));

            return registry[domainObjectType];
        }
    }
}
