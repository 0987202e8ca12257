using Evtenia.Management.Data;


namespace Evtenia.PurgeDB.Actions
{
    /// <summary>
    /// Describes the interface by which actions are controlled.
    /// </summary>
    public interface IAction
    {
        /// <summary>
        /// The command metadata to run, already populated with the parameters the mapped procedure
        /// takes.
        /// </summary>
        GeneralCommandMetadata Command
        {
            get;
        }
    }
}
