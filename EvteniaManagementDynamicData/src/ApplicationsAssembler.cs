/*
 * Converts parsed application data into this module's entity types. The collection overload walks
 * every parsed category and copies its name, id, visibility flag and localised names. It builds
 * each nested application through the single-application overload. It returns the categories and
 * passes the node's version string back through an out parameter. Both overloads are static, and
 * the private constructor keeps the class from being instantiated.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.DynamicData
{
    public sealed class ApplicationsAssembler
    {
        private ApplicationsAssembler()
        {}

        /// <summary>
        /// Builds an Application with only a name, so its Id stays null; a null argument throws
        /// ArgumentNullException, and a repeated language code makes AddLocalisedName throw.
        /// </summary>
        public static IApplication Assemble(Evtenia.Management.Protocol.Parser.Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            Application contentApplication = new Application(application.name);

            foreach (LocalisedName localisedName in application.localisedNames)
            {
                contentApplication.AddLocalisedName(localisedName.languageCode, localisedName.name);
            }

            return contentApplication;
        }

        public static ICollection<IApplicationCategory> Assemble(applications node,
            out string version)
        {
            List<IApplicationCategory> assembly = new List<IApplicationCategory>();

            foreach (Evtenia.Management.Protocol.Parser.ApplicationCategory category in node.applicationCategory)
            {
                // Unlike applications, categories keep the parsed numeric id.
                ApplicationCategory contentCategory = new ApplicationCategory(category.name, category.id);

                contentCategory.VisibleForDataControl = category.visibleForDataControl;

                foreach (LocalisedName localisedName in category.localisedNames)
                {
                    contentCategory.AddLocalisedName(localisedName.languageCode, localisedName.name);
                }

                foreach (Evtenia.Management.Protocol.Parser.Application application in category.application)
                {
                    contentCategory.Applications.Add(Assemble(application));
                    m_log.Debug("application " + application.name + " created");
                }

                assembly.Add(contentCategory);
                m_log.Debug("application category " + category.name + " created");
            }

            version = node.version;

            return assembly;
        }
        /// <summary>
        /// Logger named after this class and shared by both static overloads.
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger (MethodBase.GetCurrentMethod().DeclaringType);
    }
}
