using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Sddma.Dali
{
    /// <summary>
    /// Corresponds to the <see cref="ILocation"/> domain object.
    /// </summary>
    public interface ILocationDto : IDto
    {
        /// <summary>
        /// The location's name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The location's description.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// The location's address.
        /// </summary>
        string Address { get; set; }

        /// <summary>
        /// The location protocol.
        /// </summary>
        int Protocol { get; set; }

        /// <summary>
        /// The location type - only predefined locations are saved in the database.
        /// </summary>
        int Type { get; set; }

        /// <summary>
        /// The publisher identity tag.
        /// </summary>
        string PublisherIdentityTag { get; set; }
    }
}
