using System;
using Evtenia.Management.DataControl.Dali;

namespace Evtenia.Management.Data.DataControl.Dali
{
    /// <summary>
    /// A Data Access Object type corresponding to the <see cref="ITagDto"/> type.
    /// </summary>
    internal class TagDao : TDaoEx<ITagDto, TagDto, TagSql, TagDataDefinition>, ITagDao
    {
        // The Dao objects can also be instantiated using the SqlContext resource management framework.
        internal TagDao(ISqlConnectionContext scc) : base(scc) { }

    }
}
