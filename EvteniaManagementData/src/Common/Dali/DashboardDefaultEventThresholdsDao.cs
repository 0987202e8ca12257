/*
 * Reads default dashboard event thresholds, either the single row for one event type or all rows.
 * Both paths query through a fresh SQL helper bound to this DAO's connection context.
 * FetchByEventType insists on exactly one row and builds its dto through the base class. FetchAll
 * builds each dto itself from the column map registered for the interface type.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using log4net;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
         "Microsoft.Globalization",
         "CA1303:Do not pass literals as localized parameters")]
    internal class DashboardDefaultEventThresholdsDao : TDaoEx<IDashboardDefaultEventThresholdsDto, DashboardDefaultEventThresholdsDto,
        DashboardDefaultEventThresholdsSql, DashboardDefaultEventThresholdsDataDefinition>,
        IDashboardDefaultEventThresholdsDao
    {
        #region Constructor
        internal DashboardDefaultEventThresholdsDao(ISqlConnectionContext scc)
            : base(scc)
        {
        }

        #endregion

        #region Public Methods

        public IDashboardDefaultEventThresholdsDto FetchByEventType(Management.EventType eventType)
        {
            DashboardDefaultEventThresholdsSql sql = new DashboardDefaultEventThresholdsSql();
            sql.SqlConnectionContext = SqlContext;
            DataTable tab = sql.FetchByEventType(eventType);
            int count = tab.Rows.Count;
            // Zero rows throws ObjectNotFoundException and two or more throw
            // DuplicateDataException, so a caller gets a dto only when the event type has exactly
            // one default row.
            if (count == 0)
            {
                string message = "Default event-treshold for event type " + eventType.ToString() + " not found";
                m_log.Error(message);
                throw new ObjectNotFoundException(message);
            }
            if (count > 1)
            {
                string message = "Multiple event-threshold default-values found for event type " + eventType.ToString();
                m_log.Error(message);
                throw new DuplicateDataException(message);
            }
            return ObjectFromDataRow(tab.Rows[0]);
        }

        public List<IDashboardDefaultEventThresholdsDto> FetchAll()
        {
            DashboardDefaultEventThresholdsSql sql = new DashboardDefaultEventThresholdsSql();
            sql.SqlConnectionContext = SqlContext;
            DataTable tab = sql.FetchAll();

            List<IDashboardDefaultEventThresholdsDto> returnList = new List<IDashboardDefaultEventThresholdsDto>();

            // The column map comes from the persister factory registered for the interface type,
            // which the SqlContext assignment in the constructor puts in place. Unlike
            // ObjectFromDataRow, the dtos here are created with new, so they get no Dao or
            // SqlContext and are not added to the unit-of-work cache.
            ICrudCommandMetadata metaData =
                SqlContext.PersisterFactoryMap[typeof(IDashboardDefaultEventThresholdsDto)].CrudCommandMetadata;
            foreach (DataRow row in tab.Rows)
            {
                DashboardDefaultEventThresholdsDto dto = new DashboardDefaultEventThresholdsDto();
                dto.ReadFromDataRow(row, metaData.MemberToColumnMap);
                returnList.Add(dto);
            }
            // An empty table yields an empty list rather than an exception.
            return returnList;
        }
        #endregion

        #region Private Members
        private static readonly ILog m_log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

    }
}
