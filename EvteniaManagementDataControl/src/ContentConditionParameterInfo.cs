/*
 * Describes the quantity parameter of a content condition: a default quantity, with a missing
 * default stored as 0, and a description localised into the language the shared dynamic data
 * reports when it is read.
 */
using Evtenia.Management.DynamicData;

namespace Evtenia.Management.DataControl
{
    class ContentConditionParameterInfo : IContentConditionParameterInfo
    {
        private int m_defaultQuantityValue;

        LocalisedEntity m_localisedQuantityDescriptions;

        private DynamicDataProxy m_dynamicData;

        public ContentConditionParameterInfo(DynamicDataProxy dynamicData, int? defaultQuantityValue, LocalisedEntity localisedQuantityDescriptions)
        {
            m_dynamicData = dynamicData;
            m_defaultQuantityValue = defaultQuantityValue ?? 0;
            m_localisedQuantityDescriptions = localisedQuantityDescriptions;
        }

        public int DefaultQuantityValue
        {
            get { return m_defaultQuantityValue; }
        }

        public string QuantityDescription
        {
            // The language is read at each call rather than cached, so a later language change
            // shows on the next read.
            get { return m_localisedQuantityDescriptions.GetLocalisedName(m_dynamicData.Language); }
        }
    }
}
