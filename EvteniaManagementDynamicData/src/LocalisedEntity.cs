/*
 * Base entity holding an optional numeric id and a map from language code to name, where name
 * lookup falls back to the "en" entry.
 */
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace Evtenia.Management.DynamicData
{
    public class LocalisedEntity : ILocalisedEntity
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private int? m_id;

        private IDictionary<string, string> m_localisedNames = new Dictionary<string, string>();

        private readonly string m_defaultLanguageCode = "en";
        
        public LocalisedEntity()
        {
        }

        public LocalisedEntity(int id)
        {
            m_id = id;
        }

        /// <summary>
        /// Each language code may be added once. A duplicate code throws ArgumentException from
        /// Dictionary.Add, and a null code throws ArgumentNullException.
        /// </summary>
        public void AddLocalisedName(string languageCode, string localisedName)
        {
            m_localisedNames.Add(languageCode, localisedName);
        }

        #region ILocalisedEntity implementation

        public int? Id
        {
            get { return m_id; }
        }

        /// <summary>
        /// Looks up the requested code first and then the default. With only "en" stored, asking
        /// for "de" logs a warning and returns the "en" name. Asking for "fr" on an entity that has
        /// no "en" entry logs an error and throws LocalisationNotAvailableException.
        /// </summary>
        public string GetLocalisedName(string languageCode)
        {
            string localisedName;

            if (m_localisedNames.TryGetValue(languageCode, out localisedName))
            {
                return localisedName;
            }

            if (languageCode != m_defaultLanguageCode)
            {
                m_log.WarnFormat("GetLocaliseName : Failed to get localised name with language code {0}, returning in default language code {1}",
                                 languageCode, m_defaultLanguageCode);

                if (m_localisedNames.TryGetValue(m_defaultLanguageCode, out localisedName))
                {
                    return localisedName;
                }
            }

            var message = "Localisation not available in default language code " + m_defaultLanguageCode;
            m_log.Error(message);
            throw new LocalisationNotAvailableException(message);
        }
        #endregion
    }
}
