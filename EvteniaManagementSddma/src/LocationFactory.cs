/*
 * Creates locations for callers that work through ILocationFactory by passing every argument
 * straight to the Location constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.Management.Sddma
{
    public class LocationFactory : ILocationFactory
    {
        public LocationFactory()
        {
        }

        public ILocation CreateLocation(string nameArg, string descriptionArg, string addressArg, LocationType typeArg, string publisherIdentityTagArg)
        {
            ILocation location = new Location(nameArg, descriptionArg, addressArg, typeArg, publisherIdentityTagArg);
            Contract.Assert(location != null);
            return location;
        }
    }
}
