/*
 * COM-visible factory that builds a location from a name, description, address, type and publisher
 * tag; the protocol is not passed in.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("DF5146B6-1E32-4850-843E-E49ABB4DCFB0")]
    public interface ILocationFactory
    {
        ILocation CreateLocation(string nameArg, string descriptionArg, string addressArg, LocationType typeArg, string publisherIdentityTagArg);
    }
}
