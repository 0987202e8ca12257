/*
 * Exercises the dynamic data catalogues and the device control services as the application
 * fixture's service graph hands them out, against a live database. The catalogue tests check
 * localised names with English fallback, and check that a database row takes precedence over an
 * embedded resource; that row is written, read through a freshly built service and put back in a
 * finally block. The policy tests create policies in an edit session, save them and read them back
 * through separate service instances. They count audit rows with a direct SQL query and copy
 * policies. They also apply exemptions across policies while a recording IPolicies stands in for
 * the host.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Evtenia.Management;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DeviceControl;
using Evtenia.Management.DynamicData;
using Evtenia.Management.Services;
using Evtenia.Management.Utils;
using Spring.Context.Support;
using Xunit;
using Accessibility = Evtenia.Management.DeviceControl.Accessibility;
using IDeviceType = Evtenia.Management.DeviceControl.IDeviceType;

namespace Evtenia.Tests
{
    /// <summary>
    /// The dynamic data catalogues (Evtenia.Management.Services DynamicData.Service over Evtenia.Management.DynamicData) and device control (Evtenia.Management.DeviceControl over Evtenia.Management.Data.DeviceControl) as the
    /// Application's services hand them out, against the database of scripts/database.sh. They run alone: the
    /// catalogues are read through the graph's one shared database session, which is not made for parallel callers.
    /// </summary>
    [Collection(nameof(DeviceControlTests))]
    public class DeviceControlTests : IClassFixture<ApplicationFixture>
    {
        private readonly ApplicationFixture fixture;
        /// <summary>
        /// Holds a random eight-hex-digit suffix taken from the GUID's 32-digit "N" form. xUnit
        /// builds a new class instance for every test, so each test gets its own policy name, and
        /// rows left in the database by earlier runs do not clash with it.
        /// </summary>
        private readonly string name = "Laptops " + Guid.NewGuid().ToString("N").Substring(0, 8);

        public DeviceControlTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void CataloguesComeFromTheEmbeddedResourcesInTheLanguageAskedForOrEnglish()
        {
            // The service is looked up by name from the application's service container and cast
            // to the catalogue interface.
            var service = (IService)fixture.Application.Services.GetService("DynamicDataService");

            IDeviceTypeCategory storage = service.DeviceTypeCategories.Single(c => c.Name == "storage");
            // The storage category has a German name, so that name is returned directly.
            Assert.Equal("Speicher", storage.GetLocalisedName("de"));
            Assert.Equal(new[] { "removableStorage", "opticalDrive" },
                         storage.DeviceTypes.Where(t => t.VisibleForDataControl).Select(t => t.Name));
            // The floppy drive has no German name, so asking for "de" falls back to the English
            // one.
            Assert.Equal("Floppy drive", storage.DeviceTypes.Single(t => t.Name == "floppyDrive").GetLocalisedName("de"));
            // The name lookup is case sensitive: "wireless" gives 10, while "Wireless" gives null
            // rather than throwing.
            Assert.Equal(10, service.GetDeviceTypeId("wireless"));
            Assert.Null(service.GetDeviceTypeId("Wireless"));

            Assert.Equal("Archiv", service.FileTypeCategories.Single(c => c.Name == "archive").GetLocalisedName("de"));
            // Single requires exactly one application category flagged for data control.
            IApplicationCategory browser = service.ApplicationCategories.Single(c => c.VisibleForDataControl);
            Assert.Equal(new[] { "firefox.exe", "iexplore.exe" }, browser.Applications.Select(a => a.Name));
            // Tag category 1 is picked by Id, and its TagValues indexer is then read with the key
            // 101.
            Assert.Equal("Finanzdaten", service.AvailableTags.Single(c => c.Id == 1).TagValues[101].GetLocalisedName("de"));
        }

        /// <summary>
        /// A row "DynamicData.DeviceTypes" in the database comes before the resource. The Application's DynamicData
        /// service is a singleton that keeps what it first read, so a second one over the same graph objects reads
        /// afresh; the row holds the resource's device types and one more, so that service sees no difference.
        /// </summary>
        [Fact]
        public void ADatabaseRowOfDeviceTypesComesBeforeTheResource()
        {
            string deviceTypes;
            // Reads the embedded device type catalogue straight from the services assembly, so the
            // database row can start from the same content.
            using (var resource = new StreamReader(typeof(ServicesCore).Assembly.GetManifestResourceStream("Evtenia.Management.Services.DynamicData.DeviceTypes.xml")))
            {
                // Raises the version attribute from 1 to 2 and inserts a tapeDrive type with id 40
                // and only an English name. string.Replace rewrites every occurrence of the
                // closing category tag.
                deviceTypes = resource.ReadToEnd().Replace("version=\"1\"", "version=\"2\"").Replace("</deviceTypeCategory>",
                    "<deviceType name=\"tapeDrive\" id=\"40\"><localisedNames><localisedName languageCode=\"en\" name=\"Tape drive\"/></localisedNames></deviceType></deviceTypeCategory>");
            }
            // Reads the shared Spring application context, from which the DAO factory holder and
            // the supplemental data handler are fetched by object name.
            var context = ContextRegistry.GetContext();
            var daoFactoryHolder = (IDaoFactoryHolder<IDaoFactory<IDataSourceDao>>)context.GetObject("DataSourceDaoFactoryHolder");
            string version;
            // Keeps the current row content and its version (returned through the out parameter),
            // so the finally block can write them back.
            string saved = DataSourceAccessor.Load("DynamicData.DeviceTypes", out version, daoFactoryHolder.DaoFactory);
            // Saved with version "2", the same value written into the XML's version attribute.
            DataSourceAccessor.Save("DynamicData.DeviceTypes", deviceTypes, "2", daoFactoryHolder.DaoFactory);
            try
            {
                // Built directly over the context's handler and DAO holder, so it reads the
                // catalogue afresh instead of reusing what the singleton already holds.
                var service = new Evtenia.Management.Services.DynamicData.Service(
                    (ISupplementalDataHandler)context.GetObject("SupplementalDataHandler"), daoFactoryHolder);

                Assert.Equal(40, service.GetDeviceTypeId("tapeDrive"));
                // The appended type is the last one in the first category. Asking for German falls
                // back to its only English name.
                Assert.Equal("Tape drive", service.DeviceTypeCategories.First().DeviceTypes.Last().GetLocalisedName("de"));
                // The file type catalogue has no database row here, so it still comes from the
                // resource.
                Assert.Equal("Archiv", service.FileTypeCategories.Single(c => c.Name == "archive").GetLocalisedName("de"));
            }
            finally
            {
                // Runs in finally, so a failed assertion does not leave the modified row behind
                // for other tests.
                DataSourceAccessor.Save("DynamicData.DeviceTypes", saved, version, daoFactoryHolder.DaoFactory);
            }
        }

        [Fact]
        public void APolicyWithAnAccessLevelAndAnExemptionIsSavedAuditedReadBackAndCopied()
        {
            // Cast to the concrete core type so that a user session can be set. The session has
            // sub-estate 1 and a fresh session id.
            var clientServices = (ClientServicesCore)fixture.Application.ClientServices;
            clientServices.UserSession = new UserSession { ActiveSubEstate = 1, SessionId = Guid.NewGuid().ToString() };
            var service = (IDeviceControlService)clientServices.GetService("DeviceControlService");
            Assert.True(service.DefaultPolicy.IsDefaultPolicy);

            // Changes are only persisted between BeginEdit and Session.Save.
            service.Session.BeginEdit();
            IDeviceControlPolicy policy = service.CreatePolicy();
            policy.Name = name;
            // Device types are addressed by category name and type name.
            IDeviceType storage = policy.DeviceCategories.GetDeviceType("storage", "removableStorage");
            storage.AccessLevel = Accessibility.Block;
            // GetDevice takes the device type, device id, instance id and description. The
            // exemption only takes effect once it is added to the type's Exemptions collection.
            IExemption exemption = service.CreateExemption(service.GetDevice(storage, @"USB\VID_0781", "4C5300", "Stick"));
            exemption.AccessLevel = Accessibility.ReadOnly;
            storage.Exemptions.Add(exemption);
            service.Session.Save();

            // A service from the server-side services, separate from the editing client one, is
            // used to read the saved policy back.
            var reader = (IDeviceControlService)fixture.Application.Services.GetService("DeviceControlService");
            Assert.Contains(name, reader.GetPolicyNames());
            IDeviceType stored = reader.GetPolicy(name).DeviceCategories.GetDeviceType("storage", "removableStorage");
            Assert.Equal(Accessibility.Block, stored.AccessLevel);
            Assert.Equal(Accessibility.ReadOnly, stored.Exemptions.ItemAt(0).AccessLevel);
            Assert.Equal("4C5300", stored.Exemptions.ItemAt(0).Device.InstanceId);
            // A device type left untouched keeps the Allow level.
            Assert.Equal(Accessibility.Allow, reader.GetPolicy(name).DeviceCategories.GetDeviceType("network", "wireless").AccessLevel);
            // Exactly one successful Updated audit event exists for this policy name after the
            // first save.
            Assert.Equal(1, AuditedUpdates(name));
            // A policy that is only read back is neither written nor audited again when its session is saved.
            service.Session.BeginEdit();
            // The returned policy is discarded; it is loaded into the session only so the next
            // save has something unchanged to skip.
            service.GetPolicy(name);
            service.Session.Save();
            Assert.Equal(1, AuditedUpdates(name));

            reader.Session.BeginEdit();
            // The copy is made within the reader's own edit session and persisted by its Save.
            reader.CopyPolicy(name, name + " copy");
            reader.Session.Save();

            // Fetches yet another service instance, so the copy is read from what was stored.
            var copy = ((IDeviceControlService)fixture.Application.Services.GetService("DeviceControlService")).GetPolicy(name + " copy");
            IDeviceType copied = copy.DeviceCategories.GetDeviceType("storage", "removableStorage");
            Assert.Equal(Accessibility.Block, copied.AccessLevel);
            // The exemption's device id is carried over to the copy.
            Assert.Equal(@"USB\VID_0781", copied.Exemptions.ItemAt(0).Device.DeviceId);
        }

        /// <summary>
        /// The factory configuration is read from a throwaway policy; a nameless one left in the session would
        /// make the next new policy's (equally empty) name a duplicate.
        /// </summary>
        [Fact]
        public void APolicyNameInUseInTheSessionIsRefused()
        {
            var service = (IDeviceControlService)fixture.Application.Services.GetService("DeviceControlService");
            // FactoryConfiguration is a serialized policy string; its default device access is
            // allowed.
            Assert.Contains("access=\"allowed\"", service.FactoryConfiguration);

            service.Session.BeginEdit();
            service.CreatePolicy().Name = name;
            IDeviceControlPolicy second = service.CreatePolicy();
            // The first unsaved policy already holds this name in the session, so assigning it to
            // a second one throws DuplicateNameException.
            Assert.Throws<DuplicateNameException>(() => second.Name = name);
            // Cancel discards both policies, so nothing reaches the database.
            service.Session.Cancel();
        }

        /// <summary>
        /// An exemption applied to the policies reaches each policy that does not exempt the device yet, and the
        /// policies go out through the host's IPolicies; while the host has set none, nothing is sent.
        /// </summary>
        [Fact]
        public void AnExemptionAppliedToThePoliciesReachesThemAndGoesOutThroughTheHostsPolicies()
        {
            // The dynamic data service carries the host's Policies hook that
            // ApplyExemptionToPolicies sends through.
            var dynamicData = (IService)fixture.Application.Services.GetService("DynamicDataService");
            var service = (IDeviceControlService)fixture.Application.Services.GetService("DeviceControlService");
            Assert.NotNull(service.DefaultPolicy);
            service.Session.BeginEdit();
            service.CreatePolicy().Name = name;
            // Saving first gives the exemption a named, stored policy to reach.
            service.Session.Save();

            // Takes the first device type of the network category; the assertions below expect
            // this to be the wireless type.
            IDeviceType wireless = service.GetDeviceCategories().Single(c => c.Id == "network").DeviceTypes.ItemAt(0);
            // The test's unique name serves as the instance id, so no stored policy exempts this
            // device yet.
            IDevice device = service.GetDevice(wireless, @"PCI\VEN_8086", name, "Wi-Fi card");
            var sent = new SentPolicies();
            // Installs the recording double so that the send can be observed.
            dynamicData.Policies = sent;
            try
            {
                service.ApplyExemptionToPolicies(device, Accessibility.Block, ExemptPolicyLevel.PoliciesWhichDeviceIsNotYetExempt);
            }
            finally
            {
                // Cleared in finally so that later calls, and other tests, run with no host
                // policies set.
                dynamicData.Policies = null;
            }
            // This second call runs with no host policies set, so nothing is recorded. The device
            // is by now exempt in the policy, so the Allow level does not replace the Block one,
            // as the assertions below confirm.
            service.ApplyExemptionToPolicies(device, Accessibility.Allow, ExemptPolicyLevel.PoliciesWhichDeviceIsNotYetExempt);

            // Assert.Single requires that exactly one send happened, for the device control policy
            // type.
            Assert.Equal(PolicyType.DeviceControl, Assert.Single(sent.Types));
            Assert.Contains(name, sent.Names);
            var reader = (IDeviceControlService)fixture.Application.Services.GetService("DeviceControlService");
            // Read through a fresh service so that the stored result is checked.
            IExemptionCollection exemptions = reader.GetPolicy(name).DeviceCategories.GetDeviceType("network", "wireless").Exemptions;
            Assert.Equal(1, exemptions.Count);
            Assert.Equal(Accessibility.Block, exemptions.ItemAt(0).AccessLevel);
        }

        /// <summary>
        /// Stands in for the host's policy sender and records the type and names of every
        /// SendOutPolicies call.
        /// </summary>
        internal sealed class SentPolicies : IPolicies
        {
            public readonly List<PolicyType> Types = new List<PolicyType>();
            public readonly List<string> Names = new List<string>();

            public void SendOutPolicies(PolicyType typeArg, IStringCollection policyNamesArg, SendMode sendModeArg)
            {
                Types.Add(typeArg);
                // Cast<string> turns the string collection's items into strings for AddRange.
                Names.AddRange(policyNamesArg.Cast<string>());
            }
        }

        /// <summary>
        /// Counts the successful Updated audit rows for a target name directly in the database,
        /// using the fixture's connection string and a parameterised query.
        /// </summary>
        private int AuditedUpdates(string targetName)
        {
            using (var connection = new SqlConnection(fixture.ConnectionString))
            {
                connection.Open();
                var command = new SqlCommand("SELECT COUNT(*) FROM dbo.AuditEvents WHERE TargetName = @TargetName AND Action = @Action AND Succeeded = @Succeeded", connection);
                command.Parameters.AddWithValue("@TargetName", targetName);
                // The enum is sent as its integer value.
                command.Parameters.AddWithValue("@Action", (int)AuditAction.Updated);
                command.Parameters.AddWithValue("@Succeeded", true);
                // ExecuteScalar returns the count as an object, which Convert.ToInt32 turns into
                // an int.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }
    }

    /// <summary>
    /// Uses the same nameof string as the Collection attribute on the test class, which is what
    /// binds the class to this definition.
    /// </summary>
    [CollectionDefinition(nameof(DeviceControlTests), DisableParallelization = true)]
    public class DeviceControlTestsCollection
    {
    }
}
