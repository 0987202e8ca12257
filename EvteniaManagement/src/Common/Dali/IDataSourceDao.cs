using System.Collections.ObjectModel;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
    /// <summary>
    /// Gives access to named data source entries, each holding a version and a data string.
    /// </summary>
    public interface IDataSourceDao : IDao<IDataSourceEntryDto>
    {
        /// <summary>
        /// Obtains the Datasource DTO with the specific name.
        /// </summary>
        /// <param name="dataSourceName">The name of the Data Source Entry to search for.</param>
        /// <returns>The DataSource DTO.</returns>
        IDataSourceEntryDto GetByName(string dataSourceName);

        /// <summary>
        /// Gets all.
        /// </summary>
        /// <returns></returns>
        ReadOnlyCollection<IDataSourceEntryDto> GetAll();

        /// <summary>
        /// Tries to get by name.
        /// </summary>
        /// <param name="dataSourceName">Name of the data source.</param>
        /// <param name="dto">The dto.</param>
        /// <returns></returns>
        bool TryGetByName(string dataSourceName, out IDataSourceEntryDto dto);

    }
}
