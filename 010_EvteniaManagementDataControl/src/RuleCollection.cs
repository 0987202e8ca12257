using Evtenia.Management.Collections;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Collection of rules.
    /// </summary>
    internal class RuleCollection :
        CollectionImpl<IRule>, IRuleCollection
    {
    }
}
