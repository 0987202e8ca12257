/*
 * Rule data access: create, copy, delete, fetch by id, and list lightweight descriptions.
 */
using System.Collections.Generic;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.DataControl.Dali
{
	public interface IRuleDao 
	{
		IDBRule CreateRule();

		IDBRule CopyRule(IDBRule dbRule);

		void DeleteRule(IDBRule dbRule);

		IList<IDBRuleDescription> GetRuleDescriptions();

		IDBRule GetRule(int ruleId);
	}
}
