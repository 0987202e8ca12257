/*
 * Contract for entities that have an optional numeric id and names per language.
 */
namespace Evtenia.Management.DynamicData
{
    public interface ILocalisedEntity
    {
        int? Id { get; }

        string GetLocalisedName(string languageCode);
    }
}
