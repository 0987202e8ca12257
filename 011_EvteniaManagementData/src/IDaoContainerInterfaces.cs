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
    #endregion IConnectionOpener
}
