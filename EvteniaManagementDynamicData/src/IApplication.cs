/*
 * Marker interface for applications that adds nothing beyond a name and localised names.
 */
namespace Evtenia.Management.DynamicData
{
    public interface IApplication : INamedEntity
    {}
}
