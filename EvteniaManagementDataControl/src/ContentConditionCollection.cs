/*
 * Gives IContentConditionCollection a concrete CollectionImpl type, built either empty or from an
 * existing collection.
 */
using System.Collections.Generic;
using Evtenia.Management.Collections;

namespace Evtenia.Management.DataControl
{
    class ContentConditionCollection : CollectionImpl<IContentCondition>, IContentConditionCollection
    {
        public ContentConditionCollection() { }

        public ContentConditionCollection(ICollection<IContentCondition> collection) : base(collection) { }
    }
}
