using System.Collections.Generic;
using Evtenia.Management.Dali;

namespace Evtenia.Management.DataControl.Dali 
{
	/// <summary>
	/// Persisted rule; RuleType holds the rule kind as an int.
	/// </summary>
	public interface IDBRule : IDto 
	{	
		/// <summary>
		/// Names of policies that use this rule, mapped to an int per name.
		/// </summary>
		IDictionary<string, int> GetPolicyNames();
		string GUID { get; set; }
		string Name { get; set; }
		string Comment { get; set; }
		int RuleType { get; set; }
		string Configuration { get; set; }
		
		/// <summary>
		/// A rule can be applied to all policies
		/// </summary>
		bool ApplyToAllPolicies { get; set; }
		
		/// <summary>
		/// Content conditions with optional quantity
		/// </summary>
		IList<IDBContentCondition> ContentConditions { get; }

        /// <summary>
        /// Maps each content condition of this rule to its link record, which carries the quantity.
        /// </summary>
        IDictionary<IDBContentCondition, IRuleCCLDto> ContentConditions2 { get; }
	}
}
