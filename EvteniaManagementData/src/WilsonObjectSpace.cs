using System;
using Wilson.ORMapper;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Data
{
  /// <summary>
  /// This class is a wrapper class for a Wilson ObjectSpace.
  /// </summary>
  public class WilsonObjectSpace : IWilsonObjectSpace, IDisposable
  {
    #region Constructor and destructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="mappingFile">XML mapping file
    ///   </param>
    /// <param name="dbConnection">Database connection
    ///   </param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public WilsonObjectSpace(string mappingFile, string dbConnection)
    {
      m_mappingFile = mappingFile;
      m_dbConnectionString = dbConnection;

      const string provider = "MsSql";

      Wilson.ORMapper.Provider wilsonProvider;
      try
      {
        // Parsing a fixed constant; the catch falls back to the same MsSql value if parsing
        // throws.
        wilsonProvider =
          (Wilson.ORMapper.Provider)Enum.Parse(typeof(Wilson.ORMapper.Provider),
                                               provider, true);
      }
      catch
      {
        wilsonProvider = Wilson.ORMapper.Provider.MsSql;
      }

      // The mapping file and connection string are fixed for this wrapper's lifetime.
      m_objectSpace =
        new Wilson.ORMapper.ObjectSpace(m_mappingFile,
                                        m_dbConnectionString, wilsonProvider);
    }
    #endregion

    #region Public properties
    /// <summary>
    /// This method provides the engine property which is a reference to the
    /// Wilson ObjectSpace.
    /// </summary>
    public Wilson.ORMapper.ObjectSpace Engine
    {
      get
      {
        return m_objectSpace;
      }
    }
    #endregion

    #region IDisposable Members

    /// <summary>
    /// This method disposes the ObjectSpace object
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // Dispose has already run, so the finalizer is not needed.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Manages object resources for this class.
    /// </summary>
    /// <param name="disposing">
    /// True if it is a Dispose invocation.
    ///   </param>
    protected virtual void Dispose(bool disposing)
    {
      if (m_isDisposed == false)
      {
        // The inner object space is disposed only on an explicit Dispose, never from the
        // finalizer.
        if (disposing == true)
        {
          if (m_objectSpace != null)
          {
            m_objectSpace.Dispose();
          }
        }
      }
      // Set on every path, so further calls do nothing.
      m_isDisposed = true;
    }

    /// <summary>
    /// Finalizer, releases unmanaged resources only.
    /// </summary>
    ~WilsonObjectSpace()
    {
      Dispose(false);
    }
    #endregion // IDisposable Members
    #region Member data

    private string m_mappingFile;
    private string m_dbConnectionString;
    private Wilson.ORMapper.ObjectSpace m_objectSpace;
    private bool m_isDisposed;
    #endregion // Member data
  }
}
