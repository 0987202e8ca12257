/*
 * Lists the four access levels that a device type category can permit.
 */
namespace Evtenia.Management.DynamicData
{
    public enum Accessibility
    {
        ReadOnly,
        Allow,
        Block,
        BlockBridged
    }
}
