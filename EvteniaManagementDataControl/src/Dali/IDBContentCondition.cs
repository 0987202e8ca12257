using System.Collections.Generic;
using Evtenia.Management.Dali;

namespace Evtenia.Management.DataControl.Dali 
{	
	/// <summary>
	/// Persisted content condition; Name must stay unique among content conditions.
	/// </summary>
	public interface IDBContentCondition: IDto 
	{		
		/// <summary>
		/// Must be unique.
		/// </summary>
		string Name { get; set; }
		string Comment { get; set; }
		/// <summary>
		/// A read-only content condition cannot be changed by any admin.
		/// </summary>
		bool ReadOnly { get; set; }
		string Configuration { get; set; }

		/// <summary>
		/// Names of rules that use this condition, mapped to an int per name.
		/// </summary>
		IDictionary<string, int> GetRuleNames();
		IDictionary<string, int> GetPolicyNames();
	}
}
