/*
 * Integration tests that take the translation, settings registry, system environment, secret store
 * and supplemental data services from the shared Application by name and check each one end to
 * end. xUnit builds each class fixture once for the class and passes it to the constructor.
 * ManagementToolsKeyFixture points the registry at a scratch folder unless a path is already set,
 * then creates the key that the system environment reads. Several tests change state the whole
 * process sees, such as the registry key, the thread culture and temporary folders, and undo it in
 * finally blocks so later tests do not find it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Evtenia.Management;
using Evtenia.Management.Common;
using Evtenia.Management.Security;
using Evtenia.Management.Services;
using Evtenia.Management.Services.Com;
using Evtenia.Management.ThreatData;
using Microsoft.Win32;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// The Management Tools key that the installer creates, in a scratch registry folder (MONO_REGISTRY_PATH) unless
    /// the caller set one, as scripts/build-and-test.sh does.
    /// </summary>
    public sealed class ManagementToolsKeyFixture
    {
        /// <summary>
        /// The key that RegistryUtils opens: a 64-bit process names the Wow6432Node path itself.
        /// </summary>
        internal static readonly string ManagementToolsKey =
            @"SOFTWARE\" + (IntPtr.Size == 4 ? string.Empty : @"Wow6432Node\") + @"Evtenia\EE\Management Tools";

        /// <summary>
        /// The variable is set before the Registry call below, so that call already uses the
        /// scratch folder; a path the caller supplied is left as it is.
        /// </summary>
        public ManagementToolsKeyFixture()
        {
            // An empty value counts as unset; the folder name then carries a dash-free GUID, so
            // each run gets its own registry.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")))
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH",
                    Path.Combine(Path.GetTempPath(), "evtenia-registry-" + Guid.NewGuid().ToString("N")));
            }
            // CreateSubKey opens the key if it already exists, so building the fixture again is
            // harmless; the key is closed at once because the tests reopen it writable themselves.
            Registry.LocalMachine.CreateSubKey(ManagementToolsKey).Close();
        }
    }

    /// <summary>
    /// Translations, the settings registry, system variables, the secret store and supplemental data, each taken
    /// from the Application's services by its name in Objects.xml.
    /// </summary>
    public class EnvironmentTests : IClassFixture<ManagementToolsKeyFixture>, IClassFixture<ApplicationFixture>
    {
        /// <summary>
        /// Shared by every test of the class through ApplicationFixture, so what one test writes to
        /// these services can be seen by the next.
        /// </summary>
        private readonly Application application;

        /// <summary>
        /// The registry fixture is not read here; asking for it makes xUnit create it, and with it
        /// the key, for this class.
        /// </summary>
        public EnvironmentTests(ManagementToolsKeyFixture registry, ApplicationFixture fixture)
        {
            application = fixture.Application;
        }

        /// <summary>
        /// Casts whatever the name resolves to; a name bound to an object of another type throws
        /// InvalidCastException here.
        /// </summary>
        private T Service<T>(string name)
        {
            return (T)application.Services.GetService(name);
        }

        [Fact]
        public void TranslationIsLookedUpInTwoCulturesAndAfterSwitchCulture()
        {
            var translations = Service<ITranslationService>("TranslationService");

            // The seed data (SddmExceptions.xml, SupplementalTranslationData.xml) is imported on first use.
            translations.Initialize("de");
            Assert.Equal("Standardabonnement", translations.Translate("DefaultSubscriptionPolicyName", "Other", null));
            Assert.True(translations.SupportedCultures.Contains("en"));

            // CultureName is checked before the lookup, so a failed switch is reported as such
            // rather than as a wrong translation.
            translations.SwitchCulture("en");
            Assert.Equal("en", translations.CultureName);
            Assert.Equal("Default subscription", translations.Translate("DefaultSubscriptionPolicyName", "Other", null));

            // A "short" text that is missing falls back to the "none" one, and its insert is filled in.
            var failure = new TranslatableEntity("ProgramsTotalFailure", "SUMStatus");
            // The insert's key has to match the placeholder in the stored text for the server name
            // to appear in the rendered string.
            failure.Inserts.Add("ServerName", "server-1");
            Assert.Equal("The programs update on server-1 failed.", translations.Render(failure, "short"));

            // The default culture is the current one, without its region when only its language is there, and the
            // fallback culture when the current one is the invariant culture (Mono's under the C locale).
            CultureInfo current = Thread.CurrentThread.CurrentCulture;
            // The thread culture outlives this test on the same thread, so it is restored in
            // finally even when an assertion fails.
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // InitializeDefault reads the thread's current culture, so the culture has to be
                // set before each call.
                translations.InitializeDefault();
                Assert.Equal("de", translations.CultureName);
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                translations.InitializeDefault();
                Assert.Equal("en", translations.CultureName);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = current;
            }
        }

        [Fact]
        public void ChangedTranslationFileReplacesTheStoredTranslations()
        {
            // Starts from the embedded seed file, so the replacement file keeps every existing
            // translation and adds exactly one.
            var translations = Service<ITranslationService>("TranslationService");
            string seed;
            // The name is the full embedded-resource name; GetManifestResourceStream gives null
            // for an unknown name, and StreamReader then throws ArgumentNullException.
            using (var reader = new StreamReader(typeof(TranslationData).Assembly.GetManifestResourceStream(
                       "Evtenia.Management.Common.SupplementalTranslationData.xml")))
            {
                seed = reader.ReadToEnd();
            }

            // A random folder name keeps one run's update folder apart from another's.
            string root = Path.Combine(Path.GetTempPath(), "evtenia-update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "MSDC"));
            try
            {
                // Replacing the closing tag puts one English trans element just before it and
                // leaves the seed's entries untouched.
                File.WriteAllText(Path.Combine(root, "MSDC", "SupplementalTranslationData.xml"), seed.Replace("</Translations>",
                    "<trans name=\"Added\" group=\"Other\" type=\"none\" lang=\"en\">Added later</trans></Translations>"));
                Service<ISupplementalDataHandler>("SupplementalDataHandler").HandleSupplementalDataUpdate(root, DateTime.UtcNow.AddDays(-1));
            }
            finally
            {
                Directory.Delete(root, true);
            }

            // The culture is set explicitly because another test may have left the shared service
            // in a different culture.
            translations.SwitchCulture("en");
            Assert.Equal("Added later", translations.Translate("Added", "Other", null));
            // An entry from the seed still translates, so the stored translations were replaced by
            // the whole new file, not only by the added entry.
            Assert.Equal("Default subscription", translations.Translate("DefaultSubscriptionPolicyName", "Other", null));
        }

        [Fact]
        public void SettingsEntryIsCreatedChangedAndReadBack()
        {
            var settings = Service<ISettingsRegistryService>("SettingsRegistryService");
            // The GUID gives a name no earlier run used, so GetByName really has to create the
            // entry.
            string name = "Test" + Guid.NewGuid().ToString("N");

            // GetByName creates the missing entry.
            InUnitOfWork(settings, uow => settings.CreateSettingsRegistryRepository(uow).GetByName(name).Dictionary.Add("Colour", "red"));
            // Each step runs in its own unit of work, so every read follows a commit.
            InUnitOfWork(settings, uow =>
            {
                var entry = settings.CreateSettingsRegistryRepository(uow).GetByName(name);
                Assert.Equal("red", entry.Dictionary.ItemAt("Colour"));
                // SetAt replaces the value of a key that already exists, whereas Add was used for
                // the first write.
                entry.Dictionary.SetAt("Colour", "blue");
            });
            InUnitOfWork(settings, uow => Assert.Equal("blue", settings.CreateSettingsRegistryRepository(uow).GetByName(name).Dictionary.ItemAt("Colour")));
        }

        /// <summary>
        /// Commit runs only when the work returns normally; if an assertion inside it fails,
        /// nothing is committed.
        /// </summary>
        private static void InUnitOfWork(ISettingsRegistryService settings, Action<Evtenia.Management.DomainInfrastructure.IUnitOfWork> work)
        {
            var uow = settings.CreateUnitOfWork();
            work(uow);
            uow.Commit();
        }

        [Fact]
        public void SystemVariablesOfEachKindAreSetAndReadBackAndAReadOnlyOneIsRefused()
        {
            var environment = Service<ISystemEnvironment>("SystemEnvironment");
            try
            {
                environment.SetStringValue("AuthoritativeServer", "server-1");
                Assert.Equal("server-1", environment.GetStringValue("AuthoritativeServer"));

                int number;
                // The Try methods report success through their return value, which is how a
                // refused write shows up.
                Assert.True(environment.TrySetNumericValue("MigrationInProgress", 2));
                Assert.True(environment.TryGetNumericValue("MigrationInProgress", out number));
                Assert.Equal(2, number);

                // An absent flag reads as its default.
                Assert.False(environment.GetBoolValue("AcceptCurrencyDataOnlyFromAuthoritativeServer"));

                // Configurable variables are set in the registry by the administrator; the server refuses to write them.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ManagementToolsKeyFixture.ManagementToolsKey, true))
                {
                    // Written straight to the key, as an administrator would, as a DWord of 1.
                    key.SetValue("EnableMigration", 1, RegistryValueKind.DWord);
                    key.SetValue("FeedbackUrl", "https://feedback.example/scc/", RegistryValueKind.String);
                }
                Assert.True(environment.GetBoolValue("EnableMigration"));
                Assert.True(environment.IsReadOnly("EnableMigration"));
                // The refused write returns false, and the value stays as it was, which the next
                // assertion checks.
                Assert.False(environment.TrySetBoolValue("EnableMigration", false));
                Assert.True(environment.GetBoolValue("EnableMigration"));

                // IsSmallBusinessInstallation is derived from the feedback URL.
                Assert.True(environment.GetBoolValue("IsSmallBusinessInstallation"));
            }
            finally
            {
                // The registry is the process's: the update manager's tests must not find these set.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ManagementToolsKeyFixture.ManagementToolsKey, true))
                {
                    // DeleteValue with false does not throw for a missing value, so cleanup also
                    // works when the test failed before writing some of them.
                    foreach (string name in new[] { "AuthoritativeServer", "MigrationInProgress", "EnableMigration", "FeedbackUrl" })
                    {
                        key.DeleteValue(name, false);
                    }
                }
            }
        }

        [Fact]
        public void SecretIsAddedRetrievedExportedRemovedImportedAndRendered()
        {
            var store = Service<ISecretStore>("SecretStore");
            var exporter = Service<ISecretStoreExporter>("SecretStoreExporter");
            var renderer = Service<ISecretRenderer>("SecretRenderer");

            // AddSecret takes the secret Base64-encoded and returns a ticket; RetrieveSecret gives
            // back the decoded text, whose angle brackets test the escaping below.
            string ticket = store.AddSecret(Convert.ToBase64String(Encoding.UTF8.GetBytes("p@ss<word>")), false);
            Assert.Equal("p@ss<word>", store.RetrieveSecret(ticket));

            // The backup folder is the installer's to create.
            string backupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                               "Evtenia", "ManagementServer", "Backup");
            // Export writes into this folder by bare file name, so the folder has to exist first.
            Directory.CreateDirectory(backupFolder);
            string fileName = "secrets-" + Guid.NewGuid().ToString("N") + ".xml";
            try
            {
                exporter.Export(fileName);
                store.RemoveSecret(ticket);
                // A removed ticket reads back as an empty string rather than throwing.
                Assert.Equal(string.Empty, store.RetrieveSecret(ticket));

                // Import restores the secret under its old ticket, so the same ticket resolves
                // again.
                exporter.Import(fileName);
                Assert.Equal("p@ss<word>", store.RetrieveSecret(ticket));
            }
            finally
            {
                File.Delete(Path.Combine(backupFolder, fileName));
            }

            // TransformXml replaces the ticket inside the element with the secret, XML-escaped.
            Assert.Equal("<password>p@ss&lt;word&gt;</password>", renderer.TransformXml("<password>" + ticket + "</password>"));
            // A temporary secret from the collector is resolved by the same renderer as a stored
            // one.
            string temporary = Service<ISecretCollector>("SecretCollector")
                .AddTemporarySecret(Convert.ToBase64String(Encoding.UTF8.GetBytes("for now")), false);
            // Transform replaces both tickets in one string and does no escaping.
            Assert.Equal("p@ss<word> for now", renderer.Transform(ticket + " " + temporary));
        }

        /// <summary>
        /// Keeps each byte array passed to Import in the order received, for comparison after the
        /// update.
        /// </summary>
        private sealed class RecordingImporter : IThreatDataImporter
        {
            public readonly List<byte[]> Imported = new List<byte[]>();

            public void Import(byte[] threatDataArg)
            {
                Imported.Add(threatDataArg);
            }
        }

        [Fact]
        public void SupplementalFileChangeFiresItsCallbackOnceAndThreatDataReachesItsImporter()
        {
            var handler = Service<ISupplementalDataHandler>("SupplementalDataHandler");
            var importer = new RecordingImporter();
            // The importer is set on the shared service and stays there for the rest of the
            // process.
            Service<IThreatDataService>("ThreatDataService").ThreatDataImporter = importer;

            string root = Path.Combine(Path.GetTempPath(), "evtenia-update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "MSDC"));
            string fileName = "test-" + Guid.NewGuid().ToString("N") + ".xml";
            string file = Path.Combine(root, "MSDC", fileName);
            int calls = 0;
            // The interest is given as a path relative to the update root, with a forward slash;
            // the callback only counts its calls.
            handler.RegisterInterestInFile("MSDC/" + fileName, (info, data) => calls++);
            try
            {
                File.WriteAllText(file, "one");
                // The bytes of this file are expected to reach the importer unchanged.
                File.WriteAllBytes(Path.Combine(root, "MSDC", "vvf.xml"), new byte[] { 1, 2, 3 });
                DateTime update = DateTime.UtcNow;
                handler.HandleSupplementalDataUpdate(root, update);
                // A later update that leaves the files as they were fires nothing.
                handler.HandleSupplementalDataUpdate(root, update.AddMinutes(1));
                Assert.Equal(1, calls);
                // Assert.Equal compares the arrays element by element, so one import of exactly
                // these three bytes is required.
                Assert.Equal(new[] { new byte[] { 1, 2, 3 } }, importer.Imported);

                File.WriteAllText(file, "two");
                // Setting the write time explicitly puts it after the first update whatever the
                // file system's clock resolution.
                File.SetLastWriteTimeUtc(file, update.AddMinutes(2));
                handler.HandleSupplementalDataUpdate(root, update.AddMinutes(3));
                // The changed file fires its callback once more, two calls in all.
                Assert.Equal(2, calls);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
