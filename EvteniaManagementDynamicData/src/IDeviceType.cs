/*
 * Read-only view of a device type that exposes its visibility flag.
 */
namespace Evtenia.Management.DynamicData
{
    public interface IDeviceType : INamedEntity
    {
        bool VisibleForDataControl { get; }
    }
}
