/*
 * Builds an update location from a site specification, bandwidth (-1 for unthrottled), attempt
 * order and Mac protocol.
 */
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [Guid("AC098624-543F-447e-BC34-0989644CBDA5")]
    [ComVisible(true)]
    public interface IUpdateLocationFactory
    {
        IUpdateLocation CreateUpdateLocation(ILocationSpecification locationSpecificationArg, int bandwidthArg, int orderArg, MacProtocol macProtocolArg);
    }
}
