using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Implemented by classes the map <see cref="IServerSubscriptionPolicy"/> objects to IDs and vice-versa.
    /// </summary>
    [Guid ( "9B615BB1-DD23-49d6-8A9B-1C9B2677105A" )]
    [ComVisible ( true )]
    public interface IServerSubscriptionPolicyRepository : IRepository<IServerSubscriptionPolicy>, IPolicyRepository<IServerSubscriptionPolicy>, IServerPolicyRepository<IServerSubscriptionPolicy>
    {
        /// <summary>
        /// Discards changes made to a server subscription policy since it was last read from the data store.
        /// </summary>
        /// <param name="objArg">The server subscription policy being discarded.</param>
        new void Discard ( IServerSubscriptionPolicy objArg );

        /// <summary>
        /// Retrieves a server subscription policy by its unique ID.
        /// </summary>
        /// <param name="idArg">The server subscription policy's unique ID.</param>
        /// <returns>The server subscription policy.</returns>
        new IServerSubscriptionPolicy GetById ( int idArg );

        /// <summary>
        /// Retrieves a server subscription policy by its name.
        /// </summary>
        /// <param name="nameArg">The server subscription policy's unique name.</param>
        /// <returns>The server subscription policy.</returns>
        new IServerSubscriptionPolicy GetByName ( string nameArg );

        /// <summary>
        /// Retrieves a server subscription policy by the server via which it is distributed.
        /// </summary>
        /// <param name="serverArg">The server via which the policy is distributed.</param>
        /// <returns>The server subscription policy.</returns>
        new IServerSubscriptionPolicy GetByServer ( IServer serverArg );
    }
}
