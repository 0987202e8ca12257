using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Sddma.Dali;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Assembler converting between Location DTO and Location domain object.
    /// </summary>
    internal sealed class LocationAssembler : ILocationAssembler, IAssembler<Location, ILocationDto>
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LocationAssembler));

        /// <summary>
        /// Create the Location domain object that most exactly represent the information in the data transfer object.
        /// </summary>
        /// <param name="dataTransferObject">The data transfer object containing the information about the Location.</param>
        public Location CreateDomainObject(ILocationDto dataTransferObject)
        {
            //--------------------------------------------------
            // First - make sure the constraints are fulfilled.
            Contract.Requires(null != dataTransferObject);
            //--------------------------------------------------

            Location location = new Location(dataTransferObject.Name, dataTransferObject.Description, 
                dataTransferObject.Address, LocationTypeFromInt(dataTransferObject.Type),
                dataTransferObject.PublisherIdentityTag);
            // Copies the stored id onto the new object so later updates and deletes find the same
            // record.
            DomainObjectHelper.SetObjectId(location, dataTransferObject.Id);
            return location;
        }

        /// <summary>
        /// Updated a Location domain object with the information contained in a Location data transfer object.
        /// </summary>
        /// <param name="dataTransferObject">The data transfer object containing the information about the Location.</param>
        /// <param name="domainObject">Location domain object to update with information from the data transfer object.</param>
        public void UpdateDomainObject(ILocationDto dataTransferObject, Location domainObject)
        {
            //--------------------------------------------------
            // First - make sure the constraints are fulfilled.
            Contract.Requires(null != dataTransferObject);
            Contract.Requires(null != domainObject);
            // The DTO must describe the same record as the domain object; ids are never copied in
            // this direction.
            Contract.Requires(domainObject.Id == dataTransferObject.Id);
            //--------------------------------------------------

            domainObject.Address = dataTransferObject.Address;
            domainObject.Description = dataTransferObject.Description;
            domainObject.Name = dataTransferObject.Name;
            domainObject.Type = LocationTypeFromInt(dataTransferObject.Type);
            domainObject.PublisherIdentityTag = dataTransferObject.PublisherIdentityTag;
        }

        /// <summary>
        /// Copies every field except the id, which the DAO owns.
        /// </summary>
        public void UpdateDataTransferObject(Location domainObject, ILocationDto dataTransferObject)
        {
            //--------------------------------------------------
            // First - make sure the constraints are fulfilled.
            Contract.Requires(null != domainObject);
            Contract.Requires(null != dataTransferObject);
            //--------------------------------------------------

            dataTransferObject.Address = domainObject.Address;
            dataTransferObject.Description = domainObject.Description;
            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.Protocol = (int)domainObject.Protocol;
            dataTransferObject.Type = (int)domainObject.Type;
            dataTransferObject.PublisherIdentityTag = domainObject.PublisherIdentityTag;
        }

        /// <summary>
        /// A cast from int to an enum never throws, so out-of-range values pass through unchanged.
        /// The catch branch does not run for such values.
        /// </summary>
        private static LocationType LocationTypeFromInt(int value)
        {
            try
            {
                return (LocationType)value;
            }
            catch (System.InvalidCastException invalidCastException)
            {
                log.Warn("Invalid cast error: " + invalidCastException.Message);
                return default(LocationType);
            }
        }



    }
}
