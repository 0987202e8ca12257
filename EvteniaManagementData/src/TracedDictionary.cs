/*
 * Wraps a private Dictionary together with a TracedList supplied by the caller, mirroring every
 * value change into that list and raising a modified flag. The constructor pairs keys[i] with
 * list[i] and keeps the caller's list object itself, so the caller sees every later change to it.
 * Add, Remove, Clear and the indexer setter update the dictionary and the list together. Lookups,
 * counts and enumeration read only the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evtenia.Management;

namespace Evtenia.Management.Data
{
    /// <summary>
    ///   This Class is a traceable dictionary
    /// </summary>
    /// <remarks>
    ///   This dictionary keeps a traced list of its values in step with its entries and tracks
    /// modifications. It serves a support role for the database caching (Database Access Object keeps
    /// Dto objects cached for updating).
    /// </remarks>
    public class TracedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private IDictionary<TKey, TValue> m_dictionary;
        /// <summary>
        /// Shared with the caller, because the constructor stores the reference it was given rather
        /// than a new list.
        /// </summary>
        private TracedList<TValue> m_list;
        /// <summary>
        /// Stays false after construction even though entries were loaded. It is cleared only
        /// through ModifiedFlag.
        /// </summary>
        private bool m_modified;

        #region Construction
        /// <summary>
        /// This Constructs a caching dictionary
        /// </summary>
        public TracedDictionary(IList<TKey> keys, TracedList<TValue> list)
        {
            Utils.AssertNullParameter(list, "TracedDictionary : list");
            Utils.AssertNullParameter(keys, "TracedDictionary : keys");
            // With keys [a, b] and a list of three values, this logs the message and throws
            // ArgumentException before any entry is built.
            if (keys.Count != list.Count)
            {
                string message = "keys and list have different length";
                m_log.Error(message);
                ArgumentException exception = new ArgumentException(message);
                throw exception;
            }
            m_dictionary = new Dictionary<TKey, TValue>();
            for (int index = 0; index < keys.Count; index++)
            {
                // A duplicate key makes Dictionary.Add throw an ArgumentException partway through
                // the loop.
                m_dictionary.Add(keys[index], list[index]);
            }
            m_list = list;
        }
        #endregion


        #region IDictionary<TKey, TValue> Members

        /// <summary>
        /// Holds the modified flag for this list
        /// </summary>
        public bool ModifiedFlag
        {
            get { return m_modified; }
            set { m_modified = value; }
        }

        /// <summary>
        /// Adds the entry and appends its value to the traced list
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(TKey key, TValue value)
        {
            // The dictionary is updated first, so a duplicate key throws before the list is
            // touched and the two stay in step.
            m_dictionary.Add(key, value);
            m_list.Add(value);
            m_modified = true;
        }

        public bool ContainsKey(TKey key)
        {
            return m_dictionary.ContainsKey(key);
        }

        public ICollection<TKey> Keys
        {
            get { return m_dictionary.Keys; }
        }

        public bool Remove(TKey key)
        {
            TValue val;
            bool rm = false;
            // need to check existance here because we need the value to remove it from the list.
            if (m_dictionary.TryGetValue(key, out val))
            {
                rm = m_dictionary.Remove(key);
                if (rm)
                {
                    m_list.Remove(val);
                }
            }
            m_modified |= rm;
            return rm;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return m_dictionary.TryGetValue(key, out value);
        }

        public ICollection<TValue> Values
        {
            get { return m_dictionary.Values; }
        }

        public TValue this[TKey key]
        {
            get
            {
                return m_dictionary[key];
            }
            set
            {
                TValue oldvalue;
                if (m_dictionary.TryGetValue(key, out oldvalue))
                {
                    m_list.Remove(oldvalue);
                    m_list.Add(value);
                    m_dictionary[key] = value;
                    m_modified = true;
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            m_dictionary.Add(item);
            m_list.Add(item.Value);
            m_modified = true;
        }

        public void Clear()
        {
            // Clearing an empty dictionary leaves the modified flag as it was.
            if (m_dictionary.Count > 0)
            {
                m_dictionary.Clear();
                m_list.Clear();
                m_modified = true;
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return m_dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            m_dictionary.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return m_dictionary.Count; }
        }

        public bool IsReadOnly
        {
            // Reports the inner Dictionary's value, which is false.
            get { return m_dictionary.IsReadOnly; }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the entry only when both the key and the value match. Only then is the value
            // removed from the list.
            bool rm = m_dictionary.Remove(item);
            if (rm)
            {
                m_list.Remove(item.Value);
            }
            m_modified |= rm;
            return rm;
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Enumerates the dictionary rather than the traced list.
            return m_dictionary.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)m_dictionary).GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Used by the constructor to log the length mismatch before it throws.
        /// </summary>
        private static readonly log4net.ILog m_log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
