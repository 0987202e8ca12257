/*
 * Generic DAO for rule–condition links; new links start from a condition.
 */
using Evtenia.Management.Dali;

namespace Evtenia.Management.DataControl.Dali 
{
	public interface IRuleCCLDao : IDao<IRuleCCLDto> 
	{
        IRuleCCLDto CreateNew(IDBContentCondition contentControlListDto);
	}
}
