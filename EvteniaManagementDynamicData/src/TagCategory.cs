/*
 * Tag category identified by id, whose values live in a dictionary keyed by tag value id. The
 * property returns that live dictionary so the assembler can fill it.
 */
using System.Collections.Generic;
using Evtenia.Management.DynamicData;

namespace Evtenia.Management.DynamicData
{
    internal class TagCategory : LocalisedEntity, ITagCategory
    {
        private readonly Dictionary<int,ITagValue> m_tagValues = new Dictionary<int,ITagValue>();
        
        public TagCategory(int id) : base(id)
        { }

        #region ITagCategory implementation

        public IDictionary<int, ITagValue> TagValues
        {
            get
            {
                return m_tagValues;
            }
        }

        #endregion
    }
}
