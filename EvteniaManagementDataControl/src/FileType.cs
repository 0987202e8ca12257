/*
 * Wraps a file type category as a read-only entry, fixed at construction. Its unlocalised category
 * name becomes Id, its name localised into the given language becomes Name, and the localised
 * names of its member file types are kept as an array.
 */
using System;
using Evtenia.Management.DynamicData;

namespace Evtenia.Management.DataControl
{
    internal class FileType : IFileType
    {
        private String m_id;
        private String m_localisedName;
        private String[] m_fileTypes;

        public FileType(IFileTypeCategory fileTypeCategory, String language)
        {
            m_id = fileTypeCategory.Name;
            m_localisedName = fileTypeCategory.GetLocalisedName(language);

            m_fileTypes = new String[fileTypeCategory.FileTypes.Count];
            int i = 0;
            foreach (Evtenia.Management.DynamicData.IFileType fileType in fileTypeCategory.FileTypes)
            {
                m_fileTypes[i++] = fileType.GetLocalisedName(language);
            }
        }

        public String Id
        {
            get { return m_id; }
        }

        public String Name
        {
            get { return m_localisedName; }
        }

        public String[] GetTrueFileTypes()
        {
            // Returns a copy so callers cannot change the stored array.
            return (String[])m_fileTypes.Clone();
        }
    }
}
