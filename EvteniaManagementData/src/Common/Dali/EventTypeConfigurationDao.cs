/*
 * Reads event type configuration rows and per-type dashboard figures through
 * EventTypeConfigurationSql, turning each returned DataTable row into an object. RegisterPersister
 * adds a persister factory for IEventTypeDashboardData to the shared SqlContext map when none is
 * there yet. DashboardDataGet reads its column map from that entry, so registration has to happen
 * before any dashboard read.
 */
using System.Collections.Generic;
using System.Data;

using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
  /// <summary>
  /// For fetching stuff from the database
  /// </summary>
  internal class EventTypeConfigurationDao : TDaoEx<IEventTypeConfigurationDto,EventTypeConfigurationDto,EventTypeConfigurationSql, EventTypeConfigurationDataDefinition>, IEventTypeConfigurationDao
  {
    /// <summary>
    /// .ctor
    /// </summary>
    /// <param name="scc">SqlConnectionContext</param>
    internal EventTypeConfigurationDao(ISqlConnectionContext scc) : base(scc)
    {
    }

    /// <see cref="Dao.RegisterPersister" />
    public override void RegisterPersister()
    {
      base.RegisterPersister();

      // A null entry is treated as not yet registered, so calling this again adds no second
      // factory.
      if (SqlContext.PersisterFactoryMap[typeof (IEventTypeDashboardData)] == null)
      {
        // Dashboard rows come from the same Sql class but use their own data definition for column
        // names.
        IPersisterFactory persiterFactory = new TPersisterFactory<EventTypeConfigurationSql,EventTypeDashboardDataDataDefinition>();
        SqlContext.PersisterFactoryMap.Add(typeof (IEventTypeDashboardData), persiterFactory);
      }
    }


    public List<IEventTypeConfigurationDto> FetchAll()
    {
      EventTypeConfigurationSql eventSql = new EventTypeConfigurationSql();
      eventSql.SqlConnectionContext = SqlContext;
      DataTable resultsTable = eventSql.FetchAll();

      List<IEventTypeConfigurationDto> list = new List<IEventTypeConfigurationDto>();
      // An empty result table yields an empty list.
      foreach (DataRow dr in resultsTable.Rows)
      {
        list.Add(ObjectFromDataRow(dr));
      }

      return list;
    }

    public List<IEventTypeDashboardData> DashboardDataGet()
    {
      EventTypeConfigurationSql eventSql = new EventTypeConfigurationSql();
      eventSql.SqlConnectionContext = SqlContext;
      DataTable resultsTable = eventSql.DashboardDataGet();

      List<IEventTypeDashboardData> daoList = new List<IEventTypeDashboardData>();

      // This lookup depends on the factory added in RegisterPersister; its column map tells
      // ReadFromDataRow which columns hold the event type, endpoint count and threshold.
      ICrudCommandMetadata metaData = SqlContext.PersisterFactoryMap[typeof (IEventTypeDashboardData)].CrudCommandMetadata;

      foreach (DataRow dr in resultsTable.Rows)
      {
        EventTypeDashboardData etConfig = new EventTypeDashboardData();
        etConfig.ReadFromDataRow(dr, metaData.MemberToColumnMap);
        daoList.Add(etConfig);

      }
      return daoList;
    }
  }
}
