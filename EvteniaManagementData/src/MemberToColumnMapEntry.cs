using System;
using System.Data;

namespace Evtenia.Management.Data
{
  /// <summary>
  /// This class defines the mapping between a class member
  /// (inside an encompassing class) and a columm in a relational database.
  /// </summary>
  public class MemberToColumnMapEntry
  {
    #region Constructors
    /// <summary>
    /// Constructor with variable-length type.()
    /// </summary>
    /// <param name="maxSize">Actual database size</param>
    public MemberToColumnMapEntry(string memberName, string columnName, Type dataType, SqlDbType sqlType, int maxSize)
    {
      m_memberName = memberName;
      m_columnName = columnName;
      m_dataType = dataType;
      m_sqlType = sqlType;
      // Zero is the value passed by the fixed-length constructor, meaning no size is given.
      m_maxSize = maxSize;
      // Every entry starts as an input parameter; output or bidirectional use must be set
      // afterwards through Direction.
      m_direction = ParameterDirection.Input;
    }

    /// <summary>
    /// Constructor with fixed length type (limited number of fixed length types)
    /// </summary>
    public MemberToColumnMapEntry(string memberName, string columnName, Type dataType, SqlDbType sqlType)
      : this(memberName, columnName, dataType, sqlType, 0)
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Name of member inside encompassing class
    /// </summary>
    public string MemberName
    {
      get { return m_memberName; }
    }

    /// <summary>
    /// Name of column in relational database
    /// </summary>
    public string ColumnName
    {
      get { return m_columnName; }
    }

    /// <summary>
    /// .Net datatype for member. The DAO data adaption method may use this to convert objects to/from the target type
    /// </summary>
    public Type DataType
    {
      // May be used to convert values to and from this type when adapting data.
      get { return m_dataType; }
    }

    /// <summary>
    /// SQL datatype for member
    /// </summary>
    public SqlDbType SqlType
    {
      get { return m_sqlType; }
    }

    /// <summary>
    /// Database size specification
    /// This property is optinal and is used for very large object columns or
    /// all variable length columns.
    /// </summary>
    public int MaxSize
    {
      get { return m_maxSize; }
    }

    /// <summary>
    /// Specifies if member maps an input, output or bi-directional parameter
    /// </summary>
    public ParameterDirection Direction
    {
      get { return m_direction; }
      // Mutable after construction, unlike the other properties, so the same entry can be switched
      // to output or bidirectional.
      set { m_direction = value; }
    }
    #endregion
    #region Fields
    // member fields
    private string m_memberName;
    private string m_columnName;
    private Type m_dataType;
    private int m_maxSize;
    private SqlDbType m_sqlType;
    private ParameterDirection m_direction;
    #endregion
  }
}
