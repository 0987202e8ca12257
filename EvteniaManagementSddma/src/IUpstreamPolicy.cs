using Evtenia.Management.Common;
using System.Collections;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Authenticated connection details for updating from locations.
    /// </summary>
    [Guid ( "B2034F5F-A826-473c-9B3C-9014D8C6F786" )]
    [ComVisible ( true )]
    public interface IUpstreamPolicy : IServerPolicy
    {
        /// <summary>
        /// The policy's unique ID.
        /// </summary>
        new int Id { get; }

        /// <summary>
        /// The policy's unique name.
        /// </summary>
        new string Name { get; }

        /// <summary>
        /// The policy's identity tag.
        /// </summary>
        new string IdentityTag { get; }

        /// <summary>
        /// The associated server.
        /// </summary>
        new IServer Server { get; }

        /// <summary>
        /// The sources from which the server may update.
        /// </summary>
        IEnumerable Sources { get; }

        /// <summary>
        /// Sources has no setter, so these methods are the only way to change it. RemoveSource and
        /// ChangeSourcePriority find the source by the ILocationSpecification passed in.
        /// </summary>
        void AddSource ( ILocationSpecification sourceArg, int priorityArg );
        void RemoveSource ( ILocationSpecification sourceArg );
        void RemoveAllSources ( );
        void ChangeSourcePriority ( ILocationSpecification sourceArg, int priorityArg );

        /// <summary>
        /// Performs a system wide validation of the updating source.
        /// </summary>
        /// <returns>Zero or more system wide validation errors.</returns>
        new IEnumerable Validate();
    }
}
