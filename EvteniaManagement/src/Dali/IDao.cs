using System;
 
using System.Collections.ObjectModel;


namespace Evtenia.Management.Dali
{
    /// <summary>
    /// Generic Data Access Object base interface to describe the API for of any
    /// implementor of a DAO.
    /// </summary>
    public interface IDao<TDto> where TDto : IDto
    {
        /// <summary>
        /// Creates a new DTO instance.
        /// </summary>
        /// <returns></returns>
        TDto CreateNew();

        /// <summary>
        /// Gets a specific instance of T as a DTO from the database.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>A fully populated DTO instance.</returns>
        TDto GetById(Int32 id);

        /// <summary>
        /// Saves the DTO to the database.
        /// </summary>
        /// <param name="dto">The DTO.</param>
        TDto Submit(TDto dto);

        /// <summary>
        /// Submits a list of DTOs.
        /// </summary>
        /// <param name="dtoList">The dto list.</param>
        /// <returns>The submitted dto list.</returns>
        ReadOnlyCollection<TDto> Submit(ReadOnlyCollection<TDto> dtoList);

        /// <summary>
        /// Fetch
        /// </summary>
        /// <param name="dto">The DTO.</param>
        TDto Fetch(TDto dto);
    }
}
