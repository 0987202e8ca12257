using System.Data.SqlClient;
using Evtenia.Management.Data;

namespace Evtenia.Management.Data.DataControl
{
    /// <summary>
    /// The Microsoft(c) SQL Server Data Access Policy object for working with 
    /// <see cref="RuleCclDto"/> data.
    /// </summary>
    public class RuleCclSql : CrudPersister
    {
        /// <summary>
        /// Implements methods used to persist <see cref="RuleCclDto"/> data to/from the database.
        /// </summary>
        public RuleCclSql()
        {
        }
    }
}
