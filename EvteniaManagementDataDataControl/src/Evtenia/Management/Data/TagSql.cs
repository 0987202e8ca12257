using System.Data.SqlClient;

namespace Evtenia.Management.Data
{
    /// <summary>
    /// The Microsoft(c) SQL Server Data Access object implementation used for working with Tag data.
    /// </summary>
    public sealed class TagSql : CrudPersister
    {
        /// <summary>
        /// Implements methods used to persist Tag metadata to/from the database.
        /// </summary>
        public TagSql()
        {
        }
    }
}
