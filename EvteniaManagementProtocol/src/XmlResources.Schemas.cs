/*
 * Loads the XSD files embedded in this assembly into XmlSchema objects, both as one compiled
 * XmlSchemaSet and as one property per schema. A whitespace-separated list of resource names is
 * split into an array. Each name is read into AllSchemas, then each name is read again and
 * assigned to its property strictly by its position in that list. GetSchemaStream maps a short
 * name to a manifest resource in the assembly's Schemas folder, and LoadSchema parses it, turning
 * any load problem into an exception. All of this runs once, in the static constructor, so one
 * missing or invalid resource makes the whole class fail to initialise.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using Evtenia.Management.Protocol.TamperProtection;

namespace Evtenia.Management.Protocol
{
    public static partial class XmlResources
    {
        /// <summary>
        /// Takes the simple assembly name, the text before the first comma of the full name: "Name,
        /// Version=..., Culture=..." gives "Name". It is the prefix of every resource name here and
        /// in Transforms.
        /// </summary>
        private static string assemblyShortName = Assembly.GetExecutingAssembly().FullName.Split(',')[0];

        public static class Schemas
        {
            /// <summary>
            /// Each name must match an embedded resource exactly, because manifest resource lookup
            /// is case-sensitive. The order is also binding: the static constructor assigns the
            /// properties by index into this list, so a name added or moved here needs its property
            /// assignment at the same position.
            /// </summary>
            private const string SchemaResourceNames = @"
                AncillaryProductData.xsd
                Applications.xsd
                AutoUpdateStatus.xsd
                BootstrapData.xsd
                common.xsd
                Correlation.xsd
                csc.xsd
                DataControl.xsd
                DataExchange.xsd
                DeviceControl.xsd
                DeviceTypes.xsd
                EMLibraryMigrationData.xsd
                EMLibraryMigrationReport.xsd
                FileTypes.xsd
                GenericEventMessage.xsd
                LegacyUpdatingPolicy.xsd
                nac-policy.xsd
                NACStatus.xsd
                patch.xsd
                PatchManagement.xsd
                Policy.xsd
                PredefinedContentConditions.xsd
                ReportingConfiguration.xsd
                ReportingSchedule.xsd
                SDDM.xsd
                ServerSummaryData.xsd
                Status.xsd
                SubscriptionData.xsd
                SubscriptionPolicy.xsd
                TamperProtectionPolicy.xsd
                TamperProtectionStatus.xsd
                translation.xsd
                UpdateHierarchyData.xsd
                UpdatingPolicy.xsd
                WebControl.xsd
                Encryption.xsd
                Event.xsd
                ";

            /// <summary>
            /// Splitting on single whitespace characters turns each run of spaces and line breaks
            /// into empty strings, which the filter drops. "\n    common.xsd\n" leaves only
            /// "common.xsd".
            /// </summary>
            private static readonly string[] SchemaResourceNamesList =
                new Regex("[ \n\r\t]").Split(SchemaResourceNames).Where(match => match.Trim().Length > 0).ToArray();

            /// <summary>
            /// The set of XML schema definitions built from the resources in the schemas namespace.
            /// AllSchemas.Compile() is called at the end of <see cref="Schemas"/> initialisation.
            /// </summary>
            public static XmlSchemaSet AllSchemas { get; private set; }
            /// <summary>
            /// Each of these properties holds a schema read separately from the copy added to
            /// AllSchemas. Scribes that build their own sets add these instances, not the ones
            /// inside AllSchemas.
            /// </summary>
            public static XmlSchema AncillaryProductData { get; private set; }
            public static XmlSchema Applications { get; private set; }
            public static XmlSchema AutoUpdate { get; private set; }
            public static XmlSchema BootstrapData { get; private set; }
            public static XmlSchema Common { get; private set; }
            public static XmlSchema Correlation { get; private set; }
            public static XmlSchema ClientSideComparison { get; private set; }
            public static XmlSchema DataControl { get; private set; }
            public static XmlSchema DataExchange { get; private set; }
            public static XmlSchema DeviceControl { get; private set; }
            public static XmlSchema DeviceTypes { get; private set; }
            public static XmlSchema EMLibraryMigrationData { get; private set; }
            public static XmlSchema EMLibraryMigrationReport { get; private set; }
            public static XmlSchema FileTypes { get; private set; }
            public static XmlSchema GenericEventMessage { get; private set; }
            public static XmlSchema LegacyUpdatingPolicy { get; private set; }
            public static XmlSchema NacPolicy { get; private set; }
            public static XmlSchema NacStatus { get; private set; }
            public static XmlSchema Patch { get; private set; }
            public static XmlSchema PatchManagement { get; private set; }
            public static XmlSchema Policy { get; private set; }
            public static XmlSchema PredefinedContentConditions { get; private set; }
            public static XmlSchema ReportingConfiguration { get; private set; }
            public static XmlSchema ReportingSchedule { get; private set; }
            public static XmlSchema Sddm { get; private set; }
            public static XmlSchema ServerSummaryData { get; private set; }
            public static XmlSchema Status { get; private set; }
            public static XmlSchema SubscriptionData { get; private set; }
            public static XmlSchema SubscriptionPolicy { get; private set; }
            public static XmlSchema TamperProtectionPolicy { get; private set; }
            public static XmlSchema TamperProtectionStatus { get; private set; }
            public static XmlSchema Translation { get; private set; }
            public static XmlSchema UpdateHierarchyData { get; private set; }
            public static XmlSchema UpdatingPolicy { get; private set; }
            public static XmlSchema WebControl { get; private set; }
            public static XmlSchema Encryption { get; private set; }
            public static XmlSchema Event { get; private set; }

            /// <summary>
            /// Runs on first access to Schemas, for example when Scribe passes AllSchemas to its
            /// base. Any exception thrown here reaches callers as a TypeInitializationException,
            /// and the class stays unusable for the rest of the process.
            /// </summary>
            static Schemas()
            {
                Assembly localAssembly = Assembly.GetExecutingAssembly();

                AllSchemas = new XmlSchemaSet();
                // Set before any Add or Compile, so that references between schemas in the set are
                // resolved through this resolver rather than the default one.
                AllSchemas.XmlResolver = new XmlResourceResolver(XmlResourceType.Schema);
                int currentSchema = 0;

                foreach (string schemaPath in SchemaResourceNamesList)
                {
                    AllSchemas.Add(Schemas.LoadSchema(schemaPath));
                }

                currentSchema = 0;
                // From here on, each assignment consumes the next index. With 37 names, index 6 is
                // csc.xsd, which becomes ClientSideComparison, and index 2 is
                // AutoUpdateStatus.xsd, which becomes AutoUpdate.
                AncillaryProductData = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                Applications = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                AutoUpdate = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                BootstrapData = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                Common = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                Correlation = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                ClientSideComparison = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                DataControl = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                DataExchange = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                DeviceControl = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                DeviceTypes = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                EMLibraryMigrationData = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                EMLibraryMigrationReport = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                FileTypes = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                GenericEventMessage = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                LegacyUpdatingPolicy = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                NacPolicy = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                NacStatus = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                Patch = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                PatchManagement = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                Policy = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                PredefinedContentConditions = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                ReportingConfiguration = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                ReportingSchedule = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                Sddm = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                ServerSummaryData = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                Status = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                SubscriptionData = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                SubscriptionPolicy = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                TamperProtectionPolicy = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                TamperProtectionStatus = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                Translation = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                UpdateHierarchyData = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                UpdatingPolicy = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                WebControl = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                Encryption = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);
                Event = Schemas.LoadSchema(SchemaResourceNamesList[currentSchema++]);

                // Confirms that every listed name was assigned to a property. A name added to the
                // list without its own assignment leaves currentSchema short of the array length.
                Contract.Assert(currentSchema == SchemaResourceNamesList.Length, "Expect all top-level schema instances to be initialised.");

                // Compiled only after all 37 schemas are in the set, so that cross-schema
                // references can resolve. Because no validation handler is attached to the set,
                // errors found here throw.
                AllSchemas.Compile();
            }

            /// <summary>
            /// Builds the resource name as "&lt;assembly&gt;.Schemas.&lt;shortName&gt;", so
            /// "SDDM.xsd" is looked up as "&lt;assembly&gt;.Schemas.SDDM.xsd". The caller owns the
            /// returned stream and must dispose it.
            /// </summary>
            internal static Stream GetSchemaStream(string shortName)
            {
                Contract.Requires(!String.IsNullOrEmpty(shortName));

                string resourceName = assemblyShortName + ".Schemas." + shortName;
                Assembly localAssembly = Assembly.GetExecutingAssembly();
                Stream schemaStream = localAssembly.GetManifestResourceStream(resourceName);

                // A null stream means no resource has that name. It is reported as
                // InvalidOperationException, the same type Transforms.GetMigrationReportTransform
                // catches for its own lookups.
                if (schemaStream == null)
                {
                    throw new InvalidOperationException(string.Format("Failed to find a schema named {0}", resourceName));
                }
                return schemaStream;
            }

            /// <summary>
            /// Reads a single schema without compiling it. The result carries no knowledge of other
            /// schemas until it is added to a set and compiled.
            /// </summary>
            internal static XmlSchema LoadSchema(string shortName)
            {
                Contract.Requires(!String.IsNullOrEmpty(shortName));

                // Throws on every validation event, warnings included, so a schema that reads with
                // warnings is rejected rather than loaded.
                ValidationEventHandler schemaLoadErrorHandler = delegate(object sender, ValidationEventArgs e)
                {
                    throw new InvalidOperationException("Error loading schema: " + e.Message);
                };

                // The stream is disposed once XmlSchema.Read has consumed it. The returned schema
                // keeps no reference to the stream.
                using (Stream schemaStream = GetSchemaStream(shortName))
                {
                    XmlSchema set = XmlSchema.Read(schemaStream, schemaLoadErrorHandler);
                    Contract.Ensures(set != null);
                    return set;
                }
            }
        }
    }
}
