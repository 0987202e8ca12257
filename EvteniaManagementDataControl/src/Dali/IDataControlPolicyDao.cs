/*
 * Extends the generic DAO contract for policies with create, copy, delete, lookup by id, a
 * policy-name dictionary, and reading or setting the default policy id.
 */
using System.Collections.Generic;
using Evtenia.Management.Dali;

namespace Evtenia.Management.DataControl.Dali
{
	public interface IDataControlPolicyDao : IDao<IDBDataControlPolicy>
	{
		IDBDataControlPolicy CreatePolicy();

		IDBDataControlPolicy CopyPolicy(IDBDataControlPolicy source);

		void DeletePolicy(IDBDataControlPolicy dbPolicy);

		IDBDataControlPolicy GetPolicy(int policyId);

		IDictionary<string, int> GetPolicyNames();

        int GetDefaultPolicyId();

        void SetDefaultPolicyId(int policyId);
	}
}
