using System;
using System.Collections;
using System.Runtime.InteropServices;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Notifications
{
    /// <summary>
    /// IErrorRepository is an interface that describes a repository of
    /// IError intances.
    /// </summary>
    [Guid("C2D66D00-D04A-4f12-96F3-CB6F7EE2CEFF")]
    [ComVisible(true)]
    public interface IErrorRepository : IRepository<IError>
    {
        /// <summary>
        /// Registers a domain object for Insert persistence.
        /// </summary>
        void Add( IError objArg );

        /// <summary>
        /// Registers a domain object for Delete persistence.
        /// </summary>
        void Delete( IError objArg );

        /// <summary>
        /// Registers a domain object for Deletion without actually
        /// submitting it for persistence.
        /// </summary>
        void Discard( IError objArg );

        /// <summary>
        /// Gets a domain object instance from its persistent
        /// id.
        /// </summary>
        IError GetById( int idArg );

        ///<summary>
        /// Gets the worst error for the given computers
        /// </summary>
        IEnumerable GetWorstErrorForEachEndpoint(int[] endpointIdsArg, String applicationArg, String groupArg);
    }
}
