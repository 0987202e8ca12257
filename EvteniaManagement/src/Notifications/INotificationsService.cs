using System.Runtime.InteropServices;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Notifications
{
    /// <summary>
    /// An interface that describes the role of Notification-essential services.
    /// </summary>
    [Guid("9F07E492-9543-47ef-92B6-F6839A6ED13E")]
    [ComVisible(true)]
    public interface INotificationsService
    {
        /// <summary>
        /// Creates the unit of work.
        /// </summary>
        /// <returns></returns>
        IUnitOfWork CreateUnitOfWork();

        /// <summary>
        /// Creates the error repository.
        /// </summary>
        /// <param name="unitOfWorkArg">The unit of work arg.</param>
        /// <returns></returns>
        IErrorRepository CreateErrorRepository( IUnitOfWork unitOfWorkArg );

        /// <summary>
        /// Clears the outstanding errors.
        /// </summary>
        /// <param name="endpointIdArg">Endpoint id.</param>
        /// <param name="applicationArg">The application arg.</param>
        /// <param name="groupArg">The group arg.</param>
        void ClearOutstandingErrors(int endpointIdArg, string applicationArg, string groupArg);
    }
}
