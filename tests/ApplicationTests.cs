/*
 * Exercises the management layer's Application against a real database: one shared
 * ApplicationFixture builds it, and each test drives a part of it. The services tests look
 * services up by name and check their contracts and per-user sessions. The messaging tests turn
 * packets into four parallel arrays and capture what log4net records meanwhile. The RBAC test
 * compares role changes with the audit rows that Query reads back. Query and AuditRows open their
 * own connections, apart from the Application's.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Evtenia.Management;
using Evtenia.Management.Common;
using Evtenia.Management.Dali;
using Evtenia.Management.DataControl;
using Evtenia.Management.DeviceControl;
using Evtenia.Management.Notifications;
using Evtenia.Management.Patch;
using Evtenia.Management.RBAC.Core;
using Evtenia.Management.Services;
using Evtenia.Management.Services.Com;
using Evtenia.Management.Services.Dashboard;
using Evtenia.Management.Services.EventViewer;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// The management layer's Application as the host builds it (examples/Host): from the object definition files
    /// that App.config lists, pointed at the database of scripts/database.sh. Built once for the test run; it is not
    /// disposed, because its context is the process-wide one that other test classes use too.
    /// </summary>
    public sealed class ApplicationFixture
    {
        public ApplicationFixture()
        {
            ConnectionString = Environment.GetEnvironmentVariable("EVTENIA_CONNECTION_STRING");
            // Without a connection string every test would fail later and less clearly, so the
            // fixture stops here.
            Assert.False(string.IsNullOrEmpty(ConnectionString), "EVTENIA_CONNECTION_STRING is not set: run the tests through scripts/database.sh run");
            // The key-backup job would run on its own thread, over the graph's shared database session, while the tests
            // use it: its first run is put off past the tests (MessagingTests runs the job itself).
            new ManagementToolsKeyFixture();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ManagementToolsKeyFixture.ManagementToolsKey, true))
            {
                // The delay is written as a DWORD under the key that ManagementToolsKeyFixture
                // names; 3600 seconds holds the job's first run back for an hour.
                key.SetValue("EncryptionKeyBackupScheduledJobStartupDelayInSeconds", 3600, RegistryValueKind.DWord);
            }
            Application = new Application();
            // Both configurations point at the same database, so the main data and the security
            // data share its tables.
            Application.DatabaseAccessConfiguration.Connection = ConnectionString;
            Application.DatabaseAccessConfigurationForEvteniaSecurity.Connection = ConnectionString;
            // Outgoing packets go to NoSink, which drops them, so no test needs a real messaging
            // endpoint.
            Application.Messaging.Sink = new NoSink();
        }

        public string ConnectionString { get; }

        public Application Application { get; }

        /// <summary>The rows that <paramref name="sql"/> reads, its values bound to @p0, @p1, ...</summary>
        public List<object[]> Query(string sql, params object[] values)
        {
            // Each call opens its own connection and reads every row before returning; a query
            // that matches nothing gives an empty list.
            var rows = new List<object[]>();
            using (var connection = new SqlConnection(ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Values are bound by position: values[0] becomes @p0, values[1] becomes @p1,
                    // and so on, matching the names in the SQL text.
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

        /// <summary>The audit events recorded against <paramref name="targetName"/>: action and success, in order.</summary>
        public List<string> AuditRows(string targetName)
        {
            // Each row becomes the AuditAction name of its integer column plus the Succeeded flag,
            // e.g. action 1 with true may read "Create True"; ordering by ID keeps them in
            // recorded order.
            return Query("SELECT Action, Succeeded FROM dbo.AuditEvents WHERE TargetName = @p0 ORDER BY ID", targetName)
                .Select(row => (Evtenia.Management.Auditing.Interfaces.AuditAction)(int)row[0] + " " + (bool)row[1]).ToList();
        }

        private sealed class NoSink : IMessagingEvents
        {
            public void SendDataPackets(string[] rmsAddressesArg, string[] applicationsArg, PacketType[] typesArg, object[] dataArg)
            {
            }
        }
    }

    public class ApplicationTests : IClassFixture<ApplicationFixture>
    {
        private readonly ApplicationFixture fixture;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test sends from its own random
        /// endpoint address that no earlier run knew.
        /// </summary>
        private readonly string address = "rms://" + Guid.NewGuid().ToString("N");

        public ApplicationTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Each entry pairs a service name with the contract the object it resolves to must
        /// implement; the theory runs once per entry.
        /// </summary>
        public static IEnumerable<object[]> Services => new[]
        {
            new object[] { "DynamicDataService", typeof(Evtenia.Management.DynamicData.IService) },
            new object[] { "DataControlService", typeof(IDataControlService) },
            new object[] { "DeviceControlService", typeof(IDeviceControlService) },
            new object[] { "NotificationsService", typeof(INotificationsService) },
            new object[] { "SettingsRegistryService", typeof(ISettingsRegistryService) },
            new object[] { "TranslationService", typeof(ITranslationService) },
            new object[] { "PolicyService", typeof(IPolicyService) },
            new object[] { "PatchService", typeof(IPatchService) },
            new object[] { "DashboardService", typeof(IDashboardService) },
            new object[] { "EventViewerService", typeof(IEventViewerService) },
            new object[] { "ThreatDataService", typeof(IThreatDataService) },
            new object[] { "NacService", typeof(INacService) },
            new object[] { "EmailAlertSender", typeof(IEmailAlertSenderProxy) },
            new object[] { "SecretStore", typeof(Evtenia.Management.Security.ISecretStore) },
            new object[] { "RBADAOFactory", typeof(IDaoFactory) },
        };

        [Theory]
        [MemberData(nameof(Services))]
        public void ServicesHandOutWhatTheGraphDefines(string name, Type contract)
        {
            Assert.IsAssignableFrom(contract, fixture.Application.Services.GetService(name));
        }

        [Fact]
        public void ClientServicesGiveTheirUserSessionToEachNewPerUserService()
        {
            var clientServices = (ClientServicesCore)fixture.Application.ClientServices;
            IUserSession session = fixture.Application.UserSession;
            // The session is given a sub-estate and a fresh session id before it is handed to the
            // client services.
            session.ActiveSubEstate = 1;
            session.SessionId = Guid.NewGuid().ToString();
            clientServices.UserSession = session;

            var first = (IUserSessionAware)clientServices.GetService("PatchService");
            Assert.Same(session, first.UserSession);
            // A second lookup of the same name must give a different object, so per-user services
            // are built anew on each request.
            Assert.NotSame(first, clientServices.GetService("PatchService"));
            // Reading ClientServices from the Application again must not show the session set
            // above, so the assignment stays on the instance this test holds.
            Assert.Null(((ClientServicesCore)fixture.Application.ClientServices).UserSession);
            Assert.Throws<ServiceNotFoundException>(() => clientServices.GetService("NoSuchService"));
        }

        /// <summary>
        /// An endpoint event and a status in one batch, with a packet for an application that has no receiver between
        /// them: each of the two reaches its receiver, whose work ends in an error for this unknown endpoint that Handler
        /// logs and suppresses; the third is skipped.
        /// </summary>
        [Fact]
        public void EventAndStatusPacketsOfOneBatchReachTheirReceivers()
        {
            const string notification = "<notification xmlns='http://www.evtenia.com/xml/msys/genericEventMessage.xsd' timestamp='20240305101500'>"
                                        + "<event type='dataControl' action='blocked' name='report.doc'/></notification>";
            const string nacStatus = "<status type='NAC' xmlns='http://www.evtenia.com/xml/msys/status.xsd'><version number='5.2'/>"
                                     + "<Nac xmlns='http://www.evtenia.com/xml/msys/nacstatus.xsd'><ComplianceResult status='Compliant'/></Nac></status>";

            List<LoggingEvent> logged = Logged(() => Process(
                Packet("SAV", PacketType.Event, notification),
                Packet("NoSuchApplication", PacketType.Status, nacStatus),
                Packet("NAC", PacketType.Status, nacStatus)));

            // Only exceptions logged by the messaging Handler count; their order follows the
            // processed packets, SAV first and NAC second, because the middle packet has no
            // receiver.
            List<string> suppressed = logged.Where(e => e.LoggerName == "Evtenia.Management.Services.Messaging.Handler" && e.ExceptionObject != null)
                                            .Select(e => e.ExceptionObject.ToString()).ToList();
            Assert.Equal(2, suppressed.Count);
            Assert.Contains("Sav.MessageReceiver.EventReceived", suppressed[0]);
            Assert.Contains("Nac.MessageReceiver.StatusChanged", suppressed[1]);
            // The packet for the unknown application is skipped with this message rather than
            // failing the batch.
            Assert.Contains(logged, e => e.RenderedMessage == "There is no receiver for application NoSuchApplication");
        }

        [Fact]
        public void AMalformedPacketFailsItsBatchWithTheReceiversNamed()
        {
            // The first packet has no receiver and only the second, unterminated XML makes a
            // receiver fail, so the message names AutoUpdate alone.
            var failure = Assert.Throws<GeneralException>(() => Process(
                Packet("NoSuchApplication", PacketType.Event, "<notification/>"),
                Packet("AutoUpdate", PacketType.Status, "<status type='AutoUpdate'")));

            Assert.Equal("The following receivers failed to process the data packets: Evtenia.Management.Services.AutoUpdate.MessageReceiver", failure.Message);
        }

        [Fact]
        public void RbacFromTheServicesHasItsRoleChangesAudited()
        {
            var factory = (IDaoFactory)fixture.Application.Services.GetService("RBADAOFactory");
            // An eight-character random suffix keeps the role name unique across runs on the same
            // database, so AuditRows sees only this test's events.
            string role = "Viewers " + Guid.NewGuid().ToString("N").Substring(0, 8);

            IRole viewers = factory.RoleDao.AddRole(role);
            Assert.Equal(role, factory.RoleDao.AllRoles.ItemByName(role).Name);
            factory.RoleDao.DeleteRole(viewers);

            Assert.Null(factory.RoleDao.AllRoles.ItemByName(role));
            // Adding and deleting the role must leave exactly two successful audit rows, in that
            // order.
            Assert.Equal(new[] { "Create True", "Delete True" }, fixture.AuditRows(role));
        }

        private object[] Packet(string application, PacketType type, string body)
        {
            // The order address, application, type, bytes is what Process reads back by index.
            return new object[] { address, application, type, Encoding.UTF8.GetBytes(body) };
        }

        private void Process(params object[][] packets)
        {
            // Index i of each of the four arrays belongs to packet i, so the arrays stay aligned
            // with the order of packets.
            fixture.Application.Messaging.SyncronouslyProcessDataPackets(
                packets.Select(p => (string)p[0]).ToArray(), packets.Select(p => (string)p[1]).ToArray(),
                packets.Select(p => (PacketType)p[2]).ToArray(), packets.Select(p => p[3]).ToArray());
        }

        /// <summary>What is logged while <paramref name="action"/> runs.</summary>
        private static List<LoggingEvent> Logged(Action action)
        {
            var hierarchy = (Hierarchy)log4net.LogManager.GetRepository(typeof(ApplicationTests).Assembly);
            var memory = new MemoryAppender();
            hierarchy.Root.AddAppender(memory);
            Level level = hierarchy.Root.Level;
            // Level All makes debug and info events reach the memory appender too; the old level
            // is put back afterwards.
            hierarchy.Root.Level = Level.All;
            // log4net treats every level as disabled in a repository that is not yet configured,
            // so this flag lets the events through; it is left set afterwards.
            hierarchy.Configured = true;
            try
            {
                action();
            }
            finally
            {
                // The appender is removed even when the action throws, so later tests do not keep
                // collecting into it.
                hierarchy.Root.RemoveAppender(memory);
                hierarchy.Root.Level = level;
            }

            // The appender still holds its events after removal, so they are read only once
            // logging is restored.
            return memory.GetEvents().ToList();
        }
    }
}
