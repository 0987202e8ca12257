/*
 * Policy record joining the shared policy and DTO contracts with its rules.
 */
using System.Collections.Generic;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;

namespace Evtenia.Management.DataControl.Dali 
{	
	public interface IDBDataControlPolicy: IPolicyDto, IDto 
	{		
		IList<IDBRule> Rules { get; }		
	}
}
