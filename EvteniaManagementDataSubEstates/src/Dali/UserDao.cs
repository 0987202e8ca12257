using Evtenia.Management.Dali;
using Evtenia.Management.SubEstates.Dali;

namespace Evtenia.Management.Data.SubEstates.Dali
{
    /// <summary>
    /// A Data Access Object type corresponding to the <see cref="IUserDto"/> type.
    /// </summary>
    internal class UserDao : TDaoEx<IUserDto, UserDto, UserSql, UserDataDefinition>, IUserDao
    {
        #region Constructors
        internal UserDao(ISqlConnectionContext scc) : base(scc) { }
        #endregion

        #region IUserDao Members

        /// <summary>
        /// Throws ObjectNotFoundException when no user has this name. A user that the unit of work
        /// already holds, also a new one not stored yet, is handed out again.
        /// </summary>
        public IUserDto FetchByName(string name)
        {
            if (SqlContext.UnitOfWorkCache != null)
            {
                foreach (IUnitOfWorkCacheEntry entry in SqlContext.UnitOfWorkCache.Lookup(DtoInterfaceType).Values)
                {
                    if (((IUserDto)entry.TheObject).Name == name)
                    {
                        return (IUserDto)entry.TheObject;
                    }
                }
            }

            UserSql sql = new UserSql();
            sql.SqlConnectionContext = this.SqlContext;
            return ObjectFromDataRow(sql.FetchByName(name));
        }

        #endregion
    }
}
