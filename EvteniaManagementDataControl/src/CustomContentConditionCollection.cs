/*
 * Gives ICustomContentConditionCollection a concrete CollectionImpl type, built either empty or
 * from another custom condition collection.
 */
using Evtenia.Management.Collections;

namespace Evtenia.Management.DataControl
{
    class CustomContentConditionCollection : CollectionImpl<ICustomContentCondition>, ICustomContentConditionCollection
    {
        public CustomContentConditionCollection() { }

        public CustomContentConditionCollection(ICustomContentConditionCollection collection) : base(collection) { }
    }
}
