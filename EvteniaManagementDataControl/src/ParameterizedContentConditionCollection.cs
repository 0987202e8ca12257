/*
 * Maps each content condition in a rule to an optional quantity and keeps a flag recording whether
 * the set has changed since it was built. Only a predefined condition with non-null ParameterInfo
 * carries a quantity; every other condition is stored with null, and both constructors, Add and
 * AddWithQuantity keep to this. Each mutating method sets the dirty flag, which owning rules read
 * and reset through their Dirty properties. Enumeration yields DictionaryEntry pairs with null
 * quantities shown as 0, and the copy constructor undoes this by re-checking each condition.
 */
using System.Collections;
using System.Collections.Generic;

namespace Evtenia.Management.DataControl
{
    class ParameterizedContentConditionCollection : IParameterizedContentConditionCollection
    {
        /// <summary>
        /// Key is the condition; value is its quantity, or null for a condition that takes none.
        /// </summary>
        private Dictionary<IContentCondition, int?> m_parameterizedContentConditions;
        private bool m_dirty;

        public ParameterizedContentConditionCollection()
        {
            m_parameterizedContentConditions = new Dictionary<IContentCondition, int?>();
        }

        public ParameterizedContentConditionCollection(IParameterizedContentConditionCollection collection)
        {
            m_parameterizedContentConditions = new Dictionary<IContentCondition, int?>();
            // The source's enumerator gives null quantities as 0, so the value alone cannot tell
            // whether a condition takes a quantity; for example, a plain condition enumerated as
            // (cc, 0) is stored back as (cc, null).
            foreach (DictionaryEntry entry in collection)
            {
                IContentCondition cc = (IContentCondition)entry.Key;

                // Enforce invariant that only parameterizable content conditions whose
                // ParameterInfo is non-null may have a non-null quantity.
                int? quantity;
                if ((cc is IPredefinedContentCondition) && 
                    ((IPredefinedContentCondition)cc).ParameterInfo != null)
                {
                    // Unboxing throws if a source enumerator yields a value that is not an int.
                    quantity = (int?)entry.Value;
                }
                else
                {
                    quantity = null;
                }
                m_parameterizedContentConditions.Add(
                    cc,
                    quantity
                );
            }
        }

        public bool Dirty
        {
            get
            {
                return m_dirty;
            }
            set
            {
                m_dirty = value;
            }
        }

        public int Count
        {
            get
            {
                return m_parameterizedContentConditions.Count;
            }
        }

        public void Add(IContentCondition contentConditionArg)
        {
            if (contentConditionArg == null)
            {
                throw new System.ArgumentNullException();
            }

            // If the content condition is parameterizable and has ParameterInfo,
            // then store a non-null quantity value of the default quantity. Else
            // store a null quantity value.
            int? quantity = null;
            IPredefinedContentCondition pcc = contentConditionArg as IPredefinedContentCondition;
            if ((pcc != null) && (pcc.ParameterInfo != null))
            {
                quantity = pcc.ParameterInfo.DefaultQuantityValue;
            }
            
            // Dictionary.Add throws ArgumentException if the condition is already present, before
            // the flag is set.
            m_parameterizedContentConditions.Add(contentConditionArg, quantity);
            m_dirty = true;
        }

        public void AddWithQuantity(IPredefinedContentCondition contentConditionArg, int quantityArg)
        {
            if (contentConditionArg == null)
            {
                throw new System.ArgumentNullException();
            }

            if (contentConditionArg.ParameterInfo == null)
            {
                throw new System.ArgumentException("content condition, " + contentConditionArg.Name + ", is not parameterizable");
            }

            // The quantity is stored as given, with no range check; a duplicate condition throws
            // before the flag is set.
            m_parameterizedContentConditions.Add(contentConditionArg, quantityArg);
            m_dirty = true;
        }

        public bool Contains(IContentCondition contentConditionArg)
        {
            // A null argument makes the dictionary throw ArgumentNullException.
            return m_parameterizedContentConditions.ContainsKey(contentConditionArg);
        }

        public IContentConditionCollection ContentConditions
        {
            get
            {
                return new ContentConditionCollection(m_parameterizedContentConditions.Keys);
            }
        }

        public bool Remove(IContentCondition contentConditionArg)
        {
            // The flag is set whether or not the condition was present.
            m_dirty = true;
            return m_parameterizedContentConditions.Remove(contentConditionArg);
        }

        public bool TryGetQuantity(IPredefinedContentCondition contentConditionArg, out int quantityArg)
        {
            int? value;
            // Returns false with quantity 0 both for an absent condition and for one stored with a
            // null quantity.
            if (m_parameterizedContentConditions.TryGetValue(contentConditionArg, out value) && (value != null))
            {
                quantityArg = (int)value;
                return true;
            }
            else
            {
                quantityArg = 0;
                return false;
            }
        }

        public bool TrySetQuantity(IPredefinedContentCondition contentConditionArg, int quantityArg)
        {
            // Refuses to add: only conditions already present and parameterizable can have their
            // quantity set.
            if (m_parameterizedContentConditions.ContainsKey(contentConditionArg) && (contentConditionArg.ParameterInfo != null))
            {
                m_parameterizedContentConditions[contentConditionArg] = quantityArg;
                m_dirty = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Clear()
        {
            m_dirty = true;
            m_parameterizedContentConditions.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<IContentCondition, int?> entry in m_parameterizedContentConditions)
            {
                // Order follows the dictionary's, which is not defined; a null quantity is yielded
                // as a boxed 0.
                yield return new DictionaryEntry(entry.Key, entry.Value ?? 0);
            }
        }
    }
}
