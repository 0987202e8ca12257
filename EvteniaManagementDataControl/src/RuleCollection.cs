using Evtenia.Management.Collections;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Collection of rules; the second constructor copies the given collection.
    /// </summary>
    internal class RuleCollection :
        CollectionImpl<IRule>, IRuleCollection
    {
        public RuleCollection()
            : base()
        {
        }

        public RuleCollection(IRuleCollection collection)
            : base(collection)
        {
        }
    }
}
