using System.Data.SqlClient;

namespace Evtenia.Management.Data
{
    #region IConnectionOpener
    public interface IConnectionCloser 
    {
        void CloseConnection();
    }
    public interface IConnectionOpener
    {
        /// <summary>
        /// The returned closer is what closes the connection that was opened.
        /// </summary>
        IConnectionCloser OpenConnection();
    }
    /// <summary>
    /// The scope of an open connection; disposing it closes what it opened.
    /// </summary>
    public interface IOpenConnectionScope : System.IDisposable
    {
    }
    #endregion IConnectionOpener
}
