namespace Evtenia.PurgeDB.Core
{
    /// <summary>
    /// Interface to be implemented by the core tool.
    /// </summary>
    public interface IPurgeDBCore
    {
        /// <summary>
        /// Gets or set the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        string ConnectionString { get; set; }

        /// <summary>
        /// Starts an action.
        /// </summary>
        /// <returns>The number of records removed.</returns>
        int StartAction();
    }
}
