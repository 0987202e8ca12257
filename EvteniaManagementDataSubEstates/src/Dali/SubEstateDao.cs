/*
 * Loads sub-estates in bulk for the ISubEstateDao interface. Each fetch creates a new
 * SubEstateSql, points it at this DAO's connection context and runs a stored-procedure query. The
 * base class then maps the rows of the returned table to DTOs, which are handed back as a
 * read-only list.
 */
using System.Collections.ObjectModel;
using Evtenia.Management.Dali;
using Evtenia.Management.SubEstates.Dali;

namespace Evtenia.Management.Data.SubEstates.Dali
{
    /// <summary>
    /// A Data Access Object type corresponding to the <see cref="ISubEstateDto"/> type.
    /// </summary>
    internal class SubEstateDao : TDaoEx<ISubEstateDto, SubEstateDto, SubEstateSql, SubEstateDataDefinition>, ISubEstateDao
    {
        #region Constructors
        internal SubEstateDao(ISqlConnectionContext scc) : base(scc) { }
        #endregion

        #region ISubEstateDao Members

        public ReadOnlyCollection<ISubEstateDto> FetchAll()
        {
            SubEstateSql sql = new SubEstateSql();
            // The context has to be assigned before the fetch call so that the query runs on the
            // same connection context as this DAO.
            sql.SqlConnectionContext = this.SqlContext;
            return ObjectListFromTable(sql.FetchAll()).AsReadOnly();
        }

        public ReadOnlyCollection<ISubEstateDto> FetchByGroup(string groupIdentityTag)
        {
            SubEstateSql sql = new SubEstateSql();
            sql.SqlConnectionContext = this.SqlContext;
            return ObjectListFromTable(sql.FetchByGroup(groupIdentityTag)).AsReadOnly();
        }

        #endregion
    }
}
