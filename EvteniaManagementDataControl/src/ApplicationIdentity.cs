/*
 * Pairs an application's identifier with its name localised for one language. Both values come
 * either from a dynamic-data application or are given directly.
 */
namespace Evtenia.Management.DataControl
{
    using Evtenia.Management.DynamicData;
    using System;

    internal class ApplicationIdentity : IApplicationIdentity
    {
        private string m_id;
        private string m_localisedName;

        public ApplicationIdentity(IApplication application, string language)
        {
            // Id is read from Name without the language, so only the display name varies by
            // language.
            this.m_id = application.Name;
            this.m_localisedName = application.GetLocalisedName(language);
        }

        public ApplicationIdentity(string id, string localisedName)
        {
            this.m_id = id;
            this.m_localisedName = localisedName;
        }

        public string Id
        {
            get
            {
                return this.m_id;
            }
        }

        public string Name
        {
            get
            {
                return this.m_localisedName;
            }
        }
    }
}
