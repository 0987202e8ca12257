using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Evtenia.Management;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Services.Com;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// The update manager (Evtenia.Management.Services.Sddma) as the host drives it: status packets from update-manager servers through the
    /// Application's Messaging, and its ISddmaService, handed out by the Application's services, for the policies.
    /// </summary>
    public class SddmaServiceTests : IClassFixture<ManagementToolsKeyFixture>, IClassFixture<ApplicationFixture>, IMessagingEvents
    {
        private readonly ApplicationFixture fixture;
        private readonly List<Tuple<string, string, PacketType, byte[]>> sent = new List<Tuple<string, string, PacketType, byte[]>>();

        public SddmaServiceTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
            fixture.Application.Messaging.Sink = this;
        }

        public void SendDataPackets(string[] rmsAddressesArg, string[] applicationsArg, PacketType[] typesArg, object[] dataArg)
        {
            lock (sent)
            {
                for (int i = 0; i < dataArg.Length; i++)
                {
                    sent.Add(Tuple.Create(rmsAddressesArg[i], applicationsArg[i], typesArg[i], (byte[])dataArg[i]));
                }
            }
        }

        /// <summary>The policies that have gone out to that address (the sink is the process's, which other work reaches too).</summary>
        private List<Tuple<string, string, PacketType, byte[]>> PoliciesSentTo(string address)
        {
            lock (sent)
            {
                return sent.Where(p => p.Item1 == address && p.Item3 == PacketType.ApplyPolicy).ToList();
            }
        }

        private ISddmaService Service
        {
            get { return (ISddmaService)fixture.Application.Services.GetService("SddmaService"); }
        }

        /// <summary>A new computer (name and RMS address) that the host knows.</summary>
        private string NewComputer(out string name)
        {
            name = "SUM" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            string address = "rms://" + name.ToLowerInvariant();
            fixture.Query("INSERT INTO dbo.ComputerHost (Name, RmsAddress) VALUES (@p0, @p1)", name, address);
            return address;
        }

        /// <summary>The example host's update-manager status packet, with <paramref name="change"/> applied to its text.</summary>
        private static string Status(Func<string, string> change = null)
        {
            string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "packets", "sddm-status.xml"));
            return change == null ? text : change(text);
        }

        private void SendStatus(string address, string status)
        {
            fixture.Application.Messaging.SyncronouslyProcessDataPackets(new[] { address }, new[] { "SDDM" },
                new[] { PacketType.Status }, new object[] { Encoding.UTF8.GetBytes(status) });
        }

        /// <summary>A status from a new server creates it, with its five policies and its default target location.</summary>
        [Fact]
        public void AStatusFromANewServerCreatesItWithItsDefaultsAndTheNextUpdatesIt()
        {
            string name;
            string address = NewComputer(out name);
            int statusTicks = Service.ClockTicker.GetTicks(ClockName.UpdateManagerStatusChange);

            SendStatus(address, Status());

            // A new server ticks the status clock that status readers watch.
            Assert.True(Service.ClockTicker.GetTicks(ClockName.UpdateManagerStatusChange) > statusTicks);
            object[] server = fixture.Query("SELECT IdentityTag, SDDMVersion, StatusXML FROM dbo.SDDMServer WHERE RmsAddress = @p0", address).Single();
            string tag = (string)server[0];
            Assert.Equal("2.1.3", server[1]);
            // The default share's password is kept in the secret store; the stored status holds its ticket.
            Assert.DoesNotContain("share-password", (string)server[2]);
            Assert.Contains("CORP\\sum-share", (string)server[2]);
            Assert.Equal(new object[] { 9, 10, 11, 12, 13 }, fixture.Query("SELECT Type FROM dbo.ComputerBasedPolicy WHERE Name = @p0 ORDER BY Type", tag).Select(r => r[0]));
            Assert.Equal(tag, fixture.Query("SELECT PublisherIdentityTag FROM dbo.SDDMLocation WHERE Address = @p0", @"\\" + name + @"\EvteniaUpdate").Single()[0]);

            SendStatus(address, Status(s => s.Replace("softwareVersion=\"2.1.3\"", "softwareVersion=\"2.2.0\"")));

            Assert.Equal(new object[] { tag, "2.2.0" }, fixture.Query("SELECT IdentityTag, SDDMVersion FROM dbo.SDDMServer WHERE RmsAddress = @p0", address).Single());
        }

        /// <summary>A failed programs update in a server's status raises an outstanding error for its computer.</summary>
        [Fact]
        public void AnUpdateFailureInAStatusRaisesAnAlertForTheServer()
        {
            string name;
            string address = NewComputer(out name);
            SendStatus(address, Status());
            int computerId = (int)fixture.Query("SELECT ComputerID FROM dbo.SDDMServer WHERE RmsAddress = @p0", address).Single()[0];
            Assert.Empty(fixture.Query("SELECT ID FROM dbo.Error WHERE ComputerID = @p0 AND Outstanding", computerId));

            SendStatus(address, Status(s => s.Replace("finishedResult=\"NonNullSuccess\"", "finishedResult=\"TotalFailure\"")));

            Assert.Single(fixture.Query("SELECT ID FROM dbo.Error WHERE ComputerID = @p0 AND Outstanding", computerId));
        }

        /// <summary>
        /// An upstream policy changed and applied goes out to the server as an ApplyPolicy packet; once the server
        /// updates from Evtenia it is top-level, so its currency data is taken; a reset takes the source away again.
        /// </summary>
        [Fact]
        public void AnUpstreamPolicyChangedAndAppliedGoesOutToTheServerAndResetRestoresIt()
        {
            string name;
            string address = NewComputer(out name);
            string currency = "<currency><entity line='AV' version='10.8' engineVersion='3.9' virusDataVersion='4.1' idesChecksum='c' rollout='2024-03-05T08:00:00Z'/></currency>";
            SendStatus(address, Status(s => s.Replace("</UpdateManagerStatus>", currency + "</UpdateManagerStatus>")));
            const string packages = "SELECT ID FROM dbo.SddmPackage WHERE ComputerID = (SELECT ComputerID FROM dbo.SDDMServer WHERE RmsAddress = @p0)";
            Assert.Empty(fixture.Query(packages, address));

            ISddmaService service = Service;
            // The host enforces the invariants first: the default source and self-update locations exist.
            service.EnforceInvariants();
            Assert.Single(fixture.Query("SELECT ID FROM dbo.SDDMLocation WHERE Address = 'EVTENIA'"));
            using (var products = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evtenia\EE\Products"))
            {
                Assert.Equal(Location.SelfUpdateTargetAddress, products.GetValue("SDFRootPath"));
            }

            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            IServer server = service.CreateServerRepository(unitOfWork).GetByEndpointAddress(address);
            IUpstreamPolicy upstream = service.CreateUpstreamPolicyRepository(unitOfWork).GetByServer(server);
            IUpstreamPolicyFactory factory = service.UpstreamPolicyFactory;
            upstream.AddSource(factory.CreateDefaultSourceSite("", "", factory.CreateProxySpecification("", 0, "", ""), false), 0);
            unitOfWork.Commit();

            service.ApplyPolicy(server, PolicyType.UpdateManagerUpstream);

            var packet = PoliciesSentTo(address).Single();
            Assert.Equal(new object[] { address, "SDDM", PacketType.ApplyPolicy }, new object[] { packet.Item1, packet.Item2, packet.Item3 });
            Assert.Equal((int)PolicyType.UpdateManagerUpstream, BitConverter.ToInt32(packet.Item4, 0));
            Assert.Contains("EVTENIA", UpstreamXml(server));
            SendStatus(address, Status(s => s.Replace("</UpdateManagerStatus>", currency + "</UpdateManagerStatus>")));
            Assert.Single(fixture.Query(packages, address));

            service.ResetPolicy(server, PolicyType.UpdateManagerUpstream);

            Assert.DoesNotContain("EVTENIA", UpstreamXml(server));
            Assert.Equal(2, PoliciesSentTo(address).Count);
        }

        private string UpstreamXml(IServer server)
        {
            return (string)fixture.Query("SELECT PolicyXML FROM dbo.ComputerBasedPolicy WHERE Type = 9 AND Name = @p0", server.IdentityTag).Single()[0];
        }
    }
}
