/*
 * A traced list of DTOs that records a relation for the unit of work: the container id and first
 * DTO type identify the owner, which also serves as the persister key, and T2 is the element type.
 * GetObjectIdList reports the ids of items not flagged deleted, and NotifySynchronised removes the
 * flagged items and clears the modified flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    // Internally, we just implement the collection using TracedList<T2>, and, when it comes to
    // 'NotifySynchronised', we iterate over the individual items and see if they have the
    // 'deleted' flag set. 
    class UnitOfWorkList1<T2> : TracedList<T2>, IUnitOfWorkList
        where T2 : IDto
    {
        private int m_containerId;
        private Type m_dtoType1;
        
        public UnitOfWorkList1(int containerId, Type dtoType1)
        {
            m_containerId = containerId;
            m_dtoType1 = dtoType1;
        }

        public int ContainerId
        {
            get { return m_containerId; }
        }

        public Type IDtoType1
        {
            get { return m_dtoType1; }
        }

        public Type IDtoType2
        {
            get { return typeof(T2); }
        }

        public Type PersisterKey
        {
            get { return m_dtoType1; }
        }

        public ReadOnlyCollection<int> GetObjectIdList()
        {
            List<int> list = new List<int>();

            foreach (T2 dto in this)
            {
                if (!dto.DeletedFlag)
                {
                    list.Add(dto.Id);
                }
            }

            // A read-only wrapper over a new list; e.g. items with ids 4, 7 (deleted) and 9 give
            // [4, 9].
            return list.AsReadOnly();
        }

        public void NotifySynchronised()
        {
            // Copied to an array first, because removing from the list while enumerating it would
            // invalidate the enumerator.
            T2[] array = new T2[Count];
            this.CopyTo(array, 0);
            foreach (T2 dto in array)
            {
                if (dto.DeletedFlag)
                {
                    Remove(dto);
                }
            }

            // Cleared after the removals, so the list counts as unmodified once synchronised.
            ModifiedFlag = false;
        }
    }
}
