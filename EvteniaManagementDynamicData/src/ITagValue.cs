namespace Evtenia.Management.DynamicData
{
    /// <summary>
    /// A tag value: an id and localised names.
    /// </summary>
    public interface ITagValue : ILocalisedEntity
    {}
}
