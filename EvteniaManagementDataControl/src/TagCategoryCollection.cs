/*
 * Keeps tag categories in a dictionary keyed by integer id. The non-generic enumerator yields
 * DictionaryEntry pairs, so callers cast Key to int and Value to ITagCategory.
 */
using System.Collections;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Implementation of read-only tag category collection.
    /// </summary>
    internal class TagCategoryCollection : ITagCategoryCollection
    {
        private System.Collections.Generic.Dictionary<int, ITagCategory> m_tagCategories;

        public TagCategoryCollection()
        {
            m_tagCategories = new System.Collections.Generic.Dictionary<int, ITagCategory>();
        }

        public int Count
        {
            get { return m_tagCategories.Count; }
        }

        public void Add(int tagCategoryIdentityArg, ITagCategory tagCategoryArg)
        {
            // Dictionary.Add throws ArgumentException when the id is already present.
            m_tagCategories.Add(tagCategoryIdentityArg, tagCategoryArg);
        }

        public bool Contains(int tagCategoryIdentityArg)
        {
            return m_tagCategories.ContainsKey(tagCategoryIdentityArg);
        }

        public bool Remove(int tagCategoryIdentityArg)
        {
            // Returns false when the id is absent.
            return m_tagCategories.Remove(tagCategoryIdentityArg);
        }

        public bool TryGetTagCategory(int tagCategoryIdentityArg, out ITagCategory tagCategoryArg)
        {
            // On a miss it returns false, and the out value is null.
            return m_tagCategories.TryGetValue(tagCategoryIdentityArg, out tagCategoryArg);
        }

        public void Clear()
        {
            m_tagCategories.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            // Enumeration is deferred. Changing the dictionary while iterating throws
            // InvalidOperationException.
            foreach (var kvp in m_tagCategories)
            {
                yield return new DictionaryEntry(kvp.Key, kvp.Value);
            }
        }
    }
}
