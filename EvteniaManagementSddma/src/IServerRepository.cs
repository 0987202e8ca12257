using Evtenia.Management.DomainInfrastructure;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Implemented by classes the map server objects to IDs and vice-versa.
    /// </summary>
    [Guid("BDA298B2-B084-4c5c-99D7-5F32F1D8927F")]
    [ComVisible(true)]
    public interface IServerRepository : IRepository<IServer>, IBulkRepository<IServer>
    {
        /// <summary>
        /// Adds a server to the data store.
        /// </summary>
        /// <param name="objArg">The server to be added.</param>
        void Add ( IServer objArg );

        /// <summary>
        /// Deletes a server from the data store.
        /// </summary>
        /// <param name="objArg">The server to be deleted.</param>
        void Delete ( IServer objArg );

        /// <summary>
        /// Discards changes made to a specified managed server since it was last read from the data store.
        /// </summary>
        /// <param name="objArg">The server to be discarded.</param>
        void Discard ( IServer objArg );

        /// <summary>
        /// Retrieves a server by its ID.
        /// </summary>
        /// <param name="idArg">The server's ID.</param>
        /// <returns>The server.</returns>
        IServer GetById ( int idArg );

        /// <summary>
        /// Retrieves the local server.
        /// </summary>
        /// <returns>The local server.</returns>
        [SuppressMessage ( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate" )]
        IServer GetLocalServer ( );

        /// <summary>
        /// Determines whether the local server is present in the data store.
        /// </summary>
        /// <returns><see langword="true" /> if the local server is present in the data store; otherwise, <see langword="false" />.</returns>
        bool IsLocalServerPresent ( );

        /// <summary>
        /// Retrieves a server by its identity tag.
        /// </summary>
        /// <param name="identityTagArg">The server's identity tag.</param>
        /// <returns>The server.</returns>
        IServer GetByIdentityTag ( string identityTagArg );

        /// <summary>
        /// Retrieves a server by its endpoint address.
        /// </summary>
        /// <param name="endpointAddressArg">The endpoint address of the server to be retrieved.</param>
        /// <returns>The server with the specified endpoint address.</returns>
        /// <remarks>This method will return <see langword="null" /> if the server with the specified endpoint address cannot be found or if it is unmanaged.</remarks>
        IServer GetByEndpointAddress ( string endpointAddressArg );

        /// <summary>
        /// Retrieves a server by its name.
        /// </summary>
        /// <param name="nameArg">The server's name.</param>
        /// <returns>The server.</returns>
        IServer GetByName ( string nameArg );
    }
}
