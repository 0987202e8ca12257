using System;
using System.Data;

using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Data.Common.Dali
{
  /// <summary>
  /// data transfer object for EventTypeConfiguration
  /// </summary>
  public class EventTypeConfigurationDto: UnitOfWorkObject, IEventTypeConfigurationDto
  {
    #region Construction

    /// <summary>
    /// .ctor
    /// </summary>
    public EventTypeConfigurationDto()
    {

    }

    #endregion

    #region IEventTypeConfigurationDto interface members

    /// <summary>
    /// The type of the event
    /// </summary>
    public int EventType
    {
      get { return this.m_eventType; }
      set { this.m_eventType = value; }
    }

    /// <summary>
    /// The number of events in the m_eventType category to allow 
    /// from any one endpoint per hour.
    /// </summary>
    public int Threshold
    {
      get { return this.m_threshold; }
      set { this.m_threshold = value; }
    }

    #endregion

    #region FileObject interface members

    /// <summary>
    /// See base class <see cref="UnitOfWorkObject.IDtoType" />
    /// </summary>
    public override Type IDtoType
    {
      get { return typeof(IEventTypeConfigurationDto); }
    }

    #endregion

    #region FileObject Methods

    /// <summary>
    /// See base class <see cref="FileObject.SaveToDataRow" />
    /// </summary>
    public override void SaveToDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
    {
      base.SaveToDataRow(dr, nameMap);

      // The subestate id comes from the connection context on every save, not from a field, so
      // each row is tagged with the current context's subestate.
      dr[nameMap.FindColumnName("SubestateID")] = this.SqlContext.DatabaseAccessConfiguration.SubestateId;
      dr[nameMap.FindColumnName("m_eventType")] = this.m_eventType;
      dr[nameMap.FindColumnName("m_threshold")] = this.m_threshold;
    }

    /// <summary>
    /// <see cref="FileObject.ReadFromDataRow"/>
    /// </summary>
    public override void ReadFromDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
    {
      base.ReadFromDataRow(dr, nameMap);

      this.m_eventType = Utils.ObjToInt(dr[nameMap.FindColumnName("m_eventType")]);
      this.m_threshold = Utils.ObjToInt(dr[nameMap.FindColumnName("m_threshold")]);
    }
    #endregion

    #region Object overrides

    /// <see cref="Object.Equals" />
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      EventTypeConfigurationDto other = obj as EventTypeConfigurationDto;
      if (other == null)
      {
        return false;
      }

      // Only the event type and threshold take part in equality; base-class state is ignored, and
      // a subclass instance can compare equal.
      return other.EventType == this.EventType &&
             other.Threshold == this.Threshold;
    }

    /// <see cref="Object.GetHashCode" />
    public override int GetHashCode()
    {
      // XOR of the two ints: type 3 with threshold 5 and type 5 with threshold 3 both give 6, so
      // swapped values collide.
      return m_eventType.GetHashCode() ^
             m_threshold.GetHashCode();
    }

    #endregion

    private int m_eventType;
    private int m_threshold;
  }

  /// <summary>
  /// Read-only view of one event type's threshold and how many endpoints exceed it; it is filled
  /// only through ReadFromDataRow.
  /// </summary>
  public class EventTypeDashboardData : IEventTypeDashboardData
  {
    #region IEventTypeDashboardData Members

    /// <summary>
    /// The event type. 
    /// </summary>
    public int EventType
    {
      get { return m_eventType; }
    }

    /// <summary>
    /// The number of endpoints that are over the threshold.
    /// </summary>
    public int NumberOfEndpointsOver
    {
      get { return m_numberOfEndpointsOver; }
    }

    /// <summary>
    /// The per endpoint threshold (per Hour).
    /// </summary>
    public int Threshold
    {
      get { return m_threshold; }
    }

    /// <summary>
    /// Reads the dashboard data from a data row.
    /// </summary>
    internal void ReadFromDataRow(System.Data.DataRow dr, IMemberToColumnMap nameMap)
    {
      m_eventType               = Utils.ObjToInt(dr[nameMap.FindColumnName("m_eventType")]);
      m_numberOfEndpointsOver   = Utils.ObjToInt(dr[nameMap.FindColumnName("m_numberOfEndpointsOver")]);
      m_threshold               = Utils.ObjToInt(dr[nameMap.FindColumnName("m_threshold")]);

    }
    #endregion

    #region Object overrides

    /// <see cref="Object.Equals" />
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      // Any IEventTypeDashboardData implementation can compare equal, not only this class.
      IEventTypeDashboardData other = obj as IEventTypeDashboardData;

      if (other == null)
      {
        return false;
      }

      return other.EventType               == this.EventType &&
             other.NumberOfEndpointsOver   == this.NumberOfEndpointsOver &&
             other.Threshold               == this.Threshold;
    }

    /// <see cref="Object.GetHashCode" />
    public override int GetHashCode()
    {
      // XOR of three ints collides whenever values are permuted, for example 1,2,3 and 3,2,1.
      return m_eventType.GetHashCode() ^
             m_numberOfEndpointsOver.GetHashCode() ^ 
             m_threshold.GetHashCode();
    }

    #endregion

    private int m_eventType;
    private int m_numberOfEndpointsOver;
    private int m_threshold;
  }
}
