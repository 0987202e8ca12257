/*
 * Gives one accessor for each data-access object (content conditions, policies, rules,
 * rule–condition links) plus the persistence session.
 */
using Evtenia.Management.DataControl.Dali;
using Evtenia.Management.Dali;

namespace  Evtenia.Management.DataControl.Dali
{
	public interface IDaoFactory
	{		
        IContentConditionDao ContentConditionDao { get; }
        IDataControlPolicyDao DataControlPolicyDao { get; }
        IRuleDao RuleDao { get; }
        IRuleCCLDao RuleCCLDao { get; }

        IPersistSession PersistSession { get; }
	}
}
