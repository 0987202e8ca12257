using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Implemented by classes the map <see cref="IUpdatingPolicy"/> objects to IDs and vice-versa.
    /// </summary>
    [Guid("055C38E9-F44D-48f0-B206-47C00C8E1CB6")]
    [ComVisible ( true )]
    public interface IUpdatingPolicyRepository : IRepository<IUpdatingPolicy>, IBulkRepository<IUpdatingPolicy>, IPolicyRepository<IUpdatingPolicy>
    {
        /// <summary>
        /// Adds an updating policy to the data store.
        /// </summary>
        /// <param name="objArg">The updating policy to be added.</param>
        new void Add ( IUpdatingPolicy objArg );

        /// <summary>
        /// Deletes an updating policy from the data store.
        /// </summary>
        /// <param name="objArg">The updating policy to be deleted.</param>
        new void Delete ( IUpdatingPolicy objArg );

        /// <summary>
        /// Discards changes made to an updating policy since it was last read from the data store.
        /// </summary>
        /// <param name="objArg">The updating policy being discarded.</param>
        new void Discard ( IUpdatingPolicy objArg );

        /// <summary>
        /// Retrieves an updating policy by its unique ID.
        /// </summary>
        /// <param name="idArg">The updating policy's unique ID.</param>
        /// <returns>The updating policy.</returns>
        new IUpdatingPolicy GetById ( int idArg );

        /// <summary>
        /// Retrieves an updating policy by its name.
        /// </summary>
        /// <param name="nameArg">The updating policy's unique name.</param>
        /// <returns>The updating policy.</returns>
        new IUpdatingPolicy GetByName ( string nameArg );

        /// <summary>
        /// Retrieves the default updating policy.
        /// </summary>
        /// <returns>The default updating policy.</returns>
        [SuppressMessage ( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate" )]
        IUpdatingPolicy GetDefault ( );

        /// <summary>
        /// Retrieves all the updating policies in the data store.
        /// </summary>
        /// <returns>All of the updating policies in the data store.</returns>
        [SuppressMessage ( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate" )]
        IEnumerable GetAllUpdatingPolicies();

        /// <summary>
        /// Retrieves the updating policies which use the specified subscription policy for their updating content.
        /// </summary>
        /// <param name="subscriptionPolicyArg">The subscription policy used by the updating policy.</param>
        /// <returns>An updating policy.</returns>
        IEnumerable GetBySubscriptionPolicy ( ISubscriptionPolicy subscriptionPolicyArg );

        /// <summary>
        /// Retrieves the updating policies which use the specified location as an updating loaction.
        /// </summary>
        /// <param name="locationArg">The location used as the updating loaction.</param>
        /// <param name="checkPrimaryUpdateLocationOnlyArg">Whether to consider only the primary location.</param>
        /// <returns>The updating policies using the specified location.</returns>
        IEnumerable GetByLocation ( ILocation locationArg, bool checkPrimaryUpdateLocationOnlyArg);
    }
}
