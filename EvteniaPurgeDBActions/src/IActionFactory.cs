namespace Evtenia.PurgeDB.Actions
{
    /// <summary>
    /// Describes the interface by which the action factory controls the actions.
    /// </summary>
    public interface IActionFactory
    {
        /// <summary>
        /// Used by the action factory to create an action.
        /// </summary>
        /// <param name="config">The configuration holding the action.</param>
        /// <returns>The IAction interface containing the action.</returns>
        IAction Create(Configuration config);
    }
}
