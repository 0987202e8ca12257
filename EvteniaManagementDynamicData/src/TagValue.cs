/*
 * Tag value entity with an id and localised names only.
 */
namespace Evtenia.Management.DynamicData
{
    internal class TagValue : LocalisedEntity, ITagValue
    {
        public TagValue (int id)
            : base (id)
        { }
    }
}
