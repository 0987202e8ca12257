using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Evtenia.Management;
using Evtenia.Management.Common;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Services;
using Evtenia.Management.Services.Com;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// The update manager's update-now, hierarchy, authoritative server, server table and subscriptions (Evtenia.Management.Services.Sddma), as
    /// the host drives them: servers made by their status packets through the Application's Messaging, and the
    /// services that the Application hands out by name.
    /// </summary>
    public class SddmaUpdatesTests : IClassFixture<ManagementToolsKeyFixture>, IClassFixture<ApplicationFixture>, IMessagingEvents
    {
        private const string StatusNs = "http://www.evtenia.com/xml/msys/status.xsd";
        private const string SddmNs = "http://www.evtenia.com/msys/sddm/sddm.xsd";

        private readonly ApplicationFixture fixture;
        private readonly List<Tuple<string, PacketType, string>> sent = new List<Tuple<string, PacketType, string>>();

        public SddmaUpdatesTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
            fixture.Application.Messaging.Sink = this;
        }

        void IMessagingEvents.SendDataPackets(string[] rmsAddressesArg, string[] applicationsArg, PacketType[] typesArg, object[] dataArg)
        {
            lock (sent)
            {
                for (int i = 0; i < dataArg.Length; i++)
                {
                    sent.Add(Tuple.Create(rmsAddressesArg[i], typesArg[i], Encoding.UTF8.GetString((byte[])dataArg[i])));
                }
            }
        }

        private T Get<T>(string name)
        {
            return (T)fixture.Application.Services.GetService(name);
        }

        private ISddmaService Service
        {
            get { return Get<ISddmaService>("SddmaService"); }
        }

        /// <summary>An update manager server known to the host, made by its first status; its RMS address.</summary>
        private string NewServer(out string name)
        {
            name = "SUU" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            string address = "rms://" + name.ToLowerInvariant();
            fixture.Query("INSERT INTO dbo.ComputerHost (Name, RmsAddress) VALUES (@p0, @p1)", name, address);
            SendStatus(address, DateTime.UtcNow.AddDays(-1), "NonNullSuccess");
            return address;
        }

        /// <summary>A status whose programs update finished at <paramref name="finished"/> with <paramref name="result"/>,
        /// its downstream and subscription policies as sent.</summary>
        private void SendStatus(string address, DateTime finished, string result)
        {
            string at = finished.ToString("yyyy-MM-ddTHH:mm:ssZ");
            string status = "<status type='sddm' xmlns='" + StatusNs + "'><meta protocolVersion='1.0' softwareVersion='2.1' timestamp='" + at + "'/>" +
                            "<CompRes xmlns='com.evtenia\\msys\\csc' policyType='10' RevID='r1' Res='Same'/>" +
                            "<CompRes xmlns='com.evtenia\\msys\\csc' policyType='12' RevID='r2' Res='Same'/>" +
                            "<UpdateManagerStatus xmlns='" + SddmNs + "' softwareVersion='2.1.3' status=''>" +
                            "<defaultShare user='CORP\\sum-share' password='share-password'/>" +
                            "<updateOperation id='programsUpdate' lastFinishedAt='" + at + "' lastNonNullFinishedAt='" + at + "' finishedResult='" + result + "'/>" +
                            "</UpdateManagerStatus></status>";
            Process(address, PacketType.Status, status);
        }

        private void SendEvent(string address, string item)
        {
            Process(address, PacketType.Event, "<EntityEvent xmlns='" + SddmNs + "'>" + item + "</EntityEvent>");
        }

        private void Process(string address, PacketType type, string body)
        {
            fixture.Application.Messaging.SyncronouslyProcessDataPackets(new[] { address }, new[] { "SDDM" },
                new[] { type }, new object[] { Encoding.UTF8.GetBytes(body) });
        }

        private IServer Server(string address)
        {
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            IServer server = Service.CreateServerRepository(unitOfWork).GetByEndpointAddress(address);
            unitOfWork.Discard();
            return server;
        }

        /// <summary>The correlation id of the one UpdateNow request sent to <paramref name="address"/>.</summary>
        private string UpdateNowSentTo(string address)
        {
            var packet = sent.Single(p => p.Item1 == address && p.Item2 == PacketType.DoAction);
            XElement request = XDocument.Parse(packet.Item3).Root.Element(XName.Get("UpdateNow", SddmNs));
            return request.Element(XName.Get("action", SddmNs)).Attribute("correlationID").Value;
        }

        [Fact]
        public void UpdateNowFromARequestToItsCompletedResultIsAudited()
        {
            string name;
            string address = NewServer(out name);
            var clientServices = (ClientServicesCore)fixture.Application.ClientServices;
            IUserSession session = fixture.Application.UserSession;
            session.SessionId = Guid.NewGuid().ToString();
            clientServices.UserSession = session;
            // The host's client services give the (singleton) service the user's session, under which it audits.
            var service = (ISddmaService)clientServices.GetService("SddmaService");
            IUpdateMonitor monitor = service.UpdateNow(Server(address));

            string correlationId = UpdateNowSentTo(address);
            Assert.True(monitor.IsUpdating());
            SendEvent(address, "<UpdateNowReply><actionReply correlationID='" + correlationId + "'/></UpdateNowReply>");
            Assert.True(monitor.IsUpdating());
            SendStatus(address, DateTime.UtcNow.AddMinutes(1), "NonNullSuccess");

            Assert.False(monitor.IsUpdating());
            monitor.Stop();
            Assert.Equal(UpdateResult.Succeeded, monitor.UpdateResult);
            Assert.Equal(new object[] { true }, fixture.Query("SELECT Succeeded FROM dbo.AuditEvents WHERE TargetName = @p0 AND Action = @p1", name, (int)Evtenia.Management.Auditing.Interfaces.AuditAction.UpdateNow).Select(r => r[0]));
        }

        /// <summary>A server that replies but sends no later status is still updating when the caller stops waiting:
        /// the result is not available, which the migration reads as its timeout.</summary>
        [Fact]
        public void UpdateNowWithoutALaterStatusEndsWithoutAResult()
        {
            string name;
            string address = NewServer(out name);
            IUpdateMonitor monitor = Service.UpdateNow(Server(address));
            SendEvent(address, "<UpdateNowReply><actionReply correlationID='" + UpdateNowSentTo(address) + "'/></UpdateNowReply>");
            SendStatus(address, DateTime.UtcNow.AddDays(-1), "TotalFailure");

            Assert.True(monitor.IsUpdating());
            monitor.Stop();
            Assert.Equal(UpdateResult.NotAvailable, monitor.UpdateResult);
        }

        /// <summary>Server <paramref name="address"/> made to update from the default share of the server named
        /// <paramref name="sourceName"/>, or from the default source when that is null.</summary>
        private void UpdateFrom(string address, string sourceName)
        {
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            IUpstreamPolicy upstream = Service.CreateUpstreamPolicyRepository(unitOfWork).GetByServer(
                Service.CreateServerRepository(unitOfWork).GetByEndpointAddress(address));
            IUpstreamPolicyFactory factory = Service.UpstreamPolicyFactory;
            upstream.AddSource(sourceName == null
                ? factory.CreateDefaultSourceSite("", "", factory.CreateProxySpecification("", 0, "", ""), false)
                : SourceSite(unitOfWork, sourceName), 0);
            unitOfWork.Commit();
        }

        private ILocationSpecification SourceSite(IUnitOfWork unitOfWork, string serverName)
        {
            ILocation share = Service.CreateLocationRepository(unitOfWork).GetByAddress(@"\\" + serverName + @"\EvteniaUpdate");
            IUpstreamPolicyFactory factory = Service.UpstreamPolicyFactory;
            return factory.CreateSourceSite(share, "", "", factory.CreateProxySpecification("", 0, "", ""), false);
        }

        /// <summary>B updates from A's share; A taking B's share as its source would close a loop.</summary>
        [Fact]
        public void ASourceBelowTheServersOwnTargetIsReportedAsALoop()
        {
            string a, b;
            string addressA = NewServer(out a);
            string addressB = NewServer(out b);
            UpdateFrom(addressB, a);

            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            IServer server = Service.CreateServerRepository(unitOfWork).GetByEndpointAddress(addressA);
            IUpstreamPolicy upstream = Service.CreateUpstreamPolicyRepository(unitOfWork).GetByServer(server);
            IDownstreamPolicy downstream = Service.CreateDownstreamPolicyRepository(unitOfWork).GetByServer(server);
            upstream.AddSource(SourceSite(unitOfWork, b), 0);

            var problem = (IUpdateHierarchyProblem)Get<IUpdateHierarchyMonitor>("UpdateHierarchyMonitor")
                .GetPotentialUpdateHierarchyProblems(server, upstream, downstream).Cast<object>().Single();
            unitOfWork.Discard();
            Assert.Equal(UpdateHierarchyProblemIndicators.SourceLocationWillCauseUpdatingLoop, problem.Indicators);
            Assert.Equal(@"\\" + b + @"\EvteniaUpdate", problem.Location.Address, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>A target that another server publishes to, and a source that the hierarchy does not know, are
        /// reported together.</summary>
        [Fact]
        public void AnOwnedTargetAndAnUnmanagedSourceAreReported()
        {
            string a, b;
            string addressA = NewServer(out a);
            string addressB = NewServer(out b);
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            var share = new Location("Shared", "", @"\\share-" + b + @"\updates", LocationType.UserDefined, Server(addressB).IdentityTag);
            Service.CreateLocationRepository(unitOfWork).Add(share);
            unitOfWork.Commit();

            unitOfWork = Service.CreateUnitOfWork();
            IServer server = Service.CreateServerRepository(unitOfWork).GetByEndpointAddress(addressA);
            IUpstreamPolicy upstream = Service.CreateUpstreamPolicyRepository(unitOfWork).GetByServer(server);
            IDownstreamPolicy downstream = Service.CreateDownstreamPolicyRepository(unitOfWork).GetByServer(server);
            IUpstreamPolicyFactory factory = Service.UpstreamPolicyFactory;
            var elsewhere = new Location("Elsewhere", "", @"\\elsewhere-" + a + @"\share", LocationType.UserDefined, "");
            upstream.AddSource(factory.CreateSourceSite(elsewhere, "", "", factory.CreateProxySpecification("", 0, "", ""), false), 0);
            downstream.AddTarget(Service.DownstreamPolicyFactory.CreateTargetSite(share, "", ""));

            var problems = Get<IUpdateHierarchyMonitor>("UpdateHierarchyMonitor").GetPotentialUpdateHierarchyProblems(server, upstream, downstream)
                .Cast<IUpdateHierarchyProblem>().Select(p => p.Indicators + " " + p.Server.Name + " " + p.Location.Name);
            unitOfWork.Discard();
            Assert.Equal(new[] { "TargetLocationIsAlreadyOwned " + b + " Shared", "SourceLocationIsUnmanaged " + a + " Elsewhere" }, problems);
        }

        /// <summary>A server's default share is found among the shares that a server publishes to.</summary>
        [Fact]
        public void AServersDefaultShareIsAPublishedShare()
        {
            string name;
            NewServer(out name);
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            var shares = Service.CreateLocationRepository(unitOfWork).GetByOwnership(true, false).Cast<ILocation>().Select(l => l.Address).ToList();
            unitOfWork.Discard();
            Assert.Contains(@"\\" + name + @"\EvteniaUpdate", shares, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The server table's line for each server: identity tag, ids, name, address, version, times as OLE
        /// dates, notifications, activity, configuration, downstream targets, primary source, migration.</summary>
        [Fact]
        public void TheServerTableHasALineForEachServerWithItsActivityFromUpdateStatusEvents()
        {
            string a, b;
            string addressA = NewServer(out a);
            string addressB = NewServer(out b);
            SendEvent(addressA, "<UpdateStatus isUpdating='true'/>");

            string[] lines = Get<IServerDataProvider>("ServerDataProvider").GetData(null).Split('\n');

            Assert.Contains(TableLine(addressA, "1"), lines);
            Assert.Contains(TableLine(addressB, "0"), lines);
        }

        /// <summary>The server table line that the server at <paramref name="address"/> should have: one default
        /// target, no source, no notifications.</summary>
        private string TableLine(string address, string activity)
        {
            object[] row = fixture.Query("SELECT s.IdentityTag, s.ID, s.ComputerID, c.Name, s.LastDataUpdate, s.LastBinaryUpdate, s.MigrationStatus, " +
                                 "s.MigrationResult FROM dbo.SDDMServer s JOIN dbo.ComputerHost c ON c.ID = s.ComputerID WHERE s.RmsAddress = @p0", address).Single();
            Func<object, string> date = value => ((DateTime)value).ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture);
            return string.Join("\t", row[0], row[1], row[2], row[3], address, "2.1.3", date(row[4]), date(row[5]), "", "", activity, "0", "1", "0", row[6], row[7]);
        }

        /// <summary>A failed programs update shows as its text in the server's update-failure column.</summary>
        [Fact]
        public void TheServerTableShowsTheTextOfAServersUpdateFailure()
        {
            string name;
            string address = NewServer(out name);
            SendStatus(address, DateTime.UtcNow, "TotalFailure");

            string line = Get<IServerDataProvider>("ServerDataProvider").GetData("en").Split('\n').Single(l => l.Contains(address));
            Assert.Equal("The programs update on " + name + " failed.", line.Split('\t')[8]);
        }
        [Fact]
        public void TheAuthoritativeServerIsTheOverrideElseOneUpdatingFromTheDefaultSource()
        {
            string a, b;
            string addressA = NewServer(out a);
            string addressB = NewServer(out b);
            Service.EnforceInvariants();
            UpdateFrom(addressA, null);
            var selector = Get<IAuthoritativeServerSelector>("AuthoritativeServerSelector");

            string[] candidates = selector.GetCandidateServerIdentityTags();
            Assert.Contains(Server(addressA).IdentityTag, candidates);
            Assert.DoesNotContain(Server(addressB).IdentityTag, candidates);

            selector.SetOverride(addressB);
            Assert.Equal(addressB, selector.GetServer().EndpointAddress);
            selector.SetOverride(null);
            Assert.True(string.IsNullOrEmpty(selector.GetOverride()));
        }
        /// <summary>A new subscription policy distributed by server <paramref name="address"/> to its default share.</summary>
        private ISubscriptionPolicy Distribute(string address)
        {
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            ISubscriptionPolicy policy = Service.SubscriptionPolicyFactory.CreateSubscriptionPolicy("Sub " + Guid.NewGuid().ToString("N").Substring(0, 8));
            Service.CreateSubscriptionPolicyRepository(unitOfWork).Add(policy);
            unitOfWork.Commit();
            unitOfWork = Service.CreateUnitOfWork();
            IServer server = Service.CreateServerRepository(unitOfWork).GetByEndpointAddress(address);
            policy = Service.CreateSubscriptionPolicyRepository(unitOfWork).GetByIdentityTag(policy.IdentityTag);
            Service.CreateServerSubscriptionPolicyRepository(unitOfWork).GetByServer(server).AddDistribution(
                new Distribution(policy, Service.CreateDownstreamPolicyRepository(unitOfWork).GetByServer(server).DefaultTarget));
            unitOfWork.Commit();
            return policy;
        }

        [Fact]
        public void SubscriptionDataGivesTheServersAndLocationsOfASubscription()
        {
            string a;
            string addressA = NewServer(out a);
            ISubscriptionPolicy policy = Distribute(addressA);

            var provider = Get<ISubscriptionDataProvider>("SubscriptionDataProvider");
            Assert.Equal(addressA, provider.GetServersUsingSubscriptionPolicy(policy).Cast<IServer>().Single().EndpointAddress);
            Assert.Equal(@"\\" + a + @"\EvteniaUpdate", provider.GetLocationsForSubscriptionPolicy(policy).Cast<ILocation>().Single().Address, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Of two shares that a server distributes a subscription to, one is removed: the server's default share,
        /// which the other still needs, keeps the subscription.</summary>
        [Fact]
        public void RemovingOneOfTwoSharesOfASubscriptionKeepsItOnTheDefaultShare()
        {
            string a;
            string addressA = NewServer(out a);
            ISubscriptionPolicy policy = Distribute(addressA);
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            var shares = new[] { "one", "two" }.Select(n => new Location(n, "", @"\\" + n + "-" + a + @"\updates", LocationType.UserDefined, "")).ToList();
            shares.ForEach(share => Service.CreateLocationRepository(unitOfWork).Add(share));
            unitOfWork.Commit();

            foreach (bool add in new[] { true, false })
            {
                unitOfWork = Service.CreateUnitOfWork();
                IServer server = Service.CreateServerRepository(unitOfWork).GetByEndpointAddress(addressA);
                policy = Service.CreateSubscriptionPolicyRepository(unitOfWork).GetByIdentityTag(policy.IdentityTag);
                IServerSubscriptionPolicy distributions = Service.CreateServerSubscriptionPolicyRepository(unitOfWork).GetByServer(server);
                IDownstreamPolicy downstream = Service.CreateDownstreamPolicyRepository(unitOfWork).GetByServer(server);
                foreach (Location share in add ? shares : shares.Take(1))
                {
                    ILocationSpecification target = Service.DownstreamPolicyFactory.CreateTargetSite(share, "", "");
                    if (add)
                    {
                        downstream.AddTarget(target);
                        distributions.AddDistribution(new Distribution(policy, target));
                    }
                    else
                        distributions.RemoveDistribution(new Distribution(policy, target));
                }
                unitOfWork.Commit();
            }

            Assert.Equal(new[] { @"\\" + a + @"\EvteniaUpdate", @"\\two-" + a + @"\updates" }.OrderBy(l => l, StringComparer.OrdinalIgnoreCase),
                Get<ISubscriptionDataProvider>("SubscriptionDataProvider").GetLocationsForSubscriptionPolicy(policy).Cast<ILocation>()
                    .Select(l => l.Address).OrderBy(l => l, StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The update manager's own subscription group in a server's subscription policy names no subscription
        /// policy: it is no subscription of the subscription data, which still gives the server's subscriptions.</summary>
        [Fact]
        public void SubscriptionDataLeavesOutTheUpdateManagersOwnSubscriptions()
        {
            string a;
            string addressA = NewServer(out a);
            ISubscriptionPolicy policy = Distribute(addressA);
            IUnitOfWork unitOfWork = Service.CreateUnitOfWork();
            IServer server = Service.CreateServerRepository(unitOfWork).GetByEndpointAddress(addressA);
            Service.CreateServerSubscriptionPolicyRepository(unitOfWork).GetByServer(server).DownstreamUpdateManagerSubscriptions =
                new IProductRelease[] { new ProductRelease(ProductInstance.UpdateManagerProductLine, "2", "RECOMMENDED") };
            unitOfWork.Commit();

            Assert.Equal(addressA, Get<ISubscriptionDataProvider>("SubscriptionDataProvider").GetServersUsingSubscriptionPolicy(policy)
                .Cast<IServer>().Single().EndpointAddress);
        }
        /// <summary>B updates from A, so A must carry what B distributes: propagating B's subscriptions adds them to
        /// A's default share and sends A its policies.</summary>
        [Fact]
        public void ASubscriptionDistributedDownstreamIsAddedUpTheUpdatingChain()
        {
            string a, b;
            string addressA = NewServer(out a);
            string addressB = NewServer(out b);
            UpdateFrom(addressB, a);
            ISubscriptionPolicy policy = Distribute(addressB);

            Get<IAutomaticSubscriptionsAgent>("AutomaticSubscriptionsAgent").PropagateSubscriptionsForServer(Server(addressB).IdentityTag, true);

            Assert.Equal(addressA, Get<ISubscriptionDataProvider>("SubscriptionDataProvider").GetServersUsingSubscriptionPolicy(policy)
                .Cast<IServer>().Select(s => s.EndpointAddress).Single(address => address != addressB));
            Assert.Contains(sent, p => p.Item1 == addressA && p.Item2 == PacketType.ApplyPolicy);
        }
        /// <summary>A product added under the registry's Products key reaches the settings registry, and every server
        /// gets its subscription policy again, through the Application's change notifier (polling quickly here).</summary>
        [Fact]
        public void PredefinedSubscriptionsChangedInTheRegistryAreMirroredAndSentToTheServers()
        {
            string name;
            string address = NewServer(out name);
            // Mono's registry keeps key names in lower case.
            string product = "product" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string key = @"SOFTWARE\Evtenia\EE\Products\" + product;
            var notifier = (RegistryWatcher)Spring.Context.Support.ContextRegistry.GetContext().GetObject("PredefinedSubscriptionsChangeNotifier");
            // The settings entry exists, as after the first rollover, so that no other reader creates it at the same time.
            var settings = Get<ISettingsRegistryService>("SettingsRegistryService");
            IUnitOfWork created = settings.CreateUnitOfWork();
            settings.CreateSettingsRegistryRepository(created).GetByName("PredefinedSubscriptions");
            created.Commit();
            Restart(notifier, 100);
            int before = sent.Count;
            try
            {
                using (var values = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
                {
                    values.SetValue("Line", "{5C1D2E3F-0A1B-4C2D-8E9F-102132435465}");
                    values.SetValue("Version", "1");
                    values.SetValue("ReleaseId", "2");
                }

                // The rollover runs on the notifier's thread over the graph's shared database session: the test reads
                // the database only once the rollover has sent its last packet.
                Assert.True(RolloverSentPolicyTo(address, before));
                Assert.Equal("{5C1D2E3F-0A1B-4C2D-8E9F-102132435465}#1, 2;", PredefinedSubscription(product));
            }
            finally
            {
                // The removal goes the same way, so the next rollover starts from no predefined subscriptions.
                before = sent.Count;
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(key);
                RolloverSentPolicyTo(address, before);
                Restart(notifier, 60000);
            }
            Assert.Null(PredefinedSubscription(product));
        }

        /// <summary>Waits for an ApplyPolicy packet to <paramref name="address"/> after the first <paramref name="before"/>
        /// packets, then until no packet has come for a second.</summary>
        private bool RolloverSentPolicyTo(string address, int before)
        {
            Func<int> count = () => { lock (sent) { return sent.Count; } };
            bool found = Eventually(() => { lock (sent) { return sent.Skip(before).Any(p => p.Item1 == address && p.Item2 == PacketType.ApplyPolicy); } });
            for (int last = -1; last != count(); System.Threading.Thread.Sleep(1000))
            {
                last = count();
            }
            return found;
        }

        private static void Restart(RegistryWatcher notifier, int pollingInterval)
        {
            notifier.Stop();
            notifier.PollingInterval = pollingInterval;
            notifier.Start();
        }

        private static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            return condition();
        }

        private string PredefinedSubscription(string product)
        {
            var settings = Get<ISettingsRegistryService>("SettingsRegistryService");
            IUnitOfWork unitOfWork = settings.CreateUnitOfWork();
            Evtenia.Management.Collections.IStringDictionary entries = settings.CreateSettingsRegistryRepository(unitOfWork).GetByName("PredefinedSubscriptions").Dictionary;
            string value = entries.Keys.Contains(product) ? entries.ItemAt(product) : null;
            unitOfWork.Discard();
            return value;
        }
    }
}
