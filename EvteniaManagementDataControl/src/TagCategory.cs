/*
 * Holds a tag category resolved to one language at construction time. It copies the id and
 * localised name and wraps each tag value in a TagValue for the same language, keyed as in the
 * source.
 */
namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Implementation of tag category.
    /// </summary>
    internal class TagCategory : ITagCategory
    {
        private int m_id;
        private string m_localisedName;
        private ITagValueCollection m_tagValues = new TagValueCollection();

        public TagCategory(Evtenia.Management.DynamicData.ITagCategory tagCategory, string language)
        {
            // Id is nullable here, and .Value throws InvalidOperationException if it is unset.
            m_id = tagCategory.Id.Value;
            m_localisedName = tagCategory.GetLocalisedName(language);
            foreach (System.Collections.Generic.KeyValuePair<int, Evtenia.Management.DynamicData.ITagValue> tagValue in tagCategory.TagValues)
            {
                m_tagValues.Add(tagValue.Key, new TagValue(tagValue.Value, language));
            }
        }

        public int Id
        {
            get { return m_id; }
        }

        public string LocalisedName
        {
            get { return m_localisedName; }
        }

        public ITagValueCollection TagValues
        {
            get { return m_tagValues; }
        }
    }
}
