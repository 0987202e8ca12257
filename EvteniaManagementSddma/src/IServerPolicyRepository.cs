namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Implemented by classes the map <see cref="IServerPolicy"/> objects to IDs and vice-versa.
    /// </summary>
    public interface IServerPolicyRepository<TServerPolicy> where TServerPolicy : IServerPolicy
    {
        /// <summary>
        /// Retrieves a policy by the server for which it applies.
        /// </summary>
        /// <param name="serverArg">The server for which the policy applies.</param>
        /// <returns>The policy for the server.</returns>
        TServerPolicy GetByServer ( IServer serverArg );
    }
}
