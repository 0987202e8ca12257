namespace Evtenia.PurgeDB.Core
{
    using Evtenia.Management.Data;
    using Evtenia.Management.Dali;

    /// <summary>
    /// Class that creates a PurgeDBCore.
    /// </summary>
    public static class PurgeDBCoreFactory
    {
        /// <summary>
        /// Creates a PurgeDBCore.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>The PurgeDBCore.</returns>
        public static IPurgeDBCore Create(Configuration configuration)
        {
            // Callers get only the interface; the core class itself stays internal to this
            // assembly.
            return new Core.PurgeDBCore(configuration);
        }
    }
}
