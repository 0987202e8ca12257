/*
 * Pairs a content condition with a quantity; rules map conditions to these.
 */
using Evtenia.Management.Dali;

namespace Evtenia.Management.DataControl.Dali 
{
    public interface IRuleCCLDto : IDto
    {
        int Quantity { get; set; }

        IDBContentCondition ContentControlList { get; }
    }
}
