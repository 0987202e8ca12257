/*
 * Currency entity repository that can also expire current package information for one server
 * endpoint id.
 */
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Sddma
{
    public interface ICurrencyEntityRepository : IRepository<ICurrencyEntity>
    {
        void ExpireCurrentPackageInformation(int serverEndpointId);
    }
}
