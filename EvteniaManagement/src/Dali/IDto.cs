using System;
using Evtenia.Management.Session;


namespace Evtenia.Management.Dali
{
    /// <summary>
    /// Interface describing common data transfer object behaviour.
    /// </summary>
    public interface IDto
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        Int32 Id { get; }

        /// <summary>
        /// Gets the type of the DTO.
        /// Used when reconstructing filter results from 
        /// the physical datastore into the domain layer.
        /// </summary>
        /// <value>The type of the data transfer object.</value>
        Type DtoType { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the DTO should be deleted.
        /// </summary>
        /// <value><c>true</c> if deleted flag; otherwise, <c>false</c>.</value>
        bool DeletedFlag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IDto"/> is modified.
        /// </summary>
        /// <value><c>true</c> if modified flag; otherwise, <c>false</c>.</value>
        bool ModifiedFlag { get; set; }
    }
}
