/*
 * Adds a plain, non-localised name to a localised entity.
 */
namespace Evtenia.Management.DynamicData
{
    public interface INamedEntity : ILocalisedEntity
    {
        string Name { get; }
    }
}
