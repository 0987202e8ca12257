/*
 * Copies a tag value's id and its name in one language at construction. Later changes to the
 * source are not seen.
 */
namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Implementation of tag value.
    /// </summary>
    internal class TagValue : ITagValue
    {
        private int m_id;
        private string m_localisedName;

        public TagValue(Evtenia.Management.DynamicData.ITagValue tagValue, string language)
        {
            // .Value throws InvalidOperationException if the nullable Id is unset.
            m_id = tagValue.Id.Value;
            m_localisedName = tagValue.GetLocalisedName(language);
        }

        public int Id
        {
            get { return m_id; }
        }

        public string LocalisedName
        {
            get { return m_localisedName; }
        }
    }
}
