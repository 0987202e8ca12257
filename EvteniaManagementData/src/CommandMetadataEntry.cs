namespace Evtenia.Management.Data
{
  /// <summary>
  /// This class defines a mapping from a named command to a Map of the command input parameters.
  /// </summary>
  public class CommandMetadataEntry
  {
    #region Constructor
    /// <summary>
    /// Constructor having a command metadata map for the input parameters but no row set map.
    /// </summary>
    public CommandMetadataEntry(string commandName, IMemberToColumnMap parameterListMap)
      : this(commandName, parameterListMap, null)
    {
    }

    /// <summary>
    /// Constructor with command metadata map with a row set metadata object and another map for output parameters
    /// </summary>
    public CommandMetadataEntry(string commandName, IMemberToColumnMap parameterListMap, IMemberToColumnMap rowsetMap)
    {
      m_commandName = commandName;
      // Held by reference; later changes to the map object are visible through ParameterListMap.
      m_parameterListMap = parameterListMap;
      // May be null when the command has no row set; the two-argument constructor passes null
      // here.
      m_rowsetMap = rowsetMap;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Stored procedure name
    /// </summary>
    public string CommandName
    {
      get { return m_commandName; }
    }

    /// <summary>
    /// Meta data for the input parameter list
    /// </summary>
    public IMemberToColumnMap ParameterListMap
    {
      get { return m_parameterListMap; }
    }

    /// <summary>
    /// Meta data for the output parameter list
    /// </summary>
    public IMemberToColumnMap RowsetMap
    {
      get { return m_rowsetMap; }
    }
    #endregion

    private string m_commandName;
    private IMemberToColumnMap m_parameterListMap;
    private IMemberToColumnMap m_rowsetMap;
  }
}
