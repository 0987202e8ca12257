using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Sddma.Dali
{
    /// <summary>
    /// Provides accessor methods for all Data Access Objects (DAO) used in the domain model.
    /// </summary>
    public interface IDaoFactory
    {
        /// <summary>
        /// The <see cref="IServerDao"/> Data Access Object (DAO) for the <see cref="IServerDto"/> object.
        /// </summary>
        IServerDao ServerDao { get; }

        /// <summary>
        /// The <see cref="ILocationDao"/> Data Access Object (DAO) for the <see cref="ILocationDto"/> object.
        /// </summary>
        ILocationDao LocationDao { get; }

        /// <summary>
        /// The <see cref="IPolicyDao"/> Data Access Object (DAO) for the <see cref="IPolicyDto"/> object.
        /// </summary>
        IPolicyDao PolicyDao { get; }
    }
}
