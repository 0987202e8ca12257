/*
 * Read-only view of a device type category that exposes its permitted access levels and its device
 * types.
 */
using System.Collections.Generic;

namespace Evtenia.Management.DynamicData
{
    public interface IDeviceTypeCategory : INamedEntity
    {
        Accessibility[] GetAllowedAccessLevels();
        ICollection<IDeviceType> DeviceTypes { get; }
    }
}
