using Evtenia.Management.Collections;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Collection of rule descriptions.
    /// </summary>
    internal class RuleDescriptionCollection :
        CollectionImpl<IRuleDescription>, IRuleDescriptionCollection
    {
    }
}
