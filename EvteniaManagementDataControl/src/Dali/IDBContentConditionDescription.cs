/*
 * Get-only view of a content condition's name, comment and read-only flag.
 */
using Evtenia.Management.Dali;

namespace Evtenia.Management.DataControl.Dali 
{	
	public interface IDBContentConditionDescription: IDto 
	{		
		string Name { get; }
		string Comment { get; }
		bool ReadOnly { get; }
	}
}
