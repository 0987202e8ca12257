using Evtenia.Management.Dali;

namespace Evtenia.Management.DataControl.Dali 
{
	/// <summary>
	/// Read-only summary of a rule, with no configuration or content conditions.
	/// </summary>
	public interface IDBRuleDescription : IDto 
	{	
		string Name { get; }
		string Comment { get; }
	
		/// <summary>
		/// File or Content rule
		/// </summary>
		int RuleType { get; }
		
		/// <summary>
		/// A rule can be applied to all policies
		/// </summary>
		bool ApplyToAllPolicies { get; }
	}
}
