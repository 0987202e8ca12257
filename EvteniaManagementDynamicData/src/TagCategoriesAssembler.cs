/*
 * Converts parsed predefined content conditions into tag categories. Each parsed category becomes
 * a TagCategory with its id and localised names. Each of its tag values is built by the
 * single-value overload and stored under its id. The node's version string is returned through an
 * out parameter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.DynamicData
{
    public sealed class TagCategoriesAssembler
    {
        private TagCategoriesAssembler()
        { }

        /// <summary>
        /// Tag values have an id and localised names but no plain name, and a null argument throws
        /// ArgumentNullException.
        /// </summary>
        public static ITagValue Assemble(Evtenia.Management.Protocol.Parser.TagValue tagValue)
        {
            if (tagValue == null)
            {
                throw new ArgumentNullException("tagValue");
            }

            Evtenia.Management.DynamicData.TagValue contentTagValue = new TagValue(tagValue.id);

            foreach (LocalisedName localisedName in tagValue.localisedNames)
            {
                contentTagValue.AddLocalisedName(localisedName.languageCode, localisedName.name);
            }

            return contentTagValue;
        }

        public static ICollection<ITagCategory> Assemble(predefinedContentConditions node,
            out string version)
        {
            List<ITagCategory> assembly = new List<ITagCategory>();

            foreach (Evtenia.Management.Protocol.Parser.TagCategory category in node.tagCategory)
            {
                Evtenia.Management.DynamicData.TagCategory contentCategory =
                    new TagCategory(category.id);

                foreach (LocalisedName localisedName in category.localisedNames)
                {
                    contentCategory.AddLocalisedName(localisedName.languageCode, localisedName.name);
                }

                foreach (Evtenia.Management.Protocol.Parser.TagValue tagValue in category.tagValue)
                {
                    // Values are keyed by parsed id, so two values sharing an id in one category
                    // make Dictionary.Add throw ArgumentException; for example, ids 1, 2, 1 fail
                    // on the third value.
                    contentCategory.TagValues.Add(tagValue.id, Assemble(tagValue));
                    m_log.DebugFormat("tag value with id = {0} created", tagValue.id);
                }

                assembly.Add(contentCategory);
                m_log.DebugFormat("tag category with id = {0} created", category.id);
            }

            version = node.version;

            return assembly;
        }
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
