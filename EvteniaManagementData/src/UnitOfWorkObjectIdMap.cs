using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// This class implements a map between UnitOfWorkObjectId and an object reference.
    /// This class is internal to the company UnitOfWork implementation and should not be called from 
    /// type specific UnitOfWork implementations.
    /// </summary>
    internal class UnitOfWorkObjectIdMap
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        internal UnitOfWorkObjectIdMap()
        {
            m_map = new Dictionary<int, IUnitOfWorkCacheEntry>();
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Add an object to the index map only if an old and uncommited entry for the same id does not exist
        /// </summary>
        /// <param name="uowObject">Object to add</param>
        /// <returns>the index added</returns>
        internal IUnitOfWorkCacheEntry Add(IUnitOfWorkObject uowObject)
        {
            Utils.AssertNullParameter(uowObject, "UnitOfWorkObjectIdMap::Add");

            // Make sure an old entry does not exist
            IUnitOfWorkCacheEntry entry = Lookup(uowObject.Id);

            // An existing entry for the same id is kept and returned as is, so a second Add with
            // the same id never replaces the first object and never throws a duplicate-key error.
            if (null == entry)
            {
                entry = new UnitOfWorkCacheEntry(uowObject);

                // Keyed by the object's Id; the lookup above guarantees the key is not yet
                // present.
                m_map.Add(uowObject.Id, entry);
            }

            return entry;
        }

        /// <summary>
        /// Lookup an object in the index map
        /// </summary>
        /// <param name="objectId">Id of object to lookup</param>
        /// <returns>index associated with the object</returns>
        internal IUnitOfWorkCacheEntry Lookup(int objectId)
        {
            IUnitOfWorkCacheEntry foundEntry;
            // TryGetValue leaves foundEntry null when the id is absent, so Lookup returns null
            // instead of throwing.
            m_map.TryGetValue(objectId, out foundEntry);
            return foundEntry;
        }

        /// <summary>
        /// Remove object from the index map
        /// </summary>
        /// <param name="objectId">Id of object to remove</param>
        /// Arguments are validated by the caller
        internal void Remove(int objectId)
        {
            // Removing an id that is not in the map is a no-op.
            m_map.Remove(objectId);
        }
        #endregion

        #region Internal properties

        /// <summary>
        /// The map itself
        /// </summary>
        /// <remarks>This is internal so that all methods of the enclosing UnitOfWork
        /// implementation can operate directly on the map.</remarks>
        internal Dictionary<int, IUnitOfWorkCacheEntry> TheMap
        {
            get
            {
                // Exposes the live dictionary, not a copy; changes made through it bypass the
                // duplicate check in Add.
                return m_map;
            }
        }
        #endregion

        private Dictionary<int, IUnitOfWorkCacheEntry> m_map;
    }
}
