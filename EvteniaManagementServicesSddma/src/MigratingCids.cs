using System;
using System.Collections.Generic;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Services.Sddma
{
	/// <summary>
	/// The master 9x cid collection with its own query semantics...
	/// </summary>
	internal sealed class MigratingCids : List<MigratingCid>
	{
		/// <summary>
		/// All the criteria must hold. With no criteria every cid is returned, and the predicates
		/// stop at the first one that fails.
		/// </summary>
		public List<MigratingCid> GetCids(params Predicate<MigratingCid>[] criteria)
		{
			return FindAll(delegate(MigratingCid cid) {
				foreach(Predicate<MigratingCid> predicate in criteria)
				{
					if(!predicate(cid))
						return false;
				}
				return true;
			});
		}
	}
}
