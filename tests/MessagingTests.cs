using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Evtenia.Management.Encryption;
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
    public class MessagingTests : IClassFixture<MessagingTests.Host>
    {
        private const string DataExchangeNs = "http://www.evtenia.com/xml/msys/dataexchange.xsd";
        private const string EncryptionNs = "http://www.evtenia.com/xml/msys/encryption.xsd";

        /// <summary>
        /// The Application with the test database's connection and a sink that keeps what is sent. It is not disposed:
        /// its object graph is the process's (ContextRegistry), which other test classes use at the same time.
        /// </summary>
        public sealed class Host : IMessagingEvents
        {
            public readonly string ConnectionString = Environment.GetEnvironmentVariable("EVTENIA_CONNECTION_STRING");
            public readonly Application Application;
            public readonly List<Tuple<string, PacketType, XElement>> Sent = new List<Tuple<string, PacketType, XElement>>();

            public Host()
            {
                Assert.False(string.IsNullOrEmpty(ConnectionString), "EVTENIA_CONNECTION_STRING is not set: run the tests through scripts/database.sh run");
                Application = new Application();
                Application.DatabaseAccessConfiguration.Connection = ConnectionString;
                Application.Messaging.Sink = this;
            }

            public void SendDataPackets(string[] rmsAddressesArg, string[] applicationsArg, PacketType[] typesArg, object[] dataArg)
            {
                lock (Sent)
                {
                    for (int i = 0; i < dataArg.Length; i++)
                    {
                        Sent.Add(Tuple.Create(rmsAddressesArg[i], typesArg[i], XElement.Parse(Encoding.UTF8.GetString((byte[])dataArg[i]))));
                    }
                }
            }

            /// <summary>The Data Exchange requests sent to that endpoint so far.</summary>
            public List<XElement> RequestsTo(string address)
            {
                lock (Sent)
                {
                    return Sent.Where(s => s.Item1 == address && s.Item2 == PacketType.DoAction).Select(s => s.Item3).ToList();
                }
            }

            /// <summary>A new computer with its own RMS address.</summary>
            public string NewComputer(out int computerId)
            {
                string address = "rms://" + Guid.NewGuid().ToString("N");
                computerId = Convert.ToInt32(Query("INSERT INTO dbo.ComputerHost (Name, RmsAddress) VALUES ('PC', @p0) RETURNING ID", address)[0][0]);
                return address;
            }

            public List<object[]> Query(string sql, params object[] values)
            {
                var rows = new List<object[]>();
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    connection.Open();
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                    }
                }
                return rows;
            }

            /// <summary>Hands packets to Messaging as the host does: (application, Event|Status, bytes) for one address.</summary>
            public void Process(string address, params Tuple<string, PacketType, string>[] packets)
            {
                Application.Messaging.SyncronouslyProcessDataPackets(packets.Select(p => address).ToArray(),
                    packets.Select(p => p.Item1).ToArray(), packets.Select(p => p.Item2).ToArray(),
                    packets.Select(p => (object)Encoding.UTF8.GetBytes(p.Item3)).ToArray());
            }
        }

        private readonly Host host;

        public MessagingTests(Host host)
        {
            this.host = host;
        }

        private static Tuple<string, PacketType, string> Packet(string application, PacketType type, string file)
        {
            return Tuple.Create(application, type, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "packets", file + ".xml")));
        }

        private static Tuple<string, PacketType, string> Response(string sessionId, string message)
        {
            return Tuple.Create("Encryption", PacketType.Event,
                "<response type='Encryption' xmlns='" + DataExchangeNs + "'><meta protocolVersion='1.0' softwareVersion='5.2' " +
                "timestamp='2024-03-05T10:20:00Z' sessionId='" + sessionId + "'/><data><![CDATA[" + message + "]]></data></response>");
        }

        private object[] Session(string address)
        {
            return host.Query("SELECT SessionGUID, State, KeyBackupData FROM dbo.EncryptionKeyBackupSession WHERE MessageSystemAddress = @p0 ORDER BY ID DESC", address)[0];
        }

        [Fact]
        public void SavScfAndWebControlEventsAreStoredAgainstTheSendingComputer()
        {
            int computerId;
            string address = host.NewComputer(out computerId);

            // A packet its receiver cannot take fails the batch, after the others are processed.
            var bogus = Tuple.Create("SAV", PacketType.Event, "<notification xmlns='http://www.evtenia.com/xml/msys/genericEventMessage.xsd' timestamp='20240305 101500'><event type='bogus'/></notification>");
            var failure = Assert.Throws<Evtenia.Management.GeneralException>(() => host.Process(address,
                Packet("SAV", PacketType.Event, "sav-event"), bogus, Packet("SAV", PacketType.Event, "sav-web-event"),
                Packet("SCF", PacketType.Event, "scf-event"), Packet("WebControl", PacketType.Event, "webcontrol-event")));
            Assert.Contains("Evtenia.Management.Services.Sav.MessageReceiver", failure.Message);

            var events = host.Query("SELECT Name, UserName, EventTime, Action, RemotePort FROM dbo.EventEntry WHERE ComputerID = @p0 ORDER BY ID", computerId);
            Assert.Equal(new object[] { "Remote Desktop Tool", @"CORP\ann", new DateTime(2024, 3, 5, 10, 15, 0), 1, 0 }, events[0]);
            Assert.Equal(new object[] { "svc.exe", @"CORP\ann", new DateTime(2024, 3, 5, 10, 17, 0), 1, 80 }, events[1]);
            Assert.Equal(2, events.Count);
            var webEvents = host.Query("SELECT Name, BlockedSite, RuleID, Category FROM dbo.EventWebControl WHERE ComputerID = @p0 ORDER BY ID", computerId);
            Assert.Equal(new object[] { "http://malware.example/get", "malware.example", "r-3", 0 }, webEvents[0]);
            Assert.Equal(new object[] { "http://games.example/play", "games.example", "r-7", 12 }, webEvents[1]);
        }

        [Fact]
        public void EachKindOfStatusIsStoredForTheSendingComputer()
        {
            int computerId;
            string address = host.NewComputer(out computerId);

            host.Process(address, Packet("WebControl", PacketType.Status, "webcontrol-status"), Packet("AutoUpdate", PacketType.Status, "autoupdate-status"),
                         Packet("NAC", PacketType.Status, "nac-status"), Packet("Patch", PacketType.Status, "patch-status"),
                         Packet("Encryption", PacketType.Status, "encryption-status"), Packet("Encryption", PacketType.Event, "encryption-event"));

            Assert.Equal(new object[] { "10.3", "2.0", true }, host.Query("SELECT SoftwareVersion, AgentVersion, Enabled FROM dbo.StatusWebControl WHERE ComputerID = @p0", computerId)[0]);
            Assert.Equal(new object[] { "3.4.2", "{6F1C2A52-9D0B-4E1A-8E5B-2C3D4E5F6A7B}" }, host.Query("SELECT SauVersion, EndpointIdentityTag FROM dbo.StatusSau WHERE ComputerID = @p0", computerId)[0]);
            Assert.Equal(new object[] { true, "3.0.1", (int)Evtenia.Management.Nac.AssessmentResult.Compliant }, host.Query("SELECT Installed, NacVersion, NacAssessmentResult FROM dbo.StatusNac WHERE ComputerID = @p0", computerId)[0]);
            Assert.Equal(new object[] { "1.2", true, 3 }, host.Query("SELECT AgentVersion, ServiceRunning, WUAStatus FROM dbo.StatusPma WHERE ComputerID = @p0", computerId)[0]);
            Assert.Equal(new object[] { "3.1", true, (int)EncryptionState.FullyEncrypted, "C:" }, host.Query("SELECT AgentVersion, Ready, EncryptionState, EncryptedVolumes FROM dbo.StatusEncryption WHERE ComputerID = @p0", computerId)[0]);
            Assert.Equal(new object[] { "E-1", @"CORP\ann", "0x1002" }, host.Query("SELECT Name, UserName, MessageId FROM dbo.EncryptionEvent WHERE ComputerID = @p0", computerId)[0]);

            // Auto-update status in the older namespace is skipped.
            host.Process(address, Tuple.Create("AutoUpdate", PacketType.Status, "<status xmlns='http://www.evtenia.com/EE/EESauStatus' version='9'/>"));
            Assert.Equal("3.4.2", host.Query("SELECT SauVersion FROM dbo.StatusSau WHERE ComputerID = @p0", computerId)[0][0]);
        }

        [Fact]
        public void AKeyBackupIsRequestedReceivedAcknowledgedAndCompleted()
        {
            int computerId;
            string address = host.NewComputer(out computerId);
            var receiver = (MessageReceiver)host.Application.Services.GetService("EncryptionMessageReceiver");
            var service = (KeyBackupService)host.Application.Services.GetService("KeyBackupService");

            Assert.True(receiver.SendBackupRequest(address));
            XElement get = host.RequestsTo(address).Single();
            string sessionId = get.Element(XName.Get("meta", DataExchangeNs)).Attribute("sessionId").Value;
            Assert.Contains("<get xmlns=\"" + EncryptionNs + "\"", get.Element(XName.Get("data", DataExchangeNs)).Value);
            Assert.Equal(new object[] { sessionId, (int)KeyBackupSessionState.RequestSent, DBNull.Value }, Session(address));

            host.Process(address, Response(sessionId, "<backup xmlns='" + EncryptionNs + "'>S2V5QmFja3Vw</backup>"));
            Assert.Equal(new object[] { sessionId, (int)KeyBackupSessionState.BackupReceived, "S2V5QmFja3Vw" }, Session(address));

            service.AcknowledgeOutstanding();
            XElement acknowledge = host.RequestsTo(address).Last();
            Assert.Equal(sessionId, acknowledge.Element(XName.Get("meta", DataExchangeNs)).Attribute("sessionId").Value);
            Assert.Contains("<acknowledge xmlns=\"" + EncryptionNs + "\"", acknowledge.Element(XName.Get("data", DataExchangeNs)).Value);
            Assert.Equal((int)KeyBackupSessionState.AcknowledgeSent, Session(address)[1]);

            host.Process(address, Response(sessionId, "<complete xmlns='" + EncryptionNs + "'/>"));
            Assert.Equal(new object[] { sessionId, (int)KeyBackupSessionState.Completed, "S2V5QmFja3Vw" }, Session(address));
            Assert.Equal(new[] { (int)KeyBackupMessageType.Get, (int)KeyBackupMessageType.Backup, (int)KeyBackupMessageType.Acknowledge, (int)KeyBackupMessageType.Complete },
                host.Query("SELECT m.MessageType FROM dbo.EncryptionKeyBackupMessage m JOIN dbo.EncryptionKeyBackupSession s ON s.ID = m.SessionID WHERE s.SessionGUID = @p0 ORDER BY m.ID", sessionId).Select(r => (int)r[0]));
        }

        [Fact]
        public void FailedAndEmptyBackupsRaiseErrorsAgainstTheComputerThatACompletedSessionClears()
        {
            int computerId;
            string address = host.NewComputer(out computerId);
            var receiver = (MessageReceiver)host.Application.Services.GetService("EncryptionMessageReceiver");

            receiver.SendBackupRequest(address);
            string sessionId = (string)Session(address)[0];
            // More inserts than the error has places for: the first five are kept.
            string inserts = string.Concat(Enumerable.Range(1, 6).Select(i => "<insert name='n" + i + "' value='v" + i + "'/>"));
            host.Process(address, Response(sessionId, "<fail xmlns='" + EncryptionNs + "'><error code='FailedToSendBackup'>" + inserts + "</error></fail>"));

            Assert.Equal((int)KeyBackupSessionState.Failed, Session(address)[1]);
            Assert.Equal(new object[] { (int)KeyBackupErrorCode.FailedToSendBackup, sessionId, "n1=v1", "n5=v5", true },
                host.Query("SELECT Number, EntityInfo, Insert1, Insert5, Outstanding FROM dbo.Error WHERE ComputerID = @p0 AND Source = 'Encryption'", computerId).Single());

            receiver.SendBackupRequest(address);
            sessionId = (string)Session(address)[0];
            host.Process(address, Response(sessionId, "<backup xmlns='" + EncryptionNs + "'> </backup>"));
            Assert.Equal((int)KeyBackupSessionState.Failed, Session(address)[1]);
            Assert.Single(host.Query("SELECT 1 FROM dbo.Error WHERE ComputerID = @p0 AND Number = @p1", computerId, (int)KeyBackupErrorCode.NoBackupData));

            // A completed session clears the computer's key-backup errors.
            receiver.SendBackupRequest(address);
            sessionId = (string)Session(address)[0];
            host.Process(address, Response(sessionId, "<backup xmlns='" + EncryptionNs + "'>S2V5</backup>"), Response(sessionId, "<complete xmlns='" + EncryptionNs + "'/>"));
            Assert.Empty(host.Query("SELECT 1 FROM dbo.Error WHERE ComputerID = @p0 AND Outstanding", computerId));
        }

        [Fact]
        public void AKeyBackupRunFailsAStaleSessionAndRequestsTheBackupAgain()
        {
            int computerId;
            string address = host.NewComputer(out computerId);
            string stale = Guid.NewGuid().ToString();
            host.Query("INSERT INTO dbo.EncryptionKeyBackupSession (SessionGUID, MessageSystemAddress, State, LastUpdated) VALUES (@p0, @p1, @p2, @p3) RETURNING ID",
                       stale, address, (int)KeyBackupSessionState.RequestSent, DateTime.UtcNow.AddDays(-2));

            var job = new JobDetail("KeyBackupScheduledJob", null, typeof(KeyBackupScheduledJob));
            job.JobDataMap.Add("KeyBackupService", host.Application.Services.GetService("KeyBackupService"));
            new KeyBackupScheduledJob().Execute(new JobExecutionContext(job));

            Assert.Equal((int)KeyBackupSessionState.Failed, host.Query("SELECT State FROM dbo.EncryptionKeyBackupSession WHERE SessionGUID = @p0", stale)[0][0]);
            string retry = host.RequestsTo(address).Single().Element(XName.Get("meta", DataExchangeNs)).Attribute("sessionId").Value;
            Assert.Equal(new object[] { retry, (int)KeyBackupSessionState.RequestSent, DBNull.Value }, Session(address));
        }

        [Fact]
        public void AFirewallEventIsSavedThroughEventNotification()
        {
            int computerId;
            host.NewComputer(out computerId);
            var notification = (IEventNotification)host.Application.Services.GetService("EventNotification");

            notification.SaveFirewallEvent(computerId, new DateTime(2024, 3, 5, 11, 0, 0), @"CORP\bob", "FW-9", "SCF", "app.exe", @"C:\Apps", "2.1", "abc123", 4);

            Assert.Equal(new object[] { (int)Evtenia.Management.EventType.Firewall, (int)Evtenia.Management.Services.EventViewer.EventAction.Blocked, "app.exe", @"C:\Apps", "abc123", 4, new DateTime(2024, 3, 5, 11, 0, 0) },
                host.Query("SELECT EventType, Action, FileName, FilePath, FileChecksum, SubType, EventTime FROM dbo.EventEntry WHERE ComputerID = @p0", computerId).Single());
        }
    }
}
