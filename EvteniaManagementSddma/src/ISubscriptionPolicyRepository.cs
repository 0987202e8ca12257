using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Implemented by classes the map <see cref="ISubscriptionPolicy"/> objects to IDs and vice-versa.
    /// </summary>
    [Guid("AB1E5561-272D-45ef-8F9B-FD24F25C3FDE")]
    [ComVisible ( true )]
    public interface ISubscriptionPolicyRepository : IRepository<ISubscriptionPolicy>, IBulkRepository<ISubscriptionPolicy>, IPolicyRepository<ISubscriptionPolicy>
    {
        /// <summary>
        /// Adds a subscription policy to the data store.
        /// </summary>
        /// <param name="objArg">The subscription policy to be added.</param>
        new void Add ( ISubscriptionPolicy objArg );

        /// <summary>
        /// Deletes a subscription policy from the data store.
        /// </summary>
        /// <param name="objArg">The subscription policy to be deleted.</param>
        new void Delete ( ISubscriptionPolicy objArg );

        /// <summary>
        /// Discards changes made to a subscription policy since it was last read from the data store.
        /// </summary>
        /// <param name="objArg">The subscription policy being discarded.</param>
        new void Discard ( ISubscriptionPolicy objArg );

        /// <summary>
        /// Retrieves a subscription policy by its unique ID.
        /// </summary>
        /// <param name="idArg">The subscription policy's unique ID.</param>
        /// <returns>The subscription policy.</returns>
        new ISubscriptionPolicy GetById ( int idArg );

        /// <summary>
        /// Retrieves a subscription policy by its name.
        /// </summary>
        /// <param name="nameArg">The subscription policy's unique name.</param>
        /// <returns>The subscription policy.</returns>
        new ISubscriptionPolicy GetByName ( string nameArg );

        /// <summary>
        /// Retrieves a subscription policy by its unique identity tag.
        /// </summary>
        /// <param name="identityTagArg">The subscription policy's unique ID.</param>
        /// <returns>The subscription policy.</returns>
        ISubscriptionPolicy GetByIdentityTag ( string identityTagArg );

        /// <summary>
        /// Retrieves the default subscription policy.
        /// </summary>
        /// <returns>The default subscription policy.</returns>
        [SuppressMessage ( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate" )]
        ISubscriptionPolicy GetDefault ( );

        /// <summary>
        /// Retrieves all the subscription policies in the data store.
        /// </summary>
        /// <returns>All of the subscription policies in the data store.</returns>
        [SuppressMessage ( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate" )]
        IEnumerable GetAllSubscriptionPolicies();

        /// <summary>
        /// Determines what is the next available short tag value (2 alphanumerics).
        /// </summary>
        /// <returns>The next available short tag value.</returns>
        [SuppressMessage ( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate" )]
        string GetNextAvailableShortTag ( );
    }
}
