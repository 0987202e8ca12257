/*
 * Converts parsed file type data into this module's entities. Each parsed category becomes a
 * FileTypeCategory named after it and gets its localised names. It then receives one FileType for
 * each parsed file type, built by the single-type overload. The node's version string comes back
 * through an out parameter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.DynamicData
{
    public sealed class FileTypesAssembler
    {
        private FileTypesAssembler()
        { }

        /// <summary>
        /// The file type is created through the parameterless constructor, so its Name and Id are
        /// null and only its localised names describe it.
        /// </summary>
        public static IFileType Assemble(Evtenia.Management.Protocol.Parser.FileType fileType)
        {
            if (fileType == null)
            {
                throw new ArgumentNullException("fileType");
            }

            Evtenia.Management.DynamicData.FileType contentFileType = new FileType();

            foreach (LocalisedName localisedName in fileType.localisedNames)
            {
                contentFileType.AddLocalisedName(localisedName.languageCode, localisedName.name);
            }

            return contentFileType;
        }

        public static ICollection<IFileTypeCategory> Assemble(fileTypes node,
            out string version)
        {
            List<IFileTypeCategory> assembly = new List<IFileTypeCategory>();

            // Categories appear in the result in the same order the parsed node lists them.
            foreach (Evtenia.Management.Protocol.Parser.FileTypeCategory category in node.fileTypeCategory)
            {
                Evtenia.Management.DynamicData.FileTypeCategory contentCategory =
                    new FileTypeCategory(category.name);

                foreach (LocalisedName localisedName in category.localisedNames)
                {
                    contentCategory.AddLocalisedName(localisedName.languageCode, localisedName.name);
                }

                foreach (Evtenia.Management.Protocol.Parser.FileType fileType in category.fileType)
                {
                    contentCategory.FileTypes.Add(Assemble(fileType));
                    // The debug message carries no name because file types have none to show.
                    m_log.Debug("file type created");
                }

                assembly.Add(contentCategory);
                m_log.Debug("file category " + category.name + " created");
            }

            version = node.version;

            return assembly;
        }
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

}
