using Evtenia.Management.Dali;
using System.Collections.ObjectModel;

namespace Evtenia.Management.Sddma.Dali
{
    /// <summary>
    /// Extends the <see cref="IDao{ILocationDto}"/> for location-specific database interactions.
    /// </summary>
    public interface ILocationDao : IDao<ILocationDto>
    {
        /// <summary>
        /// Gets all locations with the specified publisher identity tag.
        /// </summary>
        /// <param name="publisherIdentityTag">The publisher identity tag.</param>
        /// <returns>The matching locations.</returns>
        ReadOnlyCollection<ILocationDto> GetByPublisherIdentityTag(string publisherIdentityTag);

        /// <summary>
        /// Gets all locations with the specified ownership constrains.
        /// </summary>
        /// <param name="ownedByAPublisher">Whether to include locations which are published by a publisher.</param>
        /// <param name="includeLocal">Whether to include locations owned by the local site.</param>
        /// <returns>A read-only collection of <see cref="ILocationDto"/>s.</returns>
        ReadOnlyCollection<ILocationDto> GetByOwnership(bool ownedByAPublisher, bool includeLocal);

        /// <summary>
        /// Gets the location with the specified address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>The matching location, <c>null</c> if not found.</returns>
        ILocationDto GetByAddress(string address);

        /// <summary>
        /// Gets all persisted locations.
        /// </summary>
        /// <returns>A read-only collection of <see cref="ILocationDto"/>s.</returns>
        ReadOnlyCollection<ILocationDto> FetchAll();
    }
}
