using Evtenia.Management.Dali;
using Evtenia.Management.SubEstates.Dali;

namespace Evtenia.Management.Data.SubEstates.Dali
{
    /// <summary>
    /// A Data Access Object type corresponding to the <see cref="IGroupDto"/> type.
    /// </summary>
    internal class GroupDao : TDaoEx<IGroupDto, GroupDto, GroupSql, GroupDataDefinition>, IGroupDao
    {
        #region Constructors
        internal GroupDao(ISqlConnectionContext scc) : base(scc) { }
        #endregion

        #region IGroupDao Members

        /// <summary>
        /// Throws ObjectNotFoundException when no group has this tag.
        /// </summary>
        public IGroupDto FetchByIdentityTag(string groupIdentityTag)
        {
            GroupSql sql = new GroupSql();
            sql.SqlConnectionContext = this.SqlContext;
            return ObjectFromDataRow(sql.FetchByExternalTag(groupIdentityTag));
        }

        /// <summary>
        /// The external tag of the system group.
        /// </summary>
        public string GetSystemIdentifier()
        {
            GroupSql sql = new GroupSql();
            sql.SqlConnectionContext = this.SqlContext;
            return Utils.ObjToString(sql.FetchSystemIdentifier()[0]);
        }

        #endregion
    }
}
