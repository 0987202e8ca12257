/*
 * Reads data source entries by name or in full. Each call opens a fresh DataSourceSql bound to
 * this DAO's connection context and turns the result rows into DTOs through the base class
 * helpers. TryGetByName builds on GetByName and reads its blank result as a miss.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Evtenia.Management.Dali;
using Evtenia.Management.Common.Dali;



namespace Evtenia.Management.Data.Common.Dali
{
    /// <summary>
    /// The DataSource DAO class.
    /// </summary>
    public class DataSourceDao : TDaoEx<IDataSourceEntryDto, DataSourceEntryDto, DataSourceSql, DataSourceDataDefinition>, IDataSourceDao
    { 
        #region Constructors   

        /// <summary>
        /// A constructor.
        /// </summary>
        /// <param name="sqlConnectionContext">The database acceess.</param>
        internal DataSourceDao(ISqlConnectionContext sqlConnectionContext)
            : base(sqlConnectionContext)
        {
        }

        #endregion Constructors
        public IDataSourceEntryDto GetByName(string dataSourceName)
        {
            DataSourceSql sql = new DataSourceSql();
            sql.SqlConnectionContext = this.SqlContext;
            DataTable dataTable = sql.FetchByName(dataSourceName);
            IDataSourceEntryDto dto = new DataSourceEntryDto();
            // When several rows come back, only the first becomes the result; with none, the
            // caller gets a new, unfilled DataSourceEntryDto rather than null.
            if (dataTable.Rows.Count > 0)
            {
                dto = ObjectFromDataRow(dataTable.Rows[0]);
            }
            return dto;
        }

        #region IDao Members (ie Public methods)
        public ReadOnlyCollection<IDataSourceEntryDto> GetAll()
        {
            DataSourceSql sql = new DataSourceSql();
            sql.SqlConnectionContext = this.SqlContext;
            DataTable table = sql.FetchAll();
            // The list is wrapped read-only, so callers cannot add or remove entries through it.
            return ObjectListFromTable(table).AsReadOnly();
        }

        /// <summary>
        /// False, with a null dto, when no entry has this name (GetByName gives a blank dto then).
        /// </summary>
        public bool TryGetByName(string dataSourceName, out IDataSourceEntryDto dto)
        {
            // Cleared first, so the out value is null on the exception path.
            dto = null;
            try
            {
                dto = GetByName(dataSourceName); 
            }
            catch (ObjectNotFoundException)
            {
                return false;
            }
            // Any Id of zero or less counts as not found, which is how a blank dto from GetByName
            // is told apart from a stored entry.
            if (dto != null && dto.Id <= 0)
            {
                dto = null;
            }
            return (dto != null);
        }
        #endregion
    }
}
