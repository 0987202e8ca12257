using System.Collections;
using System.Collections.Generic;
using System.Data;
using Evtenia.Management.Dali;
using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
    /// <summary>
    /// Data Access class for the Error Dto. No insert, update, or delete methods exist because these
    /// values are only read for the UI.
    /// </summary>
    internal class ErrorDao : TDaoEx<IErrorDto, ErrorDto, ErrorSql, ErrorDataDefinition>, IErrorDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="scc">Sql connection context.</param>
        internal ErrorDao(ISqlConnectionContext scc)
            : base(scc)
        {
        }

        /// <summary>
        /// Acknowledges all errors for the given computer id and source. The acknowledged flag will be set to true for all the errors that match.
        /// </summary>
        /// <param name="computerId">The computer id of the errors to acknowledge.</param>
        /// <param name="source">The source of the errors to acknowledge.</param>
        public void AcknowledgeAllForComputerAndSource(int computerId, string source)
        {
            // Each call builds a fresh ErrorSql bound to this DAO's connection context, so it runs
            // in that context's connection and transaction.
            ErrorSql sql = new ErrorSql();
            sql.SqlConnectionContext = this.SqlContext;
            // Marks every matching error as acknowledged in one call; with no matches nothing
            // changes.
            sql.AcknowledgeAllForComputerAndSource(computerId, source);
        }

        /// <summary>
        /// Acknowledges all errors for the given computer id, source and EntityInfo. 
        /// The acknowledged flag will be set to true for all the errors that match.
        /// </summary>
        /// <param name="computerId">The computer id of the errors to acknowledge.</param>
        /// <param name="source">The source of the errors to acknowledge.</param>
        /// <param name="entityInfo">The entity info of the errors to acknowledge.</param>
        public void AcknowledgeAllForComputerAndSourceAndEntityInfo(int computerId, string source, string entityInfo)
        {
            ErrorSql sql = new ErrorSql();
            sql.SqlConnectionContext = this.SqlContext;
            // Narrower than the computer-and-source version: only errors whose entity info also
            // matches are acknowledged.
            sql.AcknowledgeAllForComputerAndSourceAndEntityInfo(computerId, source, entityInfo);
        }

        /// <summary>
        /// Returns list of errors by computer list and source
        /// </summary>
        /// <param name="computerIdList">The computer id list of the errors to return.</param>
        /// <param name="source">The source of the errors to return.</param>
        /// <returns>The list of errors by computer list and source.</returns>
        public List<IErrorDto> FetchLatestErrors(IList<int> computerIdList, string source)
        {
            ErrorSql sql = new ErrorSql();
            sql.SqlConnectionContext = this.SqlContext;
            // Ids are joined into one comma-separated string before the query, e.g. 4, 7, 9
            // becomes "4,7,9"; an empty list gives an empty string.
            DataTable table = sql.FetchLatestErrors(Utils.IdList2CommaSeparatedList(computerIdList), source);
            // The list is returned as built, not read-only, unlike DataSourceDao.GetAll.
            return ObjectListFromTable(table);
        }
    }
}
