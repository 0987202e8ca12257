/*
 * Wraps a generic List<T>, passes every IList<T> call straight to it, and records in ModifiedFlag
 * whether the contents were changed. Insert, RemoveAt, the indexer setter and Add always raise the
 * flag. Clear and Remove raise it only when they actually change the list, and read operations
 * never touch it. Nothing here clears the flag; callers reset it through the ModifiedFlag setter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Data
{
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public class TracedList<T> : IList<T>
    {
        private List<T> m_list;
        /// <summary>
        /// Once true, stays true until a caller sets ModifiedFlag to false.
        /// </summary>
        private bool    m_modified;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// 
        public TracedList() {
            m_list = new List<T>();
        }

        /// <summary>
        /// Get or set the modified flag.
        /// </summary>
        /// 
        public bool ModifiedFlag
        {
            get {return m_modified;}
            set {m_modified = value;}
        }

        public int IndexOf(T item) {
            return m_list.IndexOf(item);
        }

        public void Insert(int index, T item) {
            m_list.Insert(index, item);
            m_modified = true;
        }

        public void RemoveAt(int index) {
            m_list.RemoveAt(index);
            m_modified = true;
        }

        public T this[int index] {
            get {
                return m_list[index];
            }
            set {
                // The flag is raised even if the new value equals the old one, so list[0] =
                // list[0] counts as a change.
                m_list[index] = value;
                m_modified    = true;
            }
        }

        public void Add(T item) {
            m_list.Add(item);
            m_modified = true;
        }

        public void Clear() {
            // Clearing an empty list leaves the flag unchanged.
            if (m_list.Count > 0)
            {
                m_list.Clear();
                m_modified = true;
            }
        }

        public bool Contains(T item) {
            return m_list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex) {
            m_list.CopyTo(array, arrayIndex);
        }

        public int Count {
            get {return m_list.Count;}
        }

        public bool IsReadOnly {
            get {return ((ICollection<T>)m_list).IsReadOnly;}
        }

        public bool Remove(T item) {
            // Removing an absent item returns false and leaves the flag unchanged.
            if (m_list.Remove(item))
            {
                m_modified = true;
            return true;
            }
            return false;
        }

        public IEnumerator<T> GetEnumerator() {
            // Returns the inner list's enumerator, so changing the list while enumerating throws
            // just as List<T> does.
            return m_list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return m_list.GetEnumerator();
        }
    }
}
