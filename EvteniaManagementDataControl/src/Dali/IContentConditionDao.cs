/*
 * Declares data access for content conditions: create, copy, delete, fetch one by id, and list
 * either the full conditions or their lighter descriptions.
 */
using System.Collections.Generic;

namespace Evtenia.Management.DataControl.Dali
{
	public interface IContentConditionDao
	{
		IDBContentCondition CreateContentCondition();

		IDBContentCondition CopyContentCondition(IDBContentCondition dbContentCondition);

		void DeleteContentCondition(IDBContentCondition dbContentCondition);

		/// <summary>
		/// Returns a DBContentCondition for a given contentConditionId
		/// </summary>
		IDBContentCondition GetContentCondition(int contentConditionId);

		/// <summary>
		/// Descriptions expose only name, comment and read-only flag, all get-only.
		/// </summary>
		IList<IDBContentConditionDescription> GetContentConditionDescriptions();

		IList<IDBContentCondition> GetContentConditions();
	}
}
