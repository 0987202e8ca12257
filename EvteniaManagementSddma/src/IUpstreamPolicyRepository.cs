using Evtenia.Management.DomainInfrastructure;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Implemented by classes the map upstream policy objects to IDs and vice-versa.
    /// </summary>
    [Guid ( "7E94B57A-D4AC-47af-A82C-4A1A032D07A2" )]
    [ComVisible ( true )]
    public interface IUpstreamPolicyRepository : IRepository<IUpstreamPolicy>, IPolicyRepository<IUpstreamPolicy>, IServerPolicyRepository<IUpstreamPolicy>
    {
        /// <summary>
        /// Discards changes made to an upstream policy since it was last read from the data store.
        /// </summary>
        /// <param name="objArg">The upstream policy being discarded.</param>
        new void Discard ( IUpstreamPolicy objArg );

        /// <summary>
        /// Retrieves an upstream policy by its unique ID.
        /// </summary>
        /// <param name="idArg">The upstream policy's unique ID.</param>
        /// <returns>The upstream policy.</returns>
        new IUpstreamPolicy GetById ( int idArg );

        /// <summary>
        /// Retrieves an upstream policy by its name.
        /// </summary>
        /// <param name="nameArg">The upstream policy's unique name.</param>
        /// <returns>The upstream policy.</returns>
        new IUpstreamPolicy GetByName ( string nameArg );

        /// <summary>
        /// Retrieves an upstream policy by the server to which it applies.
        /// </summary>
        /// <param name="serverArg">The server to which the upstream policy applies.</param>
        /// <returns>The upstream policy.</returns>
        new IUpstreamPolicy GetByServer ( IServer serverArg );
    }
}
