/*
 * Integration tests that hand endpoint packets to the Application's Messaging and check the
 * database rows and outgoing packets that result. The test class makes itself the messaging sink,
 * so SendDataPackets collects each outgoing packet into a locked list that RequestsTo filters by
 * address. Each test inserts its own computer with a fresh RMS address, so its queries and request
 * lists hold only its own rows. The key-backup tests drive a session through request, backup,
 * acknowledge and complete, reading its newest row after each step. The assembly attribute runs
 * all test classes one at a time because they share the database and the object graph.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Evtenia.Management.Encryption;
using Evtenia.Management.Notifications;
using Evtenia.Management.Services.Com;
using Evtenia.Management.Services.Encryption;
using Quartz;
using Xunit;

// The test classes share one database (PurgeDBDatabaseTests empties and purges dbo.EventEntry, which these fill) and
// the process's object graph, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evtenia.Tests
{
    /// <summary>
    /// The host's Application as the native host drives it: endpoint packets (the example host's packet files) handed
    /// to Messaging reach their receivers and land in the database; what receivers send comes out at the host's sink.
    /// </summary>
    public class MessagingTests : IClassFixture<ApplicationFixture>, IMessagingEvents
    {
        private const string DataExchangeNs = "http://www.evtenia.com/xml/msys/dataexchange.xsd";
        private const string EncryptionNs = "http://www.evtenia.com/xml/msys/encryption.xsd";

        private readonly ApplicationFixture fixture;
        /// <summary>
        /// Each entry is (address, packet type, parsed XML); both writers and readers lock the list
        /// itself.
        /// </summary>
        private readonly List<Tuple<string, PacketType, XElement>> sent = new List<Tuple<string, PacketType, XElement>>();

        /// <summary>The fixture's Application, with this test as the sink that keeps what is sent.</summary>
        public MessagingTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance for each test, so each test's constructor points the
            // shared sink at that test's own list.
            fixture.Application.Messaging.Sink = this;
        }

        public void SendDataPackets(string[] rmsAddressesArg, string[] applicationsArg, PacketType[] typesArg, object[] dataArg)
        {
            lock (sent)
            {
                // The four arrays are parallel: index i of each one describes one packet. Each
                // data item has to be a UTF-8 byte array of XML, or the cast or parse throws here.
                for (int i = 0; i < dataArg.Length; i++)
                {
                    sent.Add(Tuple.Create(rmsAddressesArg[i], typesArg[i], XElement.Parse(Encoding.UTF8.GetString((byte[])dataArg[i]))));
                }
            }
        }

        /// <summary>The Data Exchange requests sent to that endpoint so far.</summary>
        private List<XElement> RequestsTo(string address)
        {
            lock (sent)
            {
                // Only DoAction packets count as requests; they keep the order they were sent in,
                // which Single and Last below depend on.
                return sent.Where(s => s.Item1 == address && s.Item2 == PacketType.DoAction).Select(s => s.Item3).ToList();
            }
        }

        /// <summary>A new computer with its own RMS address.</summary>
        private string NewComputer(out int computerId)
        {
            // A dash-free GUID makes every address unique, so no other test's packets are counted
            // for it.
            string address = "rms://" + Guid.NewGuid().ToString("N");
            // RETURNING ID gives the new row's key as the first column of the first row;
            // Convert.ToInt32 accepts whichever integer type comes back.
            computerId = Convert.ToInt32(fixture.Query("INSERT INTO dbo.ComputerHost (Name, RmsAddress) VALUES ('PC', @p0) RETURNING ID", address)[0][0]);
            return address;
        }

        /// <summary>Hands packets to Messaging as the host does: (application, Event|Status, text) for one address.</summary>
        private void Process(string address, params Tuple<string, PacketType, string>[] packets)
        {
            // The address is repeated once per packet so that all four arrays have the same
            // length. Processing is synchronous, so the database can be queried as soon as the
            // call returns.
            fixture.Application.Messaging.SyncronouslyProcessDataPackets(packets.Select(p => address).ToArray(),
                packets.Select(p => p.Item1).ToArray(), packets.Select(p => p.Item2).ToArray(),
                packets.Select(p => (object)Encoding.UTF8.GetBytes(p.Item3)).ToArray());
        }

        private static Tuple<string, PacketType, string> Packet(string application, PacketType type, string file)
        {
            // Packet files are read from the packets folder beside the test assembly, named by
            // file plus .xml.
            return Tuple.Create(application, type, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "packets", file + ".xml")));
        }

        private static Tuple<string, PacketType, string> Response(string sessionId, string message)
        {
            // Builds a Data Exchange response whose meta carries the given session ID and whose
            // data holds the inner message in CDATA, so its XML travels as text.
            return Tuple.Create("Encryption", PacketType.Event,
                "<response type='Encryption' xmlns='" + DataExchangeNs + "'><meta protocolVersion='1.0' softwareVersion='5.2' " +
                "timestamp='2024-03-05T10:20:00Z' sessionId='" + sessionId + "'/><data><![CDATA[" + message + "]]></data></response>");
        }

        private object[] Session(string address)
        {
            // Orders by ID descending and takes the first row, so it always reads the newest
            // session for the address.
            return fixture.Query("SELECT SessionGUID, State, KeyBackupData FROM dbo.EncryptionKeyBackupSession WHERE MessageSystemAddress = @p0 ORDER BY ID DESC", address)[0];
        }

        [Fact]
        public void SavScfAndWebControlEventsAreStoredAgainstTheSendingComputer()
        {
            int computerId;
            string address = NewComputer(out computerId);

            // A packet its receiver cannot take fails the batch, after the others are processed.
            var bogus = Tuple.Create("SAV", PacketType.Event, "<notification xmlns='http://www.evtenia.com/xml/msys/genericEventMessage.xsd' timestamp='20240305 101500'><event type='bogus'/></notification>");
            var failure = Assert.Throws<Evtenia.Management.GeneralException>(() => Process(address,
                Packet("SAV", PacketType.Event, "sav-event"), bogus, Packet("SAV", PacketType.Event, "sav-web-event"),
                Packet("SCF", PacketType.Event, "scf-event"), Packet("WebControl", PacketType.Event, "webcontrol-event")));
            // The message names the receiver class that rejected the packet.
            Assert.Contains("Evtenia.Management.Services.Sav.MessageReceiver", failure.Message);

            var events = fixture.Query("SELECT Name, UserName, EventTime, Action, RemotePort FROM dbo.EventEntry WHERE ComputerID = @p0 ORDER BY ID", computerId);
            // Only two rows reach EventEntry for this computer from the whole batch, and the bogus
            // packet adds none.
            Assert.Equal(new object[] { "Remote Desktop Tool", @"CORP\ann", new DateTime(2024, 3, 5, 10, 15, 0), 1, 0 }, events[0]);
            Assert.Equal(new object[] { "svc.exe", @"CORP\ann", new DateTime(2024, 3, 5, 10, 17, 0), 1, 80 }, events[1]);
            Assert.Equal(2, events.Count);
            var webEvents = fixture.Query("SELECT Name, BlockedSite, RuleID, Category FROM dbo.EventWebControl WHERE ComputerID = @p0 ORDER BY ID", computerId);
            // Web control events go to their own table, in the order they were processed.
            Assert.Equal(new object[] { "http://malware.example/get", "malware.example", "r-3", 0 }, webEvents[0]);
            Assert.Equal(new object[] { "http://games.example/play", "games.example", "r-7", 12 }, webEvents[1]);
        }

        [Fact]
        public void EachKindOfStatusIsStoredForTheSendingComputer()
        {
            int computerId;
            string address = NewComputer(out computerId);

            // One batch carries a status from each of five agents plus an encryption event.
            Process(address, Packet("WebControl", PacketType.Status, "webcontrol-status"), Packet("AutoUpdate", PacketType.Status, "autoupdate-status"),
                         Packet("NAC", PacketType.Status, "nac-status"), Packet("Patch", PacketType.Status, "patch-status"),
                         Packet("Encryption", PacketType.Status, "encryption-status"), Packet("Encryption", PacketType.Event, "encryption-event"));

            Assert.Equal(new object[] { "10.3", "2.0", true }, fixture.Query("SELECT SoftwareVersion, AgentVersion, Enabled FROM dbo.StatusWebControl WHERE ComputerID = @p0", computerId)[0]);
            Assert.Equal(new object[] { "3.4.2", "{6F1C2A52-9D0B-4E1A-8E5B-2C3D4E5F6A7B}" }, fixture.Query("SELECT SauVersion, EndpointIdentityTag FROM dbo.StatusSau WHERE ComputerID = @p0", computerId)[0]);
            Assert.Equal(new object[] { true, "3.0.1", (int)Evtenia.Management.Nac.AssessmentResult.Compliant }, fixture.Query("SELECT Installed, NacVersion, NacAssessmentResult FROM dbo.StatusNac WHERE ComputerID = @p0", computerId)[0]);
            Assert.Equal(new object[] { "1.2", true, 3 }, fixture.Query("SELECT AgentVersion, ServiceRunning, WUAStatus FROM dbo.StatusPma WHERE ComputerID = @p0", computerId)[0]);
            Assert.Equal(new object[] { "3.1", true, (int)EncryptionState.FullyEncrypted, "C:" }, fixture.Query("SELECT AgentVersion, Ready, EncryptionState, EncryptedVolumes FROM dbo.StatusEncryption WHERE ComputerID = @p0", computerId)[0]);
            Assert.Equal(new object[] { "E-1", @"CORP\ann", "0x1002" }, fixture.Query("SELECT Name, UserName, MessageId FROM dbo.EncryptionEvent WHERE ComputerID = @p0", computerId)[0]);

            // The policy service offers the policy types of the feature packs whose agents have sent a status.
            Assert.Equal(new[] { 8, 20, 21, 22, 23 }, ((Evtenia.Management.IPolicyService)fixture.Application.Services.GetService("PolicyService")).GetAvailablePolicyTypes());

            // Auto-update status in the older namespace is skipped.
            Process(address, Tuple.Create("AutoUpdate", PacketType.Status, "<status xmlns='http://www.evtenia.com/EE/EESauStatus' version='9'/>"));
            // SauVersion still holds the first batch's value, which is how the skipped status
            // shows.
            Assert.Equal("3.4.2", fixture.Query("SELECT SauVersion FROM dbo.StatusSau WHERE ComputerID = @p0", computerId)[0][0]);
        }

        [Fact]
        public void AKeyBackupIsRequestedReceivedAcknowledgedAndCompleted()
        {
            int computerId;
            string address = NewComputer(out computerId);
            // Both services are cast to their concrete types to reach SendBackupRequest and
            // AcknowledgeOutstanding.
            var receiver = (MessageReceiver)fixture.Application.Services.GetService("EncryptionMessageReceiver");
            var service = (KeyBackupService)fixture.Application.Services.GetService("KeyBackupService");

            // The request creates a session row in RequestSent with no backup data yet.
            Assert.True(receiver.SendBackupRequest(address));
            // Single fails unless exactly one request went to this address.
            XElement get = RequestsTo(address).Single();
            string sessionId = get.Element(XName.Get("meta", DataExchangeNs)).Attribute("sessionId").Value;
            // The data element carries the inner encryption message as text, so it is checked as a
            // string.
            Assert.Contains("<get xmlns=\"" + EncryptionNs + "\"", get.Element(XName.Get("data", DataExchangeNs)).Value);
            // DBNull is how the database returns the still-empty backup column.
            Assert.Equal(new object[] { sessionId, (int)KeyBackupSessionState.RequestSent, DBNull.Value }, Session(address));

            Process(address, Response(sessionId, "<backup xmlns='" + EncryptionNs + "'>S2V5QmFja3Vw</backup>"));
            Assert.Equal(new object[] { sessionId, (int)KeyBackupSessionState.BackupReceived, "S2V5QmFja3Vw" }, Session(address));

            // Sends an acknowledge for a session whose backup has arrived, this one included.
            service.AcknowledgeOutstanding();
            // The acknowledge is the last request, sent after the get.
            XElement acknowledge = RequestsTo(address).Last();
            Assert.Equal(sessionId, acknowledge.Element(XName.Get("meta", DataExchangeNs)).Attribute("sessionId").Value);
            Assert.Contains("<acknowledge xmlns=\"" + EncryptionNs + "\"", acknowledge.Element(XName.Get("data", DataExchangeNs)).Value);
            Assert.Equal((int)KeyBackupSessionState.AcknowledgeSent, Session(address)[1]);

            Process(address, Response(sessionId, "<complete xmlns='" + EncryptionNs + "'/>"));
            Assert.Equal(new object[] { sessionId, (int)KeyBackupSessionState.Completed, "S2V5QmFja3Vw" }, Session(address));
            // Each message in and out of the session is logged, so ordering by ID gives get,
            // backup, acknowledge and complete.
            Assert.Equal(new[] { (int)KeyBackupMessageType.Get, (int)KeyBackupMessageType.Backup, (int)KeyBackupMessageType.Acknowledge, (int)KeyBackupMessageType.Complete },
                fixture.Query("SELECT m.MessageType FROM dbo.EncryptionKeyBackupMessage m JOIN dbo.EncryptionKeyBackupSession s ON s.ID = m.SessionID WHERE s.SessionGUID = @p0 ORDER BY m.ID", sessionId).Select(r => (int)r[0]));
        }

        [Fact]
        public void FailedAndEmptyBackupsRaiseErrorsAgainstTheComputerThatACompletedSessionClears()
        {
            int computerId;
            string address = NewComputer(out computerId);
            var receiver = (MessageReceiver)fixture.Application.Services.GetService("EncryptionMessageReceiver");

            // Each request starts a new session, which Session then returns as the newest.
            receiver.SendBackupRequest(address);
            string sessionId = (string)Session(address)[0];
            // More inserts than the error has places for: the first five are kept.
            string inserts = string.Concat(Enumerable.Range(1, 6).Select(i => "<insert name='n" + i + "' value='v" + i + "'/>"));
            // Six inserts are sent to check that only the first five are kept.
            Process(address, Response(sessionId, "<fail xmlns='" + EncryptionNs + "'><error code='FailedToSendBackup'>" + inserts + "</error></fail>"));

            Assert.Equal((int)KeyBackupSessionState.Failed, Session(address)[1]);
            // EntityInfo holds the session ID, which ties the error to the session that failed;
            // Single requires exactly one error.
            Assert.Equal(new object[] { (int)KeyBackupErrorCode.FailedToSendBackup, sessionId, true },
                fixture.Query("SELECT Number, EntityInfo, Outstanding FROM dbo.Error WHERE ComputerID = @p0 AND Source = 'Encryption'", computerId).Single());

            receiver.SendBackupRequest(address);
            sessionId = (string)Session(address)[0];
            // A backup of only whitespace counts as empty and fails the session with NoBackupData.
            Process(address, Response(sessionId, "<backup xmlns='" + EncryptionNs + "'> </backup>"));
            Assert.Equal((int)KeyBackupSessionState.Failed, Session(address)[1]);
            Assert.Single(fixture.Query("SELECT 1 FROM dbo.Error WHERE ComputerID = @p0 AND Number = @p1", computerId, (int)KeyBackupErrorCode.NoBackupData));

            // A completed session clears the computer's key-backup errors.
            receiver.SendBackupRequest(address);
            sessionId = (string)Session(address)[0];
            // Backup and complete arrive in one batch, in that order, so the session completes.
            Process(address, Response(sessionId, "<backup xmlns='" + EncryptionNs + "'>S2V5</backup>"), Response(sessionId, "<complete xmlns='" + EncryptionNs + "'/>"));
            Assert.Empty(fixture.Query("SELECT 1 FROM dbo.Error WHERE ComputerID = @p0 AND Outstanding", computerId));
        }

        [Fact]
        public void AFailedKeyBackupIsReadBackAsTheComputersEncryptionErrorWithItsMessage()
        {
            int computerId;
            string address = NewComputer(out computerId);
            ((MessageReceiver)fixture.Application.Services.GetService("EncryptionMessageReceiver")).SendBackupRequest(address);
            Process(address, Response((string)Session(address)[0], "<fail xmlns='" + EncryptionNs + "'><error code='FailedToSendBackup'><insert name='Volume' value='C:'/></error></fail>"));

            var notifications = (INotificationsService)fixture.Application.Services.GetService("NotificationsService");
            // Reads back the worst encryption error of this computer only; its message carries the
            // error code as its token and the inserts by name.
            IError error = notifications.CreateErrorRepository(notifications.CreateUnitOfWork())
                .GetWorstErrorForEachEndpoint(new[] { computerId }, "Encryption", null).Cast<IError>().Single();
            Assert.Equal(new[] { "FailedToSendBackup", "C:" }, new[] { error.Message.Token, error.Message.Inserts.ItemAt("Volume") });
        }

        [Fact]
        public void AKeyBackupRunFailsAStaleSessionAndRequestsTheBackupAgain()
        {
            int computerId;
            string address = NewComputer(out computerId);
            // The stale session is two days old and still waiting for its backup.
            string stale = Guid.NewGuid().ToString();
            fixture.Query("INSERT INTO dbo.EncryptionKeyBackupSession (SessionGUID, MessageSystemAddress, State, LastUpdated) VALUES (@p0, @p1, @p2, @p3) RETURNING ID",
                       stale, address, (int)KeyBackupSessionState.RequestSent, DateTime.UtcNow.AddDays(-2));

            // The job runs directly, without a scheduler; it finds its service in the job data map
            // under this key.
            var job = new JobDetail("KeyBackupScheduledJob", null, typeof(KeyBackupScheduledJob));
            job.JobDataMap.Add("KeyBackupService", fixture.Application.Services.GetService("KeyBackupService"));
            new KeyBackupScheduledJob().Execute(new JobExecutionContext(job));

            Assert.Equal((int)KeyBackupSessionState.Failed, fixture.Query("SELECT State FROM dbo.EncryptionKeyBackupSession WHERE SessionGUID = @p0", stale)[0][0]);
            // Exactly one new request went out, and its fresh session ID is the one the newest
            // session row holds.
            string retry = RequestsTo(address).Single().Element(XName.Get("meta", DataExchangeNs)).Attribute("sessionId").Value;
            Assert.Equal(new object[] { retry, (int)KeyBackupSessionState.RequestSent, DBNull.Value }, Session(address));
        }

        [Fact]
        public void AFirewallEventIsSavedThroughEventNotification()
        {
            int computerId;
            NewComputer(out computerId);
            var notification = (IEventNotification)fixture.Application.Services.GetService("EventNotification");

            // Writes through the notification service rather than through a packet.
            notification.SaveFirewallEvent(computerId, new DateTime(2024, 3, 5, 11, 0, 0), @"CORP\bob", "FW-9", "SCF", "app.exe", @"C:\Apps", "2.1", "abc123", 4);

            // The row is stored as a firewall event with a blocked action; Single requires that
            // this call wrote exactly one EventEntry row.
            Assert.Equal(new object[] { (int)Evtenia.Management.EventType.Firewall, (int)Evtenia.Management.Services.EventViewer.EventAction.Blocked, "app.exe", @"C:\Apps", "abc123", 4, new DateTime(2024, 3, 5, 11, 0, 0) },
                fixture.Query("SELECT EventType, Action, FileName, FilePath, FileChecksum, SubType, EventTime FROM dbo.EventEntry WHERE ComputerID = @p0", computerId).Single());
        }
    }
}
