using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Evtenia.Management.Protocol
{
    public static partial class XmlResources
    {
        /// <summary>
        /// Compiled XSLT transforms loaded from embedded resources. The static constructor loads
        /// and compiles all fixed transforms together, so any missing or invalid file makes the
        /// type fail on first use.
        /// </summary>
        public static class Transforms
        {
            public static XslCompiledTransform EntityEvent { get; private set; }

            /// <summary>Transform to generate a report of migrated legacy updating policies from a migration report.</summary>
            public static XslCompiledTransform MigratedLegacyUpdatingPoliciesReport { get; private set; }

            /// <summary>Transform to generate a report of legacy updating policies that failed to migrate.</summary>
            public static XslCompiledTransform LegacyUpdatingPoliciesThatFailedMigrationReport { get; private set; }

            /// <summary>Transform to generate a report of migrated CIDs (legacy groups) from a migration report.</summary>
            public static XslCompiledTransform MigratedCidsReport { get; private set; }

            /// <summary>Transform to generate a report of migrated update schedules (as update tasks) from a migration report.</summary>
            public static XslCompiledTransform MigratedScheduleReport { get; private set; }

            /// <summary>Transform to generate a report of change shown in the UI from a migration report.</summary>
            public static XslCompiledTransform MigratedUpstreamSource { get; private set; }

            /// <summary>Transform to generate a time when migration was completed report from a migration report.</summary>
            public static XslCompiledTransform MigrationCompletedTimeReport { get; private set; }

            /// <summary>Transform to generate a report of legacy groups that were migrated from a migration report.</summary>
            public static XslCompiledTransform MigratedGroupsReport { get; private set; }

            /// <summary>Transform to generate a report of legacy groups that were not migrated from a migration report.</summary>
            public static XslCompiledTransform GroupsNotMigratedReport { get; private set; }

            /// <summary>Transform to generate a report of published package ids (legacy ids) that were not migrated from a migration report.</summary>
            public static XslCompiledTransform PublishedPackagesWithoutCids { get; private set; }

            static Transforms()
            {
                Transforms.EntityEvent = Transforms.LoadTransform("EntityEvent.xslt");
                Transforms.MigratedLegacyUpdatingPoliciesReport = Transforms.LoadTransform("MigratedLegacyUpdatingPolicies.xslt");
                Transforms.LegacyUpdatingPoliciesThatFailedMigrationReport = Transforms.LoadTransform("LegacyUpdatingPoliciesThatFailedMigration.xslt");
                Transforms.MigratedCidsReport = Transforms.LoadTransform("MigratedCids.xslt");
                Transforms.MigratedScheduleReport = Transforms.LoadTransform("MigratedScheduleReport.xslt");
                Transforms.MigratedUpstreamSource = Transforms.LoadTransform("MigratedUpstreamSource.xslt");
                Transforms.MigrationCompletedTimeReport = Transforms.LoadTransform("MigrationCompletedTime.xslt");
                Transforms.MigratedGroupsReport = Transforms.LoadTransform("MigratedGroupsReport.xslt");
                Transforms.GroupsNotMigratedReport = Transforms.LoadTransform("GroupsNotMigratedReport.xslt");
                Transforms.PublishedPackagesWithoutCids = Transforms.LoadTransform("PublishedPackagesWithoutCids.xslt");
            }

            /// <summary>Gets a transform for the specific culture's migration report.</summary>
            /// <param name="cultureName">The culture (for example: en-US) to produce a migration report for.</param>
            /// <returns>A transform for the specified culture, if the culture can't be found the default language (en) is returned.</returns>
            public static XslCompiledTransform GetMigrationReportTransform(string cultureName)
            {
                // A culture with no embedded report, such as "fr-CA" when only
                // "MigrationReport-en.xslt" exists, makes the lookup throw
                // InvalidOperationException and falls back to English. Cultures are matched only
                // by their exact full name, so "en-US" also falls back to the "en" file. If the
                // English resource is missing too, the exception propagates.
                try
                {
                    var reportName = String.Format("MigrationReport-{0}.xslt", cultureName);
                    return XmlResources.Transforms.LoadTransform(reportName);
                }
                catch(InvalidOperationException)
                {
                    return XmlResources.Transforms.LoadTransform("MigrationReport-en.xslt");
                }
            }

            /// <summary>
            /// Returns an open stream for an embedded transform; the caller owns and must dispose
            /// it. A missing resource throws InvalidOperationException, which the culture fallback
            /// relies on.
            /// </summary>
            internal static Stream GetTransformStream(string shortName)
            {
                Contract.Requires(!String.IsNullOrEmpty(shortName));

                string resourceName = assemblyShortName + ".Transforms." + shortName;
                Assembly localAssembly = Assembly.GetExecutingAssembly();
                Stream transformStream = localAssembly.GetManifestResourceStream(resourceName);

                if (transformStream == null)
                {
                    throw new InvalidOperationException(string.Format("Failed to find a transform named {0}", resourceName));
                }

                return transformStream;
            }

            /// <summary>
            /// Each call compiles a new transform; GetMigrationReportTransform therefore compiles
            /// on every call rather than caching. Passing true enables debug information for the
            /// compiled stylesheet. Default XsltSettings keep the document() function and embedded
            /// script disabled. Includes and imports resolve through the transform resource
            /// resolver.
            /// </summary>
            internal static XslCompiledTransform LoadTransform(string shortName)
            {
                Contract.Requires(!string.IsNullOrEmpty(shortName));

                using (Stream stream = GetTransformStream(shortName))
                {
                    var transform = new XslCompiledTransform(true);
                    transform.Load(new XmlTextReader(stream), new XsltSettings(), new XmlResourceResolver(XmlResourceType.Transform));
                    return transform;
                }
            }
        }
    }
}
