/*
 * Keeps tag values in a dictionary keyed by integer id, and can copy another ITagValueCollection.
 * Identities returns the keys as an int array, and enumeration yields DictionaryEntry pairs, which
 * is the shape the copy constructor reads back.
 */
using System;
using System.Collections;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Implementation of read-only tag value collection.
    /// </summary>
    internal class TagValueCollection : ITagValueCollection
    {
        private System.Collections.Generic.Dictionary<int, ITagValue> m_tagValues;

        public TagValueCollection()
        {
            m_tagValues = new System.Collections.Generic.Dictionary<int, ITagValue>();
        }

        public TagValueCollection(ITagValueCollection tagValues)
        {
            m_tagValues = new System.Collections.Generic.Dictionary<int, ITagValue>();
            // Each entry's key is cast to int and its value to ITagValue, so other types raise
            // InvalidCastException and duplicate keys raise ArgumentException. The ITagValue
            // objects are shared; only the dictionary is new.
            foreach (DictionaryEntry de in tagValues)
            {
                m_tagValues.Add((int)de.Key, (ITagValue)de.Value);
            }
        }

        public int Count
        {
            get { return m_tagValues.Count; }
        }

        public ICollection Identities
        {
            get
            {
                // A fresh array is filled on every read, so changing it does not touch the
                // collection.
                int[] keys = new int[m_tagValues.Keys.Count];
                m_tagValues.Keys.CopyTo(keys, 0);
                return keys;
            }
        }

        public void Add(int tagValueIdentityArg, ITagValue tagValueArg)
        {
            // Dictionary.Add throws ArgumentException for an id that is already present.
            m_tagValues.Add(tagValueIdentityArg, tagValueArg);
        }

        public bool Contains(int tagValueIdentityArg)
        {
            return m_tagValues.ContainsKey(tagValueIdentityArg);
        }

        public bool Remove(int tagValueIdentityArg)
        {
            return m_tagValues.Remove(tagValueIdentityArg);
        }

        public bool TryGetTagValue(int tagValueIdentityArg, out ITagValue tagValueArg)
        {
            // On a miss it returns false, and the out value is null.
            return m_tagValues.TryGetValue(tagValueIdentityArg, out tagValueArg);
        }

        public void Clear()
        {
            m_tagValues.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var kvp in m_tagValues)
            {
                yield return new DictionaryEntry(kvp.Key, kvp.Value);
            }
        }
    }
}
