// Stand-in for the Wilson ORMapper, written for this project (the ORMapper is not served by any registry):
// the ObjectSpace with the members Evtenia.Management.Data's RBAC DAOs call. It maps objects to tables by a mapping file (format:
// Mapping.cs), reads and writes them with parameterised SQL through System.Data.SqlClient (one pooled connection per
// call, one transaction per PersistChanges), keeps optimistic concurrency through a row-version attribute, and
// persists many-to-many relations as link-table rows.
//
// Tracking: every object read from the database, and every object passed to StartTracking, is remembered (weakly)
// with its state (inserted, updated, marked for deletion) and a snapshot of its attributes and of the keys its
// relations held. PersistChanges writes the object it is given (INSERT, UPDATE with the row-version check, or
// DELETE), the other objects of the requested depth that are new, marked for deletion or changed since their
// snapshot, and for each relation only the link rows added or removed since the snapshot.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Wilson.ORMapper
{
    public class ObjectSpace : IDisposable
    {
        private readonly MappingSet m_mapping;
        private readonly string m_connectionString;
        private readonly ConditionalWeakTable<object, Tracked> m_tracked = new ConditionalWeakTable<object, Tracked>();
        private readonly object m_sync = new object();

        /// <summary>
        /// Reads the mapping: mappingFile names an embedded resource of the calling assembly (as Evtenia.Management.Data ships
        /// "Evtenia.Management.Data.WORMConfig.xml"), else a file, else an embedded resource of any loaded assembly.
        /// No connection is opened until the first read or write.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObjectSpace(string mappingFile, string connectionString, Provider provider)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            if (provider != Provider.MsSql)
            {
                throw new NotSupportedException("Wilson.ORMapper: only the MsSql provider is available");
            }
            m_connectionString = connectionString;
            m_mapping = MappingSet.Load(mappingFile, Assembly.GetCallingAssembly());
        }

        #region Reading

        /// <summary>The object of type T (or the mapped class derived from it) with this key, its relations
        /// loaded; null when there is no such row.</summary>
        public T GetObject<T>(object key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            EntityMap entity = m_mapping.ForRequestedType(typeof(T));
            object found = LoadByKey(entity, Members.FromDatabase(key, entity.Key.MemberType));
            return found == null ? default(T) : (T)found;
        }

        /// <summary>Every object of type T (or the mapped class derived from it) that the where clause (SQL text of
        /// the caller; empty for all rows) selects, in key order, their relations loaded.</summary>
        public ObjectSet<T> GetObjectSet<T>(string whereClause)
        {
            EntityMap entity = m_mapping.ForRequestedType(typeof(T));
            List<object> objects = Read(loader => loader.Read(entity, Sql.SelectAll(entity, whereClause)));
            return new ObjectSet<T>(objects.Cast<T>().ToList());
        }

        /// <summary>A new instance of the object as the database holds it now (relations loaded), or null when its
        /// row is gone or it was never stored. The object passed in is left as it is.</summary>
        public object Resync(object entityObject)
        {
            if (entityObject == null)
            {
                throw new ArgumentNullException("entityObject");
            }
            EntityMap entity = m_mapping.ForObjectType(entityObject.GetType());
            object key = Members.Get(entityObject, entity.Key.Member);
            return Members.IsUnsaved(key) ? null : LoadByKey(entity, key);
        }

        private object LoadByKey(EntityMap entity, object key)
        {
            return Read(loader => loader.Read(entity, Sql.SelectByKey(entity, key))).FirstOrDefault();
        }

        private List<object> Read(Func<Loader, List<object>> read)
        {
            lock (m_sync)
            {
                using (var connection = new SqlConnection(m_connectionString))
                {
                    connection.Open();
                    var loader = new Loader(this, new Transaction(connection, null));
                    List<object> result = read(loader);
                    loader.Complete();
                    return result;
                }
            }
        }

        /// <summary>Reads rows into objects, one instance per entity and key for the whole load, and then the
        /// relations of every object read (so a loaded graph is complete and shares its instances).</summary>
        private sealed class Loader
        {
            private readonly ObjectSpace m_space;
            private readonly Transaction m_transaction;
            private readonly Dictionary<Tuple<EntityMap, object>, object> m_identity = new Dictionary<Tuple<EntityMap, object>, object>();
            private readonly Queue<KeyValuePair<object, EntityMap>> m_pending = new Queue<KeyValuePair<object, EntityMap>>();
            private readonly List<KeyValuePair<object, EntityMap>> m_loaded = new List<KeyValuePair<object, EntityMap>>();

            public Loader(ObjectSpace space, Transaction transaction)
            {
                m_space = space;
                m_transaction = transaction;
            }

            public List<object> Read(EntityMap entity, Statement statement)
            {
                var result = new List<object>();
                int keyIndex = entity.Attributes.IndexOf(entity.Key);
                using (SqlCommand command = statement.Command(m_transaction))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object key = Members.FromDatabase(reader.GetValue(keyIndex), entity.Key.MemberType);
                        var identity = Tuple.Create(entity, Members.NormalizeKey(key));
                        object obj;
                        if (!m_identity.TryGetValue(identity, out obj))
                        {
                            obj = Activator.CreateInstance(entity.Type, true);
                            for (int i = 0; i < entity.Attributes.Count; i++)
                            {
                                AttributeMap attribute = entity.Attributes[i];
                                Members.Set(obj, attribute.Member, Members.FromDatabase(reader.GetValue(i), attribute.MemberType));
                            }
                            var notification = obj as IObjectNotification;
                            if (notification != null)
                            {
                                notification.OnMaterialized(reader);
                            }
                            m_identity.Add(identity, obj);
                            var entry = new KeyValuePair<object, EntityMap>(obj, entity);
                            m_pending.Enqueue(entry);
                            m_loaded.Add(entry);
                        }
                        result.Add(obj);
                    }
                }
                return result;
            }

            public void Complete()
            {
                while (m_pending.Count > 0)
                {
                    KeyValuePair<object, EntityMap> entry = m_pending.Dequeue();
                    object obj = entry.Key;
                    object key = Members.Get(obj, entry.Value.Key.Member);
                    foreach (RelationMap relation in entry.Value.Relations)
                    {
                        List<object> related = Read(relation.Target, Sql.SelectRelated(relation, key));
                        object current = relation.MemberType == null ? Members.Get(obj, relation.Member) : null;
                        IList list = Members.NewRelationList(relation.MemberType, current, relation.Target.Type);
                        foreach (object item in related)
                        {
                            list.Add(item);
                        }
                        Members.Set(obj, relation.Member, Members.RelationValue(list));
                    }
                }
                foreach (KeyValuePair<object, EntityMap> entry in m_loaded)
                {
                    m_space.Track(entry.Key, entry.Value, ObjectState.Updated);
                }
            }
        }

        #endregion

        #region Tracking

        /// <summary>Tracks the object from now on as new (Inserted) or as stored in its present form (Updated); its
        /// present attributes and relations become the snapshot that later changes are measured against.</summary>
        public void StartTracking(object entityObject, InitialState initialState)
        {
            if (entityObject == null)
            {
                throw new ArgumentNullException("entityObject");
            }
            EntityMap entity = m_mapping.ForObjectType(entityObject.GetType());
            Track(entityObject, entity, initialState == InitialState.Inserted ? ObjectState.Inserted : ObjectState.Updated);
        }

        /// <summary>Forgets the object; it is not an error if it was not tracked.</summary>
        public void EndTracking(object entityObject)
        {
            if (entityObject == null)
            {
                throw new ArgumentNullException("entityObject");
            }
            lock (m_sync)
            {
                m_tracked.Remove(entityObject);
            }
        }

        /// <summary>Marks the object so that the next PersistChanges that reaches it deletes its row (and its link
        /// rows).</summary>
        public void MarkForDeletion(object entityObject)
        {
            if (entityObject == null)
            {
                throw new ArgumentNullException("entityObject");
            }
            EntityMap entity = m_mapping.ForObjectType(entityObject.GetType());
            lock (m_sync)
            {
                Tracked tracked;
                if (!m_tracked.TryGetValue(entityObject, out tracked))
                {
                    tracked = Snapshot(entityObject, entity, ObjectState.Updated);
                    m_tracked.Add(entityObject, tracked);
                }
                tracked.State = ObjectState.Deleted;
            }
        }

        private void Track(object obj, EntityMap entity, ObjectState state)
        {
            Tracked tracked = Snapshot(obj, entity, state);
            lock (m_sync)
            {
                m_tracked.Remove(obj);
                m_tracked.Add(obj, tracked);
            }
        }

        private Tracked Lookup(object obj)
        {
            Tracked tracked;
            return m_tracked.TryGetValue(obj, out tracked) ? tracked : null;
        }

        private Tracked Snapshot(object obj, EntityMap entity, ObjectState state)
        {
            var tracked = new Tracked { State = state };
            foreach (AttributeMap attribute in entity.Attributes)
            {
                tracked.Values[attribute] = Members.Get(obj, attribute.Member);
            }
            foreach (RelationMap relation in entity.Relations)
            {
                if (state == ObjectState.Inserted)
                {
                    // Nothing of a new object is linked in the database yet.
                    tracked.Links[relation] = new HashSet<object>();
                    continue;
                }
                HashSet<object> keys = RelatedKeys(obj, relation, null);
                if (keys != null)
                {
                    tracked.Links[relation] = keys;
                }
            }
            return tracked;
        }

        /// <summary>The stored keys of the objects the relation member holds now (null when the member is null),
        /// leaving out objects about to be deleted.</summary>
        private HashSet<object> RelatedKeys(object obj, RelationMap relation, ISet<object> deleting)
        {
            var items = Members.Get(obj, relation.Member) as IEnumerable;
            if (items == null)
            {
                return null;
            }
            var keys = new HashSet<object>();
            foreach (object item in items)
            {
                if (item == null || (deleting != null && deleting.Contains(item)))
                {
                    continue;
                }
                EntityMap itemEntity = m_mapping.ForObjectType(item.GetType());
                object key = Members.Get(item, itemEntity.Key.Member);
                if (!Members.IsUnsaved(key))
                {
                    keys.Add(Members.NormalizeKey(key));
                }
            }
            return keys;
        }

        private enum ObjectState
        {
            Inserted,
            Updated,
            Deleted,
        }

        private sealed class Tracked
        {
            public ObjectState State;
            public readonly Dictionary<AttributeMap, object> Values = new Dictionary<AttributeMap, object>();
            /// <summary>Keys linked in the database per relation; a relation missing here is not known.</summary>
            public readonly Dictionary<RelationMap, HashSet<object>> Links = new Dictionary<RelationMap, HashSet<object>>();
        }

        #endregion

        #region Writing

        /// <summary>Writes the object alone (PersistDepth.SingleObject).</summary>
        public void PersistChanges(object entityObject)
        {
            PersistChanges(entityObject, PersistDepth.SingleObject);
        }

        /// <summary>
        /// Writes the object in one transaction: INSERT when it is new, DELETE when it is marked for deletion, else
        /// UPDATE where key and row version still match (no such row: PersistenceException); then, to the depth
        /// asked for, the related objects that are new, marked or changed, and the link rows added or removed since
        /// the snapshot. Database errors (SqlException, e.g. error 2627 for a duplicate name) come out unchanged;
        /// after any failure the transaction is rolled back and keys and row versions are as before.
        /// </summary>
        public void PersistChanges(object entityObject, PersistDepth persistDepth)
        {
            if (entityObject == null)
            {
                throw new ArgumentNullException("entityObject");
            }
            lock (m_sync)
            {
                Persist(entityObject, persistDepth);
            }
        }

        private enum Action
        {
            None,
            Insert,
            Update,
            Delete,
        }

        private sealed class Node
        {
            public object Obj;
            public EntityMap Entity;
            public Tracked Tracked;
            public bool IsRoot;
            public Action Action;
            /// <summary>Per relation, the keys linked in the database before this persist (known relations only).</summary>
            public readonly Dictionary<RelationMap, HashSet<object>> LinkBase = new Dictionary<RelationMap, HashSet<object>>();
            public bool LinksWritten;
        }

        private void Persist(object root, PersistDepth depth)
        {
            List<Node> nodes = CollectNodes(root, depth);
            var deleting = new HashSet<object>(new ReferenceComparer());

            foreach (Node node in nodes)
            {
                node.Tracked = Lookup(node.Obj);
                object key = Members.Get(node.Obj, node.Entity.Key.Member);
                ObjectState state = node.Tracked != null
                    ? node.Tracked.State
                    : (Members.IsUnsaved(key) ? ObjectState.Inserted : ObjectState.Updated);
                if (state == ObjectState.Deleted)
                {
                    node.Action = Members.IsUnsaved(key) ? Action.None : Action.Delete;
                    deleting.Add(node.Obj);
                }
                else if (state == ObjectState.Inserted)
                {
                    node.Action = Action.Insert;
                }
                else if (node.IsRoot)
                {
                    node.Action = Action.Update;
                }
            }

            using (var connection = new SqlConnection(m_connectionString))
            {
                connection.Open();
                var transaction = new Transaction(connection, null);

                // Link rows to compare with: the snapshot; nothing for a new object; for an untracked stored object
                // only when it is the object persisted, read from the link table.
                foreach (Node node in nodes.Where(n => n.Action != Action.Delete && !deleting.Contains(n.Obj)))
                {
                    foreach (RelationMap relation in node.Entity.Relations)
                    {
                        HashSet<object> known;
                        if (node.Action == Action.Insert)
                        {
                            node.LinkBase[relation] = new HashSet<object>();
                        }
                        else if (node.Tracked != null)
                        {
                            if (node.Tracked.Links.TryGetValue(relation, out known))
                            {
                                node.LinkBase[relation] = known;
                            }
                        }
                        else if (node.IsRoot)
                        {
                            node.LinkBase[relation] = ReadLinkedKeys(transaction, relation, Members.Get(node.Obj, node.Entity.Key.Member));
                        }
                    }
                    if (node.Action == Action.None && node.Tracked != null && (AttributesChanged(node) || LinksChanged(node, deleting)))
                    {
                        node.Action = Action.Update;
                    }
                }

                SqlTransaction sqlTransaction = connection.BeginTransaction();
                transaction = new Transaction(connection, sqlTransaction);
                var undo = new List<System.Action>();
                Node current = nodes[0];
                try
                {
                    foreach (Node node in nodes.Where(n => n.Action == Action.Insert))
                    {
                        current = node;
                        Insert(transaction, node, undo);
                    }
                    foreach (Node node in nodes.Where(n => n.Action == Action.Update))
                    {
                        current = node;
                        Update(transaction, node, undo);
                    }
                    foreach (Node node in nodes.Where(n => n.LinkBase.Count > 0))
                    {
                        current = node;
                        WriteLinks(transaction, node, deleting);
                    }
                    foreach (Node node in nodes.Where(n => n.Action == Action.Delete))
                    {
                        current = node;
                        Delete(transaction, node);
                    }
                    sqlTransaction.Commit();
                }
                catch (Exception exception)
                {
                    try
                    {
                        sqlTransaction.Rollback();
                    }
                    catch (Exception)
                    {
                        // The connection may be gone with the failure; the database undoes the transaction then.
                    }
                    for (int i = undo.Count - 1; i >= 0; i--)
                    {
                        undo[i]();
                    }
                    var notification = current.Obj as IObjectNotification;
                    if (notification != null)
                    {
                        notification.OnPersistError(transaction, exception);
                    }
                    throw;
                }
                finally
                {
                    sqlTransaction.Dispose();
                }
            }

            foreach (Node node in nodes)
            {
                if (node.Action == Action.Delete || (node.Action == Action.None && deleting.Contains(node.Obj)))
                {
                    m_tracked.Remove(node.Obj);
                }
                else if (node.Action != Action.None || node.LinksWritten)
                {
                    Track(node.Obj, node.Entity, ObjectState.Updated);
                }
            }
        }

        private List<Node> CollectNodes(object root, PersistDepth depth)
        {
            var nodes = new List<Node>();
            var seen = new HashSet<object>(new ReferenceComparer());
            var queue = new Queue<KeyValuePair<object, int>>();
            queue.Enqueue(new KeyValuePair<object, int>(root, 0));
            seen.Add(root);
            while (queue.Count > 0)
            {
                KeyValuePair<object, int> next = queue.Dequeue();
                var node = new Node
                {
                    Obj = next.Key,
                    Entity = m_mapping.ForObjectType(next.Key.GetType()),
                    IsRoot = next.Value == 0,
                };
                nodes.Add(node);
                bool follow = depth == PersistDepth.ObjectGraph || (depth == PersistDepth.ChildObjects && next.Value == 0);
                if (!follow)
                {
                    continue;
                }
                foreach (RelationMap relation in node.Entity.Relations)
                {
                    var items = Members.Get(node.Obj, relation.Member) as IEnumerable;
                    if (items == null)
                    {
                        continue;
                    }
                    foreach (object item in items)
                    {
                        if (item != null && seen.Add(item))
                        {
                            queue.Enqueue(new KeyValuePair<object, int>(item, next.Value + 1));
                        }
                    }
                }
            }
            return nodes;
        }

        private static bool AttributesChanged(Node node)
        {
            foreach (AttributeMap attribute in node.Entity.Attributes.Where(a => a.IsWritten))
            {
                object before;
                if (!node.Tracked.Values.TryGetValue(attribute, out before)
                    || !Members.ValuesEqual(before, Members.Get(node.Obj, attribute.Member)))
                {
                    return true;
                }
            }
            return false;
        }

        private bool LinksChanged(Node node, ISet<object> deleting)
        {
            foreach (KeyValuePair<RelationMap, HashSet<object>> entry in node.LinkBase)
            {
                var items = Members.Get(node.Obj, entry.Key.Member) as IEnumerable;
                if (items == null)
                {
                    continue;
                }
                foreach (object item in items)
                {
                    if (item != null && !deleting.Contains(item)
                        && Members.IsUnsaved(Members.Get(item, m_mapping.ForObjectType(item.GetType()).Key.Member)))
                    {
                        return true;
                    }
                }
                HashSet<object> now = RelatedKeys(node.Obj, entry.Key, deleting);
                if (!now.SetEquals(entry.Value))
                {
                    return true;
                }
            }
            return false;
        }

        private HashSet<object> ReadLinkedKeys(Transaction transaction, RelationMap relation, object ownerKey)
        {
            var keys = new HashSet<object>();
            using (SqlCommand command = Sql.SelectLinkedKeys(relation, ownerKey).Command(transaction))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    keys.Add(Members.NormalizeKey(reader.GetValue(0)));
                }
            }
            return keys;
        }

        private void Insert(Transaction transaction, Node node, List<System.Action> undo)
        {
            var notification = node.Obj as IObjectNotification;
            if (notification != null)
            {
                notification.OnCreating(transaction);
            }
            Statement statement = Sql.Insert(node.Entity, a => Members.Get(node.Obj, a.Member));
            if (!ReadBack(transaction, node, statement, node.Entity.KeyType == KeyType.Auto, undo))
            {
                throw new PersistenceException("Wilson.ORMapper: the INSERT into " + node.Entity.Table + " returned no row");
            }
            if (notification != null)
            {
                notification.OnCreated(transaction);
            }
        }

        private void Update(Transaction transaction, Node node, List<System.Action> undo)
        {
            var notification = node.Obj as IObjectNotification;
            if (notification != null)
            {
                notification.OnUpdating(transaction);
            }
            Statement statement = Sql.Update(node.Entity, a => Members.Get(node.Obj, a.Member));
            if (!ReadBack(transaction, node, statement, false, undo))
            {
                throw new PersistenceException(Describe(node)
                    + " was changed or deleted by someone else since it was read; the update was not made");
            }
            if (notification != null)
            {
                notification.OnUpdated(transaction);
            }
        }

        /// <summary>Runs an INSERT or UPDATE ... RETURNING key, database-maintained columns; sets those (and the key
        /// when setKey) on the object, remembering the old values for a rollback. False when no row came back.</summary>
        private static bool ReadBack(Transaction transaction, Node node, Statement statement, bool setKey, List<System.Action> undo)
        {
            var values = new List<KeyValuePair<AttributeMap, object>>();
            using (SqlCommand command = statement.Command(transaction))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                {
                    return false;
                }
                List<AttributeMap> returned = new[] { node.Entity.Key }.Concat(node.Entity.DatabaseMaintained).ToList();
                for (int i = 0; i < returned.Count; i++)
                {
                    if (i > 0 || setKey)
                    {
                        values.Add(new KeyValuePair<AttributeMap, object>(returned[i],
                            Members.FromDatabase(reader.GetValue(i), returned[i].MemberType)));
                    }
                }
            }
            foreach (KeyValuePair<AttributeMap, object> value in values)
            {
                object obj = node.Obj;
                string member = value.Key.Member;
                object old = Members.Get(obj, member);
                undo.Add(() => Members.Set(obj, member, old));
                Members.Set(obj, member, value.Value);
            }
            return true;
        }

        private void WriteLinks(Transaction transaction, Node node, ISet<object> deleting)
        {
            object ownerKey = Members.Get(node.Obj, node.Entity.Key.Member);
            foreach (KeyValuePair<RelationMap, HashSet<object>> entry in node.LinkBase)
            {
                RelationMap relation = entry.Key;
                HashSet<object> now = RelatedKeys(node.Obj, relation, deleting);
                if (now == null)
                {
                    continue;
                }
                foreach (object removed in entry.Value.Where(k => !now.Contains(k)))
                {
                    Execute(transaction, Sql.DeleteLink(relation, ownerKey, KeyValue(removed, relation.Target)));
                    node.LinksWritten = true;
                }
                foreach (object added in now.Where(k => !entry.Value.Contains(k)))
                {
                    Execute(transaction, Sql.InsertLink(relation, ownerKey, KeyValue(added, relation.Target)));
                    node.LinksWritten = true;
                }
            }
        }

        private void Delete(Transaction transaction, Node node)
        {
            var notification = node.Obj as IObjectNotification;
            if (notification != null)
            {
                notification.OnDeleting(transaction);
            }
            object key = Members.Get(node.Obj, node.Entity.Key.Member);

            // Link rows first: those of the object's own relations and those of relations of other entities that
            // point at this entity.
            var done = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (RelationMap relation in node.Entity.Relations)
            {
                if (done.Add(relation.Table + "\n" + relation.Field))
                {
                    Execute(transaction, Sql.DeleteLinks(relation.Table, relation.Field, key, node.Entity.Key.MemberType));
                }
            }
            foreach (RelationMap relation in m_mapping.Entities.SelectMany(e => e.Relations).Where(r => r.Target == node.Entity))
            {
                if (done.Add(relation.Table + "\n" + relation.ManyToField))
                {
                    Execute(transaction, Sql.DeleteLinks(relation.Table, relation.ManyToField, key, node.Entity.Key.MemberType));
                }
            }

            Statement statement = Sql.Delete(node.Entity, a => Members.Get(node.Obj, a.Member));
            bool found;
            using (SqlCommand command = statement.Command(transaction))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                found = reader.Read();
            }
            if (!found)
            {
                throw new PersistenceException(Describe(node)
                    + " was changed or deleted by someone else since it was read; the delete was not made");
            }
            if (notification != null)
            {
                notification.OnDeleted(transaction);
            }
        }

        private static void Execute(Transaction transaction, Statement statement)
        {
            using (SqlCommand command = statement.Command(transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>A normalized key back in the key member's type, for a parameter.</summary>
        private static object KeyValue(object normalized, EntityMap entity)
        {
            return Members.FromDatabase(normalized, entity.Key.MemberType);
        }

        private static string Describe(Node node)
        {
            return node.Entity.Type.Name + " " + Convert.ToString(Members.Get(node.Obj, node.Entity.Key.Member),
                System.Globalization.CultureInfo.InvariantCulture) + " (" + node.Entity.Table + ")";
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y) { return ReferenceEquals(x, y); }
            int IEqualityComparer<object>.GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
        }

        #endregion

        /// <summary>Nothing to release: connections are opened per call and tracked objects are held weakly.</summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
