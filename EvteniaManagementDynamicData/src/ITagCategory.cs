/*
 * Tag category with an id and localised names that holds its tag values keyed by integer id.
 */
using System.Collections.Generic;
using Evtenia.Management.DynamicData;

namespace Evtenia.Management.DynamicData
{
    public interface ITagCategory : ILocalisedEntity
    {
        IDictionary<int, ITagValue> TagValues { get; }
    }
}
