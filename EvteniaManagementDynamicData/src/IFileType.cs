namespace Evtenia.Management.DynamicData
{
    /// <summary>
    /// Marker type for file types; it adds nothing to INamedEntity.
    /// </summary>
    public interface IFileType : INamedEntity
    {}
}
