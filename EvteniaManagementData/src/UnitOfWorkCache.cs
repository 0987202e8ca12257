/*
 * Caches unit-of-work objects by DTO type and then by object id, along with a list of tracked
 * relation lists. Objects without an id get negative temporary ids from a shared counter: the
 * first is -1, the next -2. Any add, lookup or removal for a type creates an empty per-type map if
 * none exists, so queried types appear in GetCachedTypes even when nothing was added for them.
 */
using System;
using System.Collections.Generic;

using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    class UnitOfWorkCache : IUnitOfWorkCache
    {
        // //////////////////
        // fields
        // //////////////////
        readonly Dictionary<Type, UnitOfWorkObjectIdMap> m_map;
        readonly List<IUnitOfWorkList> m_relations;
        /// <summary>
        /// The last temporary id handed out; it starts at 0 and only decreases.
        /// </summary>
        int m_latestId;

        // //////////////////
        // Constructors
        // //////////////////
        public UnitOfWorkCache()
        {
            m_map = new Dictionary<Type, UnitOfWorkObjectIdMap>();
            m_relations = new List<IUnitOfWorkList>();
        }

        // //////////////////
        // Private methods
        // //////////////////

        private UnitOfWorkObjectIdMap Get(Type key)
        {
            UnitOfWorkObjectIdMap value;
            m_map.TryGetValue(key, out value);

            if (value == null)
            {
                // No map yet for this type - create it
                value = new UnitOfWorkObjectIdMap();
                m_map.Add(key, value);
            }

            return value;
        }

        // //////////////
        // IUnitOfWorkCache
        // //////////////
        public IUnitOfWorkObject Add(IUnitOfWorkObject uowObject)
        {
            if (uowObject.Id == 0)
            {
                // Pre-decrement, so the first object without an id gets -1 and the next gets -2.
                uowObject.SetId(--m_latestId);
            }

            // Returns TheObject of the entry that the per-type map's Add gives back.
            return Get(uowObject.IDtoType).Add(uowObject).TheObject;
        }
        
        public void Add(IUnitOfWorkList uowRelation)
        {
            // Contains uses Equals, so the same list is recorded only once.
            if (!m_relations.Contains(uowRelation))
            {
                m_relations.Add(uowRelation);
            }
        }

        public void Remove(IUnitOfWorkObject uowObject)
        {
            UnitOfWorkObjectIdMap map = Get(uowObject.IDtoType);
            map.Remove(uowObject.Id);
        }

        public IUnitOfWorkCacheEntry Lookup(Type objectType, int objectId)
        {
            return Get(objectType).Lookup(objectId);
        }

        public IDictionary<int, IUnitOfWorkCacheEntry> Lookup(Type objectType)
        {
            return Get(objectType).TheMap;
        }

        public IList<Type> GetCachedTypes()
        {
            List<Type> list = new List<Type>();
            foreach (Type t in m_map.Keys)
            {
                list.Add(t);
            }
            return list;
        }

        public IList<IUnitOfWorkList> GetCachedLists()
        {
            // Returns the internal list itself, not a copy.
            return m_relations;
        }
    }
}
