namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Associated with a single server.
    /// </summary>
    public interface IServerPolicy : IPolicy
    {
        /// <summary>
        /// The server for this policy.
        /// </summary>
        IServer Server { get; }
    }
}
