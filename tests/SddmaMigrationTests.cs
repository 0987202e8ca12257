/*
 * Integration tests that drive the management Application the way its host does, and check what
 * comes out in the database, the registry and the replies. Outgoing packets reach SendDataPackets
 * through the Messaging sink and are collected in a locked list. AwaitRequest polls that list, and
 * Reply answers a captured request by sending an update-manager event that carries the same
 * correlation ID back in through Send. Most tests follow the same order: a status packet makes a
 * server known, then each request is awaited and answered in turn, and finally the result is
 * polled from repositories or tables. Servers, lines and policy names get fresh GUID-based names,
 * so tests that share the fixture's database don't collide. The registry flags used are set only
 * around the steps that need them and are removed afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Evtenia.Management;
using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Services.Com;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// The update manager's migration of a legacy server, metadata exchange with its licence alert and version rollover,
    /// legacy policy export, bootstrap data and proxy details, driven as the host drives them: requests going out through
    /// the Application's sink, the servers' replies coming back as update-manager events through its Messaging, and its
    /// services taken by name.
    /// </summary>
    public class SddmaMigrationTests : IClassFixture<ManagementToolsKeyFixture>, IClassFixture<ApplicationFixture>, IMessagingEvents
    {
        /// <summary>
        /// Default namespace of the EntityEvent envelopes built by Reply and AnnounceMetadata, and
        /// of the action element whose correlationID Reply reads.
        /// </summary>
        private const string SddmNs = "http://www.evtenia.com/msys/sddm/sddm.xsd";
        /// <summary>
        /// Namespace the MigrationData payload declares, so that it does not inherit SddmNs from
        /// the envelope around it.
        /// </summary>
        private const string MigrationDataNs = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd";

        /// <summary>
        /// Shared by every test in the class, so database rows and the Application's services
        /// persist from one test to the next.
        /// </summary>
        private readonly ApplicationFixture fixture;
        /// <summary>
        /// Each entry is the RMS address a packet went to, paired with the request element found in
        /// it. SendDataPackets adds entries and AwaitRequest removes them, both under a lock on
        /// this list.
        /// </summary>
        private readonly List<Tuple<string, XElement>> actions = new List<Tuple<string, XElement>>();

        public SddmaMigrationTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
            // The Application has one sink, and each test instance points it at itself, so
            // outgoing packets fill the list of the test that is running now.
            fixture.Application.Messaging.Sink = this;
        }

        /// <summary>Keeps each DoAction packet (address and request element) and policy sent; requests go out from worker threads too.</summary>
        public void SendDataPackets(string[] rmsAddressesArg, string[] applicationsArg, PacketType[] typesArg, object[] dataArg)
        {
            // The same lock is taken by AwaitRequest and by the assertions, so no test reads the
            // list while a worker thread is adding to it.
            lock (actions)
            {
                // The four arrays are parallel: index i gives the address, application, type and
                // data of one packet.
                for (int i = 0; i < dataArg.Length; i++)
                {
                    if (typesArg[i] == PacketType.DoAction)
                    {
                        // The data is UTF-8 XML whose root must wrap exactly one request element;
                        // Single throws if there is none or more than one.
                        XElement doAction = XElement.Parse(Encoding.UTF8.GetString((byte[])dataArg[i]));
                        // Only the inner request is kept, so AwaitRequest matches local names such
                        // as MigrationCheckRequest directly.
                        actions.Add(Tuple.Create(rmsAddressesArg[i], doAction.Elements().Single()));
                    }
                    else if (typesArg[i] == PacketType.ApplyPolicy)
                    {
                        // The first four bytes are read as the policy type, using the machine's
                        // byte order. They are wrapped in an element named ApplyPolicy so it can
                        // be awaited like a request and cast back to int. Packets of any other
                        // type are dropped.
                        actions.Add(Tuple.Create(rmsAddressesArg[i], new XElement("ApplyPolicy", BitConverter.ToInt32((byte[])dataArg[i], 0))));
                    }
                }
            }
        }

        /// <summary>
        /// Services are looked up by name and cast by the caller to the interface it needs.
        /// </summary>
        private object Service(string name)
        {
            return fixture.Application.Services.GetService(name);
        }

        /// <summary>A server the host knows, discovered through the example host's update-manager status; gives its identity tag.</summary>
        private string NewServer(out string address)
        {
            string name = "MIG" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            address = "rms://" + name.ToLowerInvariant();
            // The host row goes in before the status, so the status arrives from a computer the
            // host already knows.
            fixture.Query("INSERT INTO dbo.ComputerHost (Name, RmsAddress) VALUES (@p0, @p1)", name, address);
            // The query on the next line runs as soon as Send returns, so it relies on the status
            // having been processed by then.
            Send(address, PacketType.Status, StatusPacket);
            // Single throws unless exactly one update-manager row was created for this address.
            return (string)fixture.Query("SELECT IdentityTag FROM dbo.SDDMServer WHERE RmsAddress = @p0", address).Single()[0];
        }

        /// <summary>The example host's update-manager status packet.</summary>
        private static string StatusPacket
        {
            // Read from the packets folder beside the test binaries on every access, so callers
            // can run Replace on a fresh copy each time.
            get { return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "packets", "sddm-status.xml")); }
        }

        private void Send(string address, PacketType type, string xml)
        {
            // Wraps one packet in single-element parallel arrays under the application name SDDM.
            fixture.Application.Messaging.SyncronouslyProcessDataPackets(new[] { address }, new[] { "SDDM" },
                new[] { type }, new object[] { Encoding.UTF8.GetBytes(xml) });
        }

        /// <summary>Sends the server's reply to a request, as an update-manager event carrying its correlation id.</summary>
        private void Reply(string address, XElement request, string replyName, string content)
        {
            // The cast to string gives null when the attribute is missing, and the concatenation
            // then writes an empty correlationID.
            string id = (string)request.Element(XName.Get("action", SddmNs)).Attribute("correlationID");
            // For the reply name DeleteMigrationDataReply and the content <MigrationDataDeleted/>,
            // this builds EntityEvent > DeleteMigrationDataReply > (actionReply correlationID,
            // MigrationDataDeleted), all in SddmNs unless the content declares its own namespace.
            Send(address, PacketType.Event, "<EntityEvent xmlns=\"" + SddmNs + "\"><" + replyName + "><actionReply correlationID=\"" + id
                + "\"/>" + content + "</" + replyName + "></EntityEvent>");
        }

        /// <summary>Waits for the next request of the given name that went out to the address.</summary>
        private XElement AwaitRequest(string address, string name)
        {
            // Up to 600 polls 100 ms apart, which is about a minute before giving up.
            for (int i = 0; i < 600; i++)
            {
                lock (actions)
                {
                    // Takes the earliest capture that matches both the address and the local name,
                    // so two requests of one name to one server come out in the order they were
                    // sent.
                    var found = actions.FirstOrDefault(a => a.Item1 == address && a.Item2.Name.LocalName == name);
                    if (found != null)
                    {
                        // The capture is consumed, so a later wait for the same name needs a new
                        // request to go out.
                        actions.Remove(found);
                        return found.Item2;
                    }
                }
                // The sleep happens outside the lock, so the sink can keep adding packets during
                // the wait.
                Thread.Sleep(100);
            }
            throw new TimeoutException(name + " never went out to " + address);
        }

        /// <summary>Sets the administrator's EnableMigration flag; null removes it.</summary>
        private static void EnableMigration(int? value)
        {
            // Opened writable under the fixture's management tools key.
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ManagementToolsKeyFixture.ManagementToolsKey, true))
            {
                if (value.HasValue)
                {
                    // Stored as a DWORD; the tests pass 1 to enable migration and 0 to disable it.
                    key.SetValue("EnableMigration", value.Value, Microsoft.Win32.RegistryValueKind.DWord);
                }
                else
                {
                    // Passing false means a missing value is not an error, so clearing the flag
                    // twice is harmless.
                    key.DeleteValue("EnableMigration", false);
                }
            }
        }

        /// <summary>A new server whose first status finds the administrator's EnableMigration flag set to <paramref name="enableMigration"/>.</summary>
        private string NewServer(int enableMigration, out string address)
        {
            // The flag is in place only while the first status is processed, which is what that
            // status finds.
            EnableMigration(enableMigration);
            try
            {
                return NewServer(out address);
            }
            finally
            {
                // Cleared in finally even when creating the server fails, so other tests never see
                // the flag left over.
                EnableMigration(null);
            }
        }

        /// <summary>
        /// A snapshot read in its own unit of work, which is discarded and never committed.
        /// </summary>
        private IServer Server(string identityTag)
        {
            var service = (ISddmaService)Service("SddmaService");
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            IServer server = service.CreateServerRepository(unitOfWork).GetByIdentityTag(identityTag);
            unitOfWork.Discard();
            return server;
        }

        /// <summary>
        /// Each poll reads through a new unit of work, so it sees what the migration has committed
        /// since the last poll.
        /// </summary>
        private IServer AwaitMigrationResult(string identityTag, MigrationResult result)
        {
            // Up to 300 polls 100 ms apart, about 30 seconds.
            for (int i = 0; i < 300; i++)
            {
                IServer server = Server(identityTag);
                // Both must match: a migration that completes with a different result keeps the
                // loop going until the timeout.
                if (server.MigrationStatus == MigrationStatus.Completed && server.MigrationResult == result)
                {
                    return server;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("The migration of " + identityTag + " never ended " + result);
        }

        [Fact]
        public void AMigrationWithNoLegacyDataGoesFromCheckRequestToACompletedReportAndDeletesTheData()
        {
            // With migration enabled, the first status of a server starts its migration.
            string address;
            // The flag value 1 means this server's first status starts the migration without any
            // explicit Start call.
            string tag = NewServer(1, out address);

            // NoMigrationData tells the migration there is nothing legacy to move, so the next
            // request it sends is the deletion of that data.
            Reply(address, AwaitRequest(address, "MigrationCheckRequest"), "MigrationCheckReply",
                "<MigrationData xmlns=\"" + MigrationDataNs + "\"><NoMigrationData/></MigrationData>");
            // The deletion must be answered before the result is checked; otherwise the migration
            // would still be waiting for this reply.
            Reply(address, AwaitRequest(address, "DeleteMigrationDataRequest"), "DeleteMigrationDataReply", "<MigrationDataDeleted/>");

            // The report may begin with a byte-order mark, and XDocument.Parse rejects it unless
            // it is trimmed.
            XDocument report = XDocument.Parse(AwaitMigrationResult(tag, MigrationResult.Success).MigrationReport.TrimStart('\uFEFF'));
            // Only direct children of an actions element are compared, in document order, and
            // there must be exactly these two.
            Assert.Equal(new[] { "SentMigrationCheckRequest", "ReceivedMigrationCheckReply" },
                report.Root.Descendants().Where(e => e.Parent.Name.LocalName == "actions").Select(e => e.Name.LocalName));
        }

        [Fact]
        public void AMigrationWithLegacyDataChecksTheParentWarehouseCreatesThePoliciesAndUpdatesTheServer()
        {
            // The console's default policy of the legacy AutoUpdate clients, which the migration reads with the others.
            if (fixture.Query("SELECT PolicyID FROM dbo.DefaultPolicy WHERE PolicyType = @p0", (int)PolicyType.AutoUpdate).Count == 0)
            {
                object id = fixture.Query("INSERT INTO dbo.Policy (Type, Name, CorrelationID, PolicyXML, IdentityTag) VALUES (@p0, 'Default', @p1, @p2, @p3) RETURNING ID",
                    (int)PolicyType.AutoUpdate, Guid.NewGuid().ToString("B"), "<LegacyAUConfigurations xmlns=\"http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd\"/>",
                    Guid.NewGuid().ToString("B")).Single()[0];
                fixture.Query("INSERT INTO dbo.DefaultPolicy (PolicyType, PolicyID) VALUES (@p0, @p1)", (int)PolicyType.AutoUpdate, id);
            }
            string address;
            // Created before the legacy policy below, so the host name that policy points at
            // already exists.
            string tag = NewServer(1, out address);
            // The legacy server published one fixed-version package of a product to a folder on the migrating server,
            // from which a legacy updating policy has its clients update.
            string product = Guid.NewGuid().ToString("B").ToUpperInvariant(), legacy = "Legacy " + product;
            // The host part is the server name in upper case, e.g.
            // \\MIG1A2B3C4D\...\CIDs\S000\SAVSCFXP, so the legacy policy and the migration data
            // both point at a folder on the migrating server.
            string cid = @"\\" + address.Substring("rms://".Length).ToUpperInvariant() + @"\EvteniaUpdate\CIDs\S000\SAVSCFXP";
            fixture.Query("INSERT INTO dbo.Policy (Type, Name, CorrelationID, PolicyXML, IdentityTag) VALUES (@p0, @p1, @p2, @p3, @p4)", (int)PolicyType.AutoUpdate,
                legacy, Guid.NewGuid().ToString("B"), "<LegacyAUConfigurations xmlns=\"http://www.evtenia.com/xml/msys/legacyupdatingpolicy.xsd\">"
                + "<AUConfig platform=\"Falcon\"><primary_location><server ConnectionAddress=\"" + cid + "\" UseEvtenia=\"false\"/></primary_location>"
                + "<schedule/><logging/></AUConfig></LegacyAUConfigurations>", Guid.NewGuid().ToString("B"));
            // One published package, p1, with the test's product GUID at 10.8.1. Its CID maps it
            // to the same folder, and an HTTP primary upstream source is given.
            Reply(address, AwaitRequest(address, "MigrationCheckRequest"), "MigrationCheckReply",
                "<MigrationData xmlns=\"" + MigrationDataNs + "\"><share uri=\"\\\\OLDLIB\\share\"/>"
                + "<packages><package id=\"p1\" name=\"Anti-Virus\" productGuid=\"" + product + "\" version=\"10.8.1\" published=\"true\" latest=\"false\" subscribed=\"true\"/></packages>"
                + "<cids><cid><package id=\"p1\"/><share uri=\"" + cid + "\"/></cid></cids>"
                + "<upstreamSources><primarySource><http uri=\"http://updates.example.com/\"/></primarySource></upstreamSources></MigrationData>");
            // Answering available lets the migration go on to apply the upstream policy.
            Reply(address, AwaitRequest(address, "CheckParentWarehouseAvailability"), "CheckWarehouseAvailabilityReply", "<available/>");
            // Casting the element reads back the policy type stored by SendDataPackets.
            Assert.Equal((int)PolicyType.UpdateManagerUpstream, (int)AwaitRequest(address, "ApplyPolicy"));

            // The server takes its upstream policy and the management server's metadata arrives.
            string source = MetadataSource();
            // Fresh signature values differ from any stored ones, so the announcement leads to
            // metadata requests.
            AnnounceMetadata(source, "<signature type=\"product\" value=\"" + Guid.NewGuid().ToString("N") + "\"/><signature type=\"text\" value=\""
                + Guid.NewGuid().ToString("N") + "\"/>");
            // The product line is the GUID without braces, while the migration data carried it
            // with braces.
            Reply(source, AwaitRequest(source, "GetProductReleases"), "ProductReleasesReply",
                "<result name=\"EndpointSoftware\"><productRelease productLine=\"" + product.Trim('{', '}') + "\" version=\"10.8.1\" type=\"absolute\">"
                + "<attribute name=\"Roles\"><token value=\"EPS\"/></attribute></productRelease></result>");
            // An empty translations reply is enough for the metadata exchange to finish.
            Reply(source, AwaitRequest(source, "GetWarehouseAttributes"), "WarehouseAttributesReply",
                "<Translations namespace=\"WarehouseAttributes\" xmlns=\"http://www.evtenia.com/msys/sddm/translation.xsd\"/>");

            // The migrated server updates at once and reports it, keeping to its new policies.
            Reply(address, AwaitRequest(address, "UpdateNow"), "UpdateNowReply", "");
            // One minute ahead of now, which is later than when the migration began.
            string finished = DateTime.UtcNow.AddMinutes(1).ToString("yyyy-MM-ddTHH:mm:ssZ");
            // One compliance result of "Same" for each of the downstream and subscription policy
            // types, inserted before UpdateManagerStatus in the status packet.
            string compliant = string.Concat(new[] { PolicyType.UpdateManagerDownstream, PolicyType.UpdateManagerSubscription }.Select(type =>
                "<CompRes xmlns=\"com.evtenia\\msys\\csc\" policyType=\"" + (int)type + "\" RevID=\"r\" Res=\"Same\"/>"));
            // Replace only has an effect if the stored status contains that exact lastFinishedAt
            // text.
            Send(address, PacketType.Status, StatusPacket
                .Replace("lastFinishedAt=\"2024-03-05T09:00:00Z\"", "lastFinishedAt=\"" + finished + "\"").Replace("<UpdateManagerStatus", compliant + "<UpdateManagerStatus"));
            Reply(address, AwaitRequest(address, "DeleteMigrationDataRequest"), "DeleteMigrationDataReply", "<MigrationDataDeleted/>");

            // A plain Success result would keep the poll waiting, because this test needs the
            // successful first update to have been recorded.
            string report = AwaitMigrationResult(tag, MigrationResult.SuccessWithSuccessfulFirstUpdate).MigrationReport;
            Assert.Contains("CreatedUpstreamPolicy", report);
            Assert.Contains("MigratedLegacyUpdatingPolicy", report);
            // Exactly one ComputerUpdating policy carries the legacy name with " (Migrated)"
            // appended.
            Assert.Single(fixture.Query("SELECT ID FROM dbo.Policy WHERE Type = @p0 AND Name = @p1", (int)PolicyType.ComputerUpdating, legacy + " (Migrated)"));
            // The upstream policy is named with the server's identity tag and must carry the HTTP
            // source from the migration data.
            Assert.Contains("http://updates.example.com/", (string)fixture.Query("SELECT PolicyXML FROM dbo.ComputerBasedPolicy WHERE Type = @p0 AND Name = @p1",
                (int)PolicyType.UpdateManagerUpstream, tag).Single()[0]);
        }

        [Fact]
        public void AMigrationWhoseDataHasNoUpstreamSourceFailsRecoverablyWithAnAlertAndKeepsTheData()
        {
            string address;
            // Migration starts with the server's first status, as in the first test.
            string tag = NewServer(1, out address);

            // The data has a share but no upstreamSources, which is the case this test exercises.
            Reply(address, AwaitRequest(address, "MigrationCheckRequest"), "MigrationCheckReply",
                "<MigrationData xmlns=\"" + MigrationDataNs + "\"><share uri=\"\\\\OLDLIB\\share\"/></MigrationData>");

            Assert.Contains("EMLibraryHasNoPrimaryUpstreamSource", AwaitMigrationResult(tag, MigrationResult.RecoverableFailure).MigrationReport);
            // The alert is looked up by the server's computer ID.
            int computerId = (int)fixture.Query("SELECT ComputerID FROM dbo.SDDMServer WHERE IdentityTag = @p0", tag).Single()[0];
            const string alert = "SELECT ID FROM dbo.Error WHERE ComputerID = @p0 AND Outstanding AND Number = -2147220444";
            // Polls up to 50 times 100 ms, because the alert can be stored after the result is
            // already visible.
            for (int i = 0; i < 50 && fixture.Query(alert, computerId).Count == 0; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Single(fixture.Query(alert, computerId));
            // Locked because the sink may still be adding packets; the data is kept, so no
            // deletion request may appear.
            lock (actions)
            {
                Assert.DoesNotContain(actions, a => a.Item2.Name.LocalName == "DeleteMigrationDataRequest");
            }
        }

        [Fact]
        public void AMigrationCancelledIsAbandonedAndARetryWaitsForTheCancelThenAsksAgain()
        {
            // With migration disabled the status marks the server migrated; the host may still start one.
            string address;
            // The value 0 leaves migration off for the first status, so the test starts it itself
            // below.
            string tag = NewServer(0, out address);
            var migration = (IMigrationService)Service("MigrationService");
            migration.Start(tag);
            AwaitRequest(address, "MigrationCheckRequest");

            // Retry cancels the migration waiting for its reply, waits until that has ended, and starts over.
            migration.Retry();

            // A second check request shows that the migration was started again after the retry.
            AwaitRequest(address, "MigrationCheckRequest");
            Assert.True(migration.IsInProgress);
            // Cancelling now, while it waits for the reply, ends it as Abandoned.
            migration.Cancel();
            Assert.Contains("Abandoned", AwaitMigrationResult(tag, MigrationResult.Abandoned).MigrationReport);
        }

        [Fact]
        public void AMigrationKeepsAShareOnAComputerThatIsNoUpdateManagerAsASource()
        {
            string address;
            // The migration is started explicitly, as in the cancel test.
            string tag = NewServer(0, out address);
            var migration = (IMigrationService)Service("MigrationService");
            migration.Start(tag);

            // The legacy server's secondary source is a share on a computer that is no update manager.
            Reply(address, AwaitRequest(address, "MigrationCheckRequest"), "MigrationCheckReply",
                "<MigrationData xmlns=\"" + MigrationDataNs + "\"><share uri=\"\\\\OLDLIB\\share\"/><upstreamSources>"
                + "<primarySource><http uri=\"http://updates.example.com/\"/></primarySource>"
                + "<secondarySource><unc uri=\"\\\\FILER\\updates\"/></secondarySource></upstreamSources></MigrationData>");
            // The primary HTTP source still needs a parent warehouse check before the upstream
            // policy is applied.
            Reply(address, AwaitRequest(address, "CheckParentWarehouseAvailability"), "CheckWarehouseAvailabilityReply", "<available/>");
            // Waiting for ApplyPolicy ensures the upstream policy is stored before it is read.
            AwaitRequest(address, "ApplyPolicy");

            // The policy XML is read now, while the migration is still waiting.
            string upstream = (string)fixture.Query("SELECT PolicyXML FROM dbo.ComputerBasedPolicy WHERE Type = @p0 AND Name = @p1",
                (int)PolicyType.UpdateManagerUpstream, tag).Single()[0];
            // The migration would wait for the metadata next.
            migration.Cancel();
            // Waiting for Abandoned means this migration is finished before later tests run.
            AwaitMigrationResult(tag, MigrationResult.Abandoned);
            // The UNC secondary source is kept, with the update folder added under the share.
            Assert.Contains(@"\\FILER\updates\EvteniaUpdate", upstream);
        }
    
        /// <summary>The server whose announcements of new metadata are obeyed: the authoritative one, else any.</summary>
        private string MetadataSource()
        {
            // A new server is made first, so there is always one to fall back on.
            string address;
            NewServer(out address);
            IServer authoritative = ((IAuthoritativeServerSelector)Service("AuthoritativeServerSelector")).GetServer();
            return authoritative == null ? address : authoritative.EndpointAddress;
        }

        private void AnnounceMetadata(string address, string signatures)
        {
            // The timestamp is fixed; only the signatures vary from one announcement to the next.
            Send(address, PacketType.Event, "<EntityEvent xmlns=\"" + SddmNs + "\"><NewMetadataAvailable timestamp=\"2026-01-02T03:04:05Z\">"
                + signatures + "</NewMetadataAvailable></EntityEvent>");
        }

        [Fact]
        public void NewMetadataAnnouncedIsRequestedAndEachReplyStoredWithItsSignature()
        {
            string address = MetadataSource();
            // Fresh values, so both signatures differ from whatever an earlier test stored.
            string product = Guid.NewGuid().ToString("N"), text = Guid.NewGuid().ToString("N");

            AnnounceMetadata(address, "<signature type=\"product\" value=\"" + product + "\"/><signature type=\"text\" value=\"" + text + "\"/>");

            // Product releases are asked for first, then warehouse attributes; the replies are
            // given in that order.
            Reply(address, AwaitRequest(address, "GetProductReleases"), "ProductReleasesReply",
                "<result name=\"EndpointSoftware\"><productRelease productLine=\"AV\" version=\"10.8.1\" type=\"absolute\"/></result>");
            Reply(address, AwaitRequest(address, "GetWarehouseAttributes"), "WarehouseAttributesReply",
                "<attribute id=\"Features\"/><Translations namespace=\"WarehouseAttributes\" xmlns=\"http://www.evtenia.com/msys/sddm/translation.xsd\">"
                + "<trans name=\"CORE\" group=\"Features\" type=\"short\" lang=\"en\">Core protection</trans></Translations>");
            // The signatures are read only after both replies have been handled.
            var settings = (ISettingsRegistryService)Service("SettingsRegistryService");
            IUnitOfWork unitOfWork = settings.CreateUnitOfWork();
            IStringDictionary signatures = settings.CreateSettingsRegistryRepository(unitOfWork).GetByName("MetadataSignatures").Dictionary;
            // The stored dictionary maps each signature type to the value that was announced.
            Assert.Equal(new[] { product, text }, new[] { signatures.ItemAt("product"), signatures.ItemAt("text") });
            var service = (ISddmaService)Service("SddmaService");
            // The current product releases must now include the AV line from the reply.
            Assert.Contains(service.CreateProductReleasesDataRepository(unitOfWork).GetCurrent().ProductInstances.Cast<IProductInstance>(), i => i.Line == "AV");

            // The same signatures announced again ask for nothing.
            AnnounceMetadata(address, "<signature type=\"product\" value=\"" + product + "\"/>");
            // The earlier GetProductReleases was consumed by AwaitRequest, so any capture left
            // here would be a new request.
            lock (actions)
            {
                Assert.DoesNotContain(actions, a => a.Item2.Name.LocalName == "GetProductReleases");
            }
        }

        /// <summary>New product metadata announced by <paramref name="source"/>, which replies with these product releases.</summary>
        private void NewProductReleases(string source, string releases)
        {
            // A fresh product signature forces a GetProductReleases request, which is answered
            // with the given releases.
            AnnounceMetadata(source, "<signature type=\"product\" value=\"" + Guid.NewGuid().ToString("N") + "\"/>");
            Reply(source, AwaitRequest(source, "GetProductReleases"), "ProductReleasesReply", "<result name=\"EndpointSoftware\">" + releases + "</result>");
        }

        [Fact]
        public void TheRecommendedSubscriptionOfALineIsFoundBesideItsAbsoluteRelease()
        {
            // A unique line, so GetRecommendedSubscriptions finds only this test's release.
            string line = "RC" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            // The release carries a Recommended tag with base version 10.8, which is what the
            // lookup should return.
            NewProductReleases(MetadataSource(), "<productRelease productLine=\"" + line + "\" version=\"10.8.1\" type=\"absolute\">"
                + "<attribute name=\"Roles\"><token value=\"EPS\"/></attribute><attribute name=\"ReleaseTags\"><releaseTag>"
                + "<element name=\"BaseVersion\"><string value=\"10.8\"/></element><element name=\"Tag\"><token value=\"Recommended\"/></element>"
                + "<element name=\"Label\"><token value=\"Rec\"/></element></releaseTag></attribute></productRelease>");
            var service = (ISddmaService)Service("SddmaService");
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();

            // Single throws unless exactly one recommended subscription exists for the line.
            IProductRelease recommended = service.CreateProductReleasesDataRepository(unitOfWork).GetCurrent()
                .GetRecommendedSubscriptions("Evtenia", line).Cast<IProductRelease>().Single();

            unitOfWork.Discard();
            // The base version comes from the release tag, not from the full version 10.8.1.
            Assert.Equal(new[] { line, "10.8" }, new[] { recommended.Line, recommended.BaseVersion });
        }

        /// <summary>The host's mailer, handed to the Application through its e-mail alert sender proxy.</summary>
        private sealed class Mailer : Evtenia.Management.Services.IEmailAlertSender
        {
            /// <summary>
            /// Records each alert's subject tag and inserts in the order they were sent; the list
            /// has no lock.
            /// </summary>
            internal readonly List<Tuple<string, IStringDictionary>> Sent = new List<Tuple<string, IStringDictionary>>();

            /// <summary>
            /// Nothing needs setting up for an in-memory recorder.
            /// </summary>
            public void Initialize()
            {
            }

            public bool IsServerConnectionAvailable(string serverAddressArg, int serverPortArg, string senderAddressArg)
            {
                // Reports every server as reachable, whatever the address, port or sender.
                return true;
            }

            public void SendAlert(string subjectTagArg, IStringDictionary insertsArg)
            {
                // Keeps the inserts object as passed, without copying it.
                Sent.Add(Tuple.Create(subjectTagArg, insertsArg));
            }
        }

        /// <summary>The update-manager server of this machine, added through its status when the host knows none; gives its identity tag.</summary>
        private string LocalServer(out string address)
        {
            // The machine's own server is added only if none exists yet, so tests that share the
            // fixture reuse it.
            if (fixture.Query("SELECT ID FROM dbo.SDDMServerView WHERE ComputerName = @p0", Environment.MachineName).Count == 0)
            {
                // A random local address, so the inserted row does not clash with others.
                fixture.Query("INSERT INTO dbo.ComputerHost (Name, RmsAddress) VALUES (@p0, @p1)", Environment.MachineName, "rms://local-" + Guid.NewGuid().ToString("N"));
                // The address is read back from the table and a status is sent from it, which
                // registers the update manager.
                Send((string)fixture.Query("SELECT RmsAddress FROM dbo.ComputerHost WHERE Name = @p0", Environment.MachineName).First()[0], PacketType.Status,
                    StatusPacket);
            }
            // Single throws unless exactly one server row has this machine's name.
            object[] server = fixture.Query("SELECT IdentityTag, RmsAddress FROM dbo.SDDMServerView WHERE ComputerName = @p0", Environment.MachineName).Single();
            address = (string)server[1];
            return (string)server[0];
        }

        /// <summary>The local server's migration is marked in progress (1) in the registry, and ended (2) when it is cancelled.</summary>
        [Fact]
        public void ACancelledMigrationOfTheLocalServerIsMarkedEndedInTheRegistry()
        {
            string address;
            // The server is this machine's own, since the registry mark is kept only for the local
            // server.
            string tag = LocalServer(out address);
            var migration = (IMigrationService)Service("MigrationService");
            // The finally block deletes MigrationInProgress, so no later test starts with the mark
            // already set.
            try
            {
                migration.Start(tag);
                AwaitRequest(address, "MigrationCheckRequest");
                // Read once the first request has gone out, by which time the migration has marked
                // itself as running.
                Assert.Equal(1, MigrationInProgress());

                migration.Cancel();

                AwaitMigrationResult(tag, MigrationResult.Abandoned);
                // Polls up to 50 times 100 ms, because the mark can change after the result is
                // visible.
                for (int i = 0; i < 50 && MigrationInProgress() != 2; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(2, MigrationInProgress());
            }
            finally
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ManagementToolsKeyFixture.ManagementToolsKey, true))
                {
                    key.DeleteValue("MigrationInProgress", false);
                }
            }
        }

        /// <summary>The registry's mark of the local server's migration: 1 while it runs, 2 once it has ended.</summary>
        private static int MigrationInProgress()
        {
            // Opened read-only, which is enough to check the mark.
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ManagementToolsKeyFixture.ManagementToolsKey))
            {
                // Gives 0 when the value is absent, so "no mark" reads as neither 1 nor 2.
                return Convert.ToInt32(key.GetValue("MigrationInProgress", 0));
            }
        }

        [Fact]
        public void AChangedLicenceDescriptionRaisesAnAlertOnTheLocalServerAndAnEmail()
        {
            string address = MetadataSource();
            // Ensures a local server exists, since the licence alert is raised on it.
            LocalServer(out _);
            var mailer = new Mailer();
            ((Evtenia.Management.Services.IEmailAlertSenderProxy)Service("EmailAlertSender")).Implementation = mailer;
            string gold = "Gold " + Guid.NewGuid().ToString("N"), silver = "Silver " + Guid.NewGuid().ToString("N");
            AnnounceMetadata(address, "<signature type=\"license\" value=\"" + gold + "\"/>");
            mailer.Sent.Clear();

            AnnounceMetadata(address, "<signature type=\"license\" value=\"" + silver + "\"/>");

            // Checked straight after the synchronous Send; exactly one mail must result from the
            // change.
            var mail = mailer.Sent.Single();
            // The body insert names the old and the new description in the order they were
            // announced.
            Assert.Equal(new[] { "LicenseHasChanged", "The license has changed from " + gold + " to " + silver + "." }, new[] { mail.Item1, mail.Item2.ItemAt("body") });
            // The outstanding error is joined to the local server by computer ID, and Insert5 must
            // contain the new description.
            Assert.Single(fixture.Query("SELECT e.ID FROM dbo.Error e JOIN dbo.SDDMServerView s ON s.ComputerID = e.ComputerID "
                + "WHERE s.ComputerName = @p0 AND e.Outstanding AND e.Insert5 LIKE @p1", Environment.MachineName, "%" + silver + "%"));
        }

        [Fact]
        public void BootstrapDataListsEachCommandWithTheServerDeliveringToItsSiteAndTheResult()
        {
            // A unique name, as in NewServer, but with a hand-built status carrying a delivery.
            string name = "BST" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            // The distribution site is a UNC share on the server itself.
            string address = "rms://" + name.ToLowerInvariant(), site = @"\\" + name + @"\EvteniaUpdate\dist";
            fixture.Query("INSERT INTO dbo.ComputerHost (Name, RmsAddress) VALUES (@p0, @p1)", name, address);
            // A distribution group is added before the closing tag, recording a Succeeded delivery
            // of subscription s1 to that site.
            Send(address, PacketType.Status, StatusPacket
                .Replace("</UpdateManagerStatus>", "<distributionGroup id=\"g1\"><distribution subscriptionId=\"s1\" deliveryResult=\"Succeeded\">"
                    + "<distributionSite><unc uri=\"" + site + "\"/></distributionSite></distribution></distributionGroup></UpdateManagerStatus>"));
            // The bootstrap data as BootstrapDataService keeps it: one command installing from that site.
            fixture.Query("DELETE FROM dbo.DataSourceEntry WHERE DataSourceName = 'BootstrapData'");
            // One stored entry, at version '1', replaces whatever BootstrapData an earlier run
            // left behind.
            fixture.Query("INSERT INTO dbo.DataSourceEntry (DataSourceName, Version, Data) VALUES ('BootstrapData', '1', @p0)",
                "<BootstrapData xmlns=\"http://www.evtenia.com/xml/msys/bootstrapdata.xsd\"><bootstrapCommand subscriptionGroupId=\"EvteniaSUM\">"
                + "<bootstrapper name=\"setup.exe\" args=\"\"><unc uri=\"" + site + "\"/></bootstrapper>"
                + "<distributionSite><unc xmlns=\"" + SddmNs + "\" uri=\"" + site + "\"/></distributionSite>"
                + "<targetSite><unc xmlns=\"" + SddmNs + "\" uri=\"\\\\share\"/></targetSite>"
                + "<productInstance productLine=\"SUM\" version=\"2.1\"/></bootstrapCommand></BootstrapData>");

            // The provider joins the command, the server delivering to its site, and the outcome
            // into one line.
            string data = ((IBootstrapDataProvider)Service("BootstrapDataProvider")).GetData();

            // Tab-separated: server name, group, site, site, delivery result, line and version.
            // The bootstrapper and the distribution site share one URI here, so the two site
            // fields are equal.
            Assert.Equal(string.Join("\t", name, "EvteniaSUM", site, site, "Succeeded", "SUM", "2.1"), data);
        }

        /// <summary>A new updating policy of <paramref name="subscription"/> updating from <paramref name="locations"/>, committed with
        /// the rest of <paramref name="unitOfWork"/>; as read back.</summary>
        private IUpdatingPolicy StoreUpdatingPolicy(IUnitOfWork unitOfWork, ISubscriptionPolicy subscription, params IUpdateLocation[] locations)
        {
            // The caller's unit of work is committed here, together with anything else the caller
            // added to it.
            var service = (ISddmaService)Service("SddmaService");
            string name = "Legacy " + Guid.NewGuid().ToString("N");
            // A name built from a new GUID lets GetByName find exactly this policy.
            IUpdatingPolicy updating = service.UpdatingPolicyFactory.CreateUpdatingPolicy(name);
            updating.SubscriptionPolicy = subscription;
            foreach (IUpdateLocation location in locations)
            {
                updating.UpdateLocations.AddLocation(location);
            }
            service.CreateUpdatingPolicyRepository(unitOfWork).Add(updating);
            // The commit is needed before the read back; Id and RevisionId are taken from the
            // stored row.
            unitOfWork.Commit();
            // Only the local copy of the parameter is replaced; the caller keeps its committed
            // unit of work.
            unitOfWork = service.CreateUnitOfWork();
            updating = service.CreateUpdatingPolicyRepository(unitOfWork).GetByName(name);
            unitOfWork.Discard();
            return updating;
        }

        [Fact]
        public void AnUpdatingPolicyIsExportedForLegacyClientsWithItsSubscriptionPolicy()
        {
            var service = (ISddmaService)Service("SddmaService");
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            // The default subscription policy is loaded in the same unit that StoreUpdatingPolicy
            // commits.
            ISubscriptionPolicy subscription = service.CreateSubscriptionPolicyRepository(unitOfWork).GetDefault();
            IUpdatingPolicy updating = StoreUpdatingPolicy(unitOfWork, subscription);
            var handler = (ILegacyUpdatingPolicyHandler)Service("LegacyUpdatingPolicyHandler");

            Assert.Equal(subscription.Id, handler.GetAssociatedSubscriptionPolicyId(updating.Id));
            // The format is "*" + updating revision + "*" + subscription revision; revisions a1
            // and b2 give "*a1*b2".
            Assert.Equal("*" + updating.RevisionId + "*" + subscription.RevisionId, handler.GenerateLegacyUpdatingPolicyName(updating.Id));
            // The export may begin with a byte-order mark, so it is trimmed before parsing.
            XElement legacy = XDocument.Parse(handler.GenerateLegacyUpdatingPolicyXml(updating.Id).TrimStart('\uFEFF')).Root;
            // The intelligent_updating element names the subscription policy by its identity tag,
            // not by its ID.
            Assert.Equal(subscription.IdentityTag, (string)legacy.Elements().Single(e => e.Name.LocalName == "intelligent_updating").Attribute("SubscriptionPolicy"));
            // At least one AUConfig must be present.
            Assert.NotEmpty(legacy.Elements().Where(e => e.Name.LocalName == "AUConfig"));
        }

        [Fact]
        public void TheSubscriptionPolicyOfAnUpdatingPolicyIsChangedForLegacyClients()
        {
            var service = (ISddmaService)Service("SddmaService");
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            // The new policy is added to the same unit, so StoreUpdatingPolicy commits it too.
            ISubscriptionPolicy other = service.SubscriptionPolicyFactory.CreateSubscriptionPolicy("Other " + Guid.NewGuid().ToString("N"));
            service.CreateSubscriptionPolicyRepository(unitOfWork).Add(other);
            IUpdatingPolicy updating = StoreUpdatingPolicy(unitOfWork, service.CreateSubscriptionPolicyRepository(unitOfWork).GetDefault());
            unitOfWork = service.CreateUnitOfWork();
            // Read back in a new unit to get the ID the database gave it.
            int otherId = service.CreateSubscriptionPolicyRepository(unitOfWork).GetByIdentityTag(other.IdentityTag).Id;
            unitOfWork.Discard();
            var handler = (ILegacyUpdatingPolicyHandler)Service("LegacyUpdatingPolicyHandler");

            handler.SetAssociatedSubscriptionPolicyId(updating.Id, otherId);

            Assert.Equal(otherId, handler.GetAssociatedSubscriptionPolicyId(updating.Id));
        }

        [Fact]
        public void AnUpdatingPolicyIsExportedWithItsShareForTheLegacyPlatformOfASubscribedLine()
        {
            // EE SAV for XP, a line of the legacy platform Falcon, with its home folder in the current metadata.
            const string line = "80406593-8F6F-4E0F-89F2-0DB727FF9EAE";
            // The release gives the line a default home folder, savscfxp, which the export adds to
            // the share path.
            NewProductReleases(MetadataSource(), "<productRelease productLine=\"" + line + "\" version=\"10.8.1\" type=\"absolute\">"
                + "<attribute name=\"Roles\"><token value=\"EPS\"/></attribute><attribute name=\"DefaultHomeFolder\"><string value=\"savscfxp\"/></attribute></productRelease>");
            var service = (ISddmaService)Service("SddmaService");
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            ISubscriptionPolicy subscription = service.SubscriptionPolicyFactory.CreateSubscriptionPolicy("XP " + Guid.NewGuid().ToString("N"));
            // Subscribing to the exact version 10.8.1 puts the line among the subscribed ones.
            subscription.AddSubscription(new ProductRelease(line, "10.8.1"));
            service.CreateSubscriptionPolicyRepository(unitOfWork).Add(subscription);
            IUpstreamPolicyFactory factory = service.UpstreamPolicyFactory;
            // A user-defined share with a user name and an empty proxy specification.
            ILocationSpecification share = factory.CreateSourceSite(new Location("", "", @"\\FILER\updates", LocationType.UserDefined, ""), @"CORP\updater", "",
                factory.CreateProxySpecification("", 0, "", ""), false);
            // The share becomes the policy's update location, committed along with the
            // subscription.
            IUpdatingPolicy updating = StoreUpdatingPolicy(unitOfWork, subscription, service.UpdateLocationFactory.CreateUpdateLocation(share, 0, 1, MacProtocol.UseDefault));

            XElement legacy = XDocument.Parse(((ILegacyUpdatingPolicyHandler)Service("LegacyUpdatingPolicyHandler"))
                .GenerateLegacyUpdatingPolicyXml(updating.Id).TrimStart('\uFEFF')).Root;

            // The Falcon platform entry must have exactly one primary location holding exactly one
            // server.
            XElement server = legacy.Elements().Single(e => (string)e.Attribute("platform") == "Falcon").Elements().Single(e => e.Name.LocalName == "primary_location")
                .Elements().Single(e => e.Name.LocalName == "server");
            Assert.Equal(new[] { @"\\FILER\updates\CIDs\" + subscription.ShortTag + @"\savscfxp", @"CORP\updater" },
                new[] { (string)server.Attribute("ConnectionAddress"), (string)server.Attribute("UserName") });
        }

        [Fact]
        public void AReleaseRetiringInNewMetadataIsMailedForTheSubscriptionPolicyThatStillUsesIt()
        {
            string line = "RL" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            string name = "Rollover " + line;
            var service = (ISddmaService)Service("SddmaService");
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            ISubscriptionPolicy policy = service.SubscriptionPolicyFactory.CreateSubscriptionPolicy(name);
            // Subscribes to base version 10 with the Recommended tag, which is the release that
            // retires below.
            policy.AddSubscription(new ProductRelease(line, "10", "Recommended"));
            service.CreateSubscriptionPolicyRepository(unitOfWork).Add(policy);
            // Committed before the announcement, so the retirement check finds the policy.
            unitOfWork.Commit();
            // The recorder is installed before the metadata arrives, so the mail goes to it.
            var mailer = new Mailer();
            ((Evtenia.Management.Services.IEmailAlertSenderProxy)Service("EmailAlertSender")).Implementation = mailer;
            string source = MetadataSource();

            // The product's recommended release of base version 10 retires; base version 11 replaces it.
            NewProductReleases(source, RetiringRelease(line, "10", line, "11"));

            // Exactly one mail, since only this policy subscribes to the new line.
            var mail = mailer.Sent.Single();
            // Insert "1" carries the name of the policy that still uses the retiring release.
            Assert.Equal(new[] { "IsRetired", name }, new[] { mail.Item1, mail.Item2.ItemAt("1") });

            // The next metadata has the product no longer retiring, so that no later catalogue retires it again.
            NewProductReleases(source, "<productRelease productLine=\"" + line + "\" version=\"10.8.1\" type=\"absolute\"/>");
        }

        /// <summary>With fixed-version rollover, a policy subscribed to a retiring line is resubscribed to the line that
        /// replaces it with its own version specifier, saved, and sent out through the host's policies.</summary>
        [Fact]
        public void ARetiringReleaseIsReplacedInAPolicyWithFixedVersionRollover()
        {
            // The replacing line shares the suffix: FO1234ABCD gives FN1234ABCD.
            string line = "FO" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(), next = "FN" + line.Substring(2);
            var service = (ISddmaService)Service("SddmaService");
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            ISubscriptionPolicy policy = service.SubscriptionPolicyFactory.CreateSubscriptionPolicy("Fixed " + line);
            policy.AddSubscription(new ProductRelease(line, "2", "Recommended"));
            // Rollover is switched on, so the policy is resubscribed rather than only mailed
            // about.
            policy.PerformFixedVersionRollover = true;
            service.CreateSubscriptionPolicyRepository(unitOfWork).Add(policy);
            unitOfWork.Commit();
            // Records the names of policies sent out, in place of the host's policy actions.
            var sent = new DeviceControlTests.SentPolicies();
            ((IVersionRolloverService)Service("VersionRolloverService")).PolicyActions = sent;
            // Fetched after the policy and the recorder are in place.
            string source = MetadataSource();

            NewProductReleases(source, RetiringRelease(line, "2", next, "1"));

            // Read back in a new unit to see what the rollover saved.
            unitOfWork = service.CreateUnitOfWork();
            policy = service.CreateSubscriptionPolicyRepository(unitOfWork).GetByIdentityTag(policy.IdentityTag);
            unitOfWork.Discard();
            // The expected format is line#base:tag, e.g. FN1234ABCD#1:Recommended.
            Assert.Equal(next + "#1:Recommended", policy.Subscriptions.Cast<IProductRelease>().Single().ToString());
            Assert.Contains(policy.Name, sent.Names);
            // Later metadata without retirement, so no other catalogue retires this line again.
            NewProductReleases(source, "<productRelease productLine=\"" + line + "\" version=\"2.8.1\" type=\"absolute\"/>");
        }

        /// <summary>A fixed version whose release retires is resubscribed to the full version that replaces it in a policy
        /// with fixed-version rollover; a policy without it keeps the version.</summary>
        [Fact]
        public void ARetiringFixedVersionIsReplacedByItsFullVersionOnlyWithFixedVersionRollover()
        {
            string line = "FV" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(), next = "FW" + line.Substring(2);
            var service = (ISddmaService)Service("SddmaService");
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            // Two policies on the same line: the first is given rollover and the second is not.
            var policies = new[] { "Rolled " + line, "Kept " + line }.Select(name => service.SubscriptionPolicyFactory.CreateSubscriptionPolicy(name)).ToArray();
            foreach (ISubscriptionPolicy policy in policies)
            {
                // A fixed full version, 2.8.1, matches the retiring release built by
                // RetiringRelease for base version 2.
                policy.AddSubscription(new ProductRelease(line, "2.8.1"));
                service.CreateSubscriptionPolicyRepository(unitOfWork).Add(policy);
            }
            // Both flags are set before the single commit, so both values are stored.
            policies[0].PerformFixedVersionRollover = true;
            policies[1].PerformFixedVersionRollover = false;
            unitOfWork.Commit();
            ((IVersionRolloverService)Service("VersionRolloverService")).PolicyActions = new DeviceControlTests.SentPolicies();
            string source = MetadataSource();

            // With an empty next base version and full version 1.0.3, the release is replaced by a
            // fixed version.
            NewProductReleases(source, RetiringRelease(line, "2", next, "", "1.0.3"));

            unitOfWork = service.CreateUnitOfWork();
            var stored = policies.Select(policy => service.CreateSubscriptionPolicyRepository(unitOfWork).GetByIdentityTag(policy.IdentityTag)
                .Subscriptions.Cast<IProductRelease>().Single().ToString()).ToArray();
            unitOfWork.Discard();
            // In creation order: the rolled policy moves to next#1.0.3, and the kept one stays at
            // its own line#2.8.1.
            Assert.Equal(new[] { next + "#1.0.3", line + "#2.8.1" }, stored);
            // The line is announced again as plain, so that it stops retiring.
            NewProductReleases(source, "<productRelease productLine=\"" + line + "\" version=\"2.8.1\" type=\"absolute\"/>");
        }

        /// <summary>The recommended release of base version <paramref name="baseVersion"/> of a line, retiring for base
        /// version <paramref name="nextBase"/> (or full version <paramref name="nextFullVersion"/>) of line <paramref name="nextLine"/>.</summary>
        private static string RetiringRelease(string line, string baseVersion, string nextLine, string nextBase, string nextFullVersion = "")
        {
            // The version is baseVersion + ".8.1", so base "2" gives 2.8.1. It is marked RETIRING
            // and tagged Recommended for that base, and one resubscription names the next line,
            // base and full version, where empty strings give empty values.
            return "<productRelease productLine=\"" + line + "\" version=\"" + baseVersion + ".8.1\" type=\"absolute\">"
                + "<attribute name=\"Roles\"><token value=\"EPS\"/></attribute><attribute name=\"Lifestage\"><token value=\"RETIRING\"/></attribute>"
                + "<attribute name=\"ReleaseTags\"><releaseTag><element name=\"BaseVersion\"><string value=\"" + baseVersion + "\"/></element>"
                + "<element name=\"Tag\"><token value=\"Recommended\"/></element><element name=\"Label\"><token value=\"Rec\"/></element></releaseTag></attribute>"
                + "<attribute name=\"Resubscriptions\"><resubscription><element name=\"Line\"><token value=\"" + nextLine + "\"/></element>"
                + "<element name=\"BaseVersion\"><string value=\"" + nextBase + "\"/></element><element name=\"FullVersion\"><string value=\"" + nextFullVersion + "\"/></element>"
                + "</resubscription></attribute></productRelease>";
        }

        [Fact]
        public void ProxyDetailsAreThoseOfTheProxiedUpstreamSourceOfAServerInTheHierarchy()
        {
            string address;
            // A new server whose upstream policy gets the proxied source.
            string tag = NewServer(out address);
            var service = (ISddmaService)Service("SddmaService");
            // As the host does at start: the default source location exists.
            service.EnforceInvariants();
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            IServer server = service.CreateServerRepository(unitOfWork).GetByIdentityTag(tag);
            IUpstreamPolicyFactory factory = service.UpstreamPolicyFactory;
            // A default source site with a proxy at port 8080, a user name and authentication,
            // added at position 0.
            service.CreateUpstreamPolicyRepository(unitOfWork).GetByServer(server).AddSource(
                factory.CreateDefaultSourceSite("", "", factory.CreateProxySpecification("http://proxy.example", 8080, @"CORP\proxy", ""), true), 0);
            // Committed before the provider is asked, so it reads the stored source.
            unitOfWork.Commit();
            string proxyServer, userName, password;
            int port;
            bool authenticate;

            ((IProxyDetailsProvider)Service("ProxyDetailsProvider")).GetProxyDetails(out proxyServer, out port, out authenticate, out userName, out password);

            Assert.Equal(new object[] { "proxy.example", 8080, true, @"CORP\proxy", "" }, new object[] { proxyServer, port, authenticate, userName, password });
        }
}
}
