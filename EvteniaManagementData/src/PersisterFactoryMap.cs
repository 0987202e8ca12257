/*
 * Maps a type to the persister factory for it, backed by a dictionary. Every method passes its
 * arguments to Utils.AssertNullParameter first.
 */
using System;
using System.Collections.Generic;

using log4net;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// Maps types to their persister factories
    /// </summary>
    class PersisterFactoryMap : IPersisterFactoryMap
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // ///////////////////
        // fields
        // ///////////////////

        // Map
        Dictionary<Type, IPersisterFactory> m_map;

        // ///////////////////
        // constructors
        // ///////////////////

        internal PersisterFactoryMap()
        {
            m_map = new Dictionary<Type, IPersisterFactory>();
        }

        // /////////
        // methods
        // /////////

        public void Add(Type key, IPersisterFactory factory)
        {
            Utils.AssertNullParameter(key, "Null key passed to PersisterFactoryMap.Add");
            Utils.AssertNullParameter(factory, "Null factory passed to PersisterFactoryMap.Add");

            // The first registration for a type wins: a second Add with the same key is ignored
            // without replacing or throwing.
            if (!m_map.ContainsKey(key))
            {
                m_map.Add(key, factory);
            }
        }

        // Returns null if the key is not found by the underlying 'Dictionary<>', otherwise
        // returns the associated persister factory
        public IPersisterFactory this[Type key]
        {
            get
            {
                Utils.AssertNullParameter(key, "Null key passed to PersisterFactoryMap[]");
                // A missing key gives null rather than KeyNotFoundException, so callers must check
                // the result.
                return m_map.ContainsKey(key) ? m_map[key] : null;
            }
        }

        public void Remove(Type key)
        {
            Utils.AssertNullParameter(key, "Null key passed to PersisterFactoryMap.Remove");
            // Dictionary.Remove returns false for an absent key, so removing an unregistered type
            // does nothing.
            m_map.Remove(key);
        }
    }
}
