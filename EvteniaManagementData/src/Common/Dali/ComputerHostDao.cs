/*
 * Fetches a single computer host record by its RMS address through the generic CRUD base. The
 * query runs on a SQL helper bound to this DAO's connection context, and the row count decides the
 * outcome. No rows throws ObjectNotFoundException, and more than one throws
 * DuplicateDataException. Exactly one row becomes a dto through the base class and its
 * unit-of-work cache.
 */
using System.Data;
using System.Reflection;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;
using log4net;

namespace Evtenia.Management.Data.Common.Dali
{
    internal class ComputerHostDao : 
        TDaoEx<IComputerHostDto,
        ComputerHostDto,
        ComputerHostSql, 
        ComputerHostDataDefinition>,
        IComputerHostDao
    {
        #region Constructors
        internal ComputerHostDao(ISqlConnectionContext scc)
            : base(scc)
        {
        }

        #endregion

        #region Public Methods
        public IComputerHostDto FetchByRmsAddress(string rmsAddress)
        {
            ComputerHostSql aCompSql = new ComputerHostSql();
            aCompSql.SqlConnectionContext = SqlContext;
            DataTable tab = aCompSql.FetchByRmsAddress(rmsAddress);
            int count = tab.Rows.Count;
            if (count == 0)
            {
                string message = "ComputerHost by RMSAddress '" + rmsAddress + "' not found";
                m_log.Error(message);
                throw new ObjectNotFoundException(message);
            }
            // Two hosts stored with the same address make the lookup fail rather than return
            // either of them.
            if (count > 1)
            {
                string message = "Duplicate ComputerHosts for RMSAddress '" 
                    + rmsAddress + "' found";
                m_log.Error(message);
                throw new DuplicateDataException(message);
            }
            return ObjectFromDataRow(tab.Rows[0]);
        }
        #endregion

        #region Private Members
        private static readonly ILog m_log = 
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

    }
}
