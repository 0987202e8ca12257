using Evtenia.Management.RBAC.Core;

namespace Evtenia.Management.Data
{
  /// <summary>
  /// This class provides a factory for the creation of WilsonObjectSpace
  /// objects.
  /// </summary>
  public class WilsonObjectSpaceFactory: IWilsonObjectSpaceFactory
  {
    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="dbConnection">Database connection string
    /// </param>
    public WilsonObjectSpaceFactory(string dbConnection)
    {
      // Every object space created by this factory uses this one mapping resource name.
      m_mappingFile = "Evtenia.Management.Data.WORMConfig.xml";
      m_dbConnectionString = dbConnection;

      // The dummy role is not kept or used afterwards.
      Role dummy = new Role();
      dummy.Name = "";
    }
    #endregion
    #region Public methods

    /// <summary>
    /// This method creates a WilsonObjectSpace object.
    /// </summary>
    /// <returns>An IWilsonObjectSpace object reference
    ///   </returns>
    public IWilsonObjectSpace Create()
    {
      // Each call creates a new wrapper, which the caller owns and must dispose.
      return new WilsonObjectSpace(m_mappingFile, m_dbConnectionString);
    }
    #endregion // Public methods
    #region Member data

    private string m_mappingFile;
    private string m_dbConnectionString;
    #endregion // Member data
  }
}
