/*
 * Exercises the management services that the application's client services hand out, against a
 * live database. Each test fetches a service through ClientService, which first assigns a new user
 * session for the requested sub-estate. It then creates, commits, reloads and deletes domain
 * objects through units of work and repositories, reloading through a fresh unit of work to see
 * what was really stored. Rows the services only read, such as events, default-policy settings and
 * computer hosts, are written directly through Procedure or plain SQL. Names, endpoints and
 * sub-estates get a random GUID or number so tests sharing the database do not see each other's
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Evtenia.Management;
using Evtenia.Management.Common;
using Evtenia.Management.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Notifications;
using Evtenia.Management.Patch;
using Evtenia.Management.Services;
using Evtenia.Management.Services.Com;
using Evtenia.Management.Services.Dashboard;
using Evtenia.Management.Services.EventViewer;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// The management services of Evtenia.Management.Services (policies, patch policies, errors, dashboard, event viewer) as the host takes
    /// them from the Application's client services, against the database of scripts/database.sh (run the tests
    /// through `scripts/database.sh run dotnet test ...`). Rows the services only read are written through the
    /// procedures.
    /// </summary>
    public class ServicesTests : IClassFixture<ApplicationFixture>
    {
        /// <summary>
        /// Kept for its Query helper; the connection string and application are copied out once
        /// since every test uses them.
        /// </summary>
        private readonly ApplicationFixture fixture;
        private readonly string connectionString;
        private readonly Application application;

        public ServicesTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
            connectionString = fixture.ConnectionString;
            application = fixture.Application;
        }

        /// <summary>A service from client services set to a new user session in the given sub-estate.</summary>
        private T ClientService<T>(string name, int subEstate = 1)
        {
            // The session is assigned before GetService so the service is obtained under the
            // requested sub-estate and a new session ID; the cast expects the client services to
            // be a ClientServicesCore.
            IServicesCore services = application.ClientServices;
            ((ClientServicesCore)services).UserSession = new UserSession { ActiveSubEstate = subEstate, SessionId = Guid.NewGuid().ToString() };
            return (T)services.GetService(name);
        }

        private object Procedure(string name, params object[] namesAndValues)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                var command = new SqlCommand(name, connection) { CommandType = CommandType.StoredProcedure };
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)namesAndValues[i], namesAndValues[i + 1]);
                }
                // Only procedures whose name ends in Add get an @ID output parameter, and its
                // value is what the method returns: dbo.EventAdd returns the new ID, while
                // dbo.DefaultPolicyIdSet returns null.
                SqlParameter id = name.EndsWith("Add") ? command.Parameters.Add("@ID", SqlDbType.Int) : null;
                if (id != null)
                {
                    id.Direction = ParameterDirection.Output;
                }
                command.ExecuteNonQuery();
                return id == null ? null : id.Value;
            }
        }

        [Fact]
        public void PolicyIsAddedReadBackChangedAndDeleted()
        {
            var service = ClientService<IPolicyService>("PolicyService");
            string name = "Policy " + Guid.NewGuid().ToString("N");
            IPolicy created = service.CreatePolicy(name, PolicyType.AntiVirus, "<av/>");
            // The alert clock is sampled before the commit, and the assertion after it expects
            // saving a new policy to advance that clock.
            int ticks = service.ClockTicker.GetTicks(ClockName.Alert);

            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            service.CreatePolicyRepository(unitOfWork).Add(created);
            unitOfWork.Commit();
            Assert.True(service.ClockTicker.GetTicks(ClockName.Alert) > ticks);

            unitOfWork = service.CreateUnitOfWork();
            // A new unit of work reads from the database rather than returning the object created
            // above, so a matching identity tag and blob show a real round trip.
            IPolicy stored = service.CreatePolicyRepository(unitOfWork).GetByTypeAndName(PolicyType.AntiVirus, name);
            Assert.Equal(new[] { created.IdentityTag, "<av/>" }, new[] { stored.IdentityTag, stored.Blob });
            int id = stored.Id;
            // The loaded policy is changed in place and the same unit of work is committed; no
            // repository update call is made, so the unit of work must detect the change.
            stored.Blob = "<av changed='1'/>";
            unitOfWork.Commit();

            unitOfWork = service.CreateUnitOfWork();
            IPolicyRepository repository = service.CreatePolicyRepository(unitOfWork);
            IPolicy changed = repository.GetById(id);
            Assert.Equal("<av changed='1'/>", changed.Blob);
            // Saving a changed blob is expected to give the policy a new revision ID.
            Assert.NotEqual(created.RevisionId, changed.RevisionId);
            // Within one unit of work, loading by ID and then by identity tag yields the same
            // instance, not a second copy.
            Assert.Same(changed, repository.GetByIdentityTag(created.IdentityTag));
            repository.Delete(changed);
            unitOfWork.Commit();

            repository = service.CreatePolicyRepository(service.CreateUnitOfWork());
            // After the delete commits, the repository no longer finds the ID, but the row stays
            // in dbo.Policy with Deleted set, so deletion is a flag rather than a row removal.
            Assert.Throws<ObjectNotFoundException>(() => repository.GetById(id));
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                var deleted = new SqlCommand("SELECT Deleted FROM dbo.Policy WHERE ID = @ID", connection);
                deleted.Parameters.AddWithValue("@ID", id);
                Assert.Equal(true, deleted.ExecuteScalar());
            }
        }

        [Fact]
        public void DeletingTheDefaultPolicyIsRefused()
        {
            var service = ClientService<IPolicyService>("PolicyService");
            string name = "Default " + Guid.NewGuid().ToString("N");
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            service.CreatePolicyRepository(unitOfWork).Add(service.CreatePolicy(name, PolicyType.Web, "<web/>"));
            unitOfWork.Commit();

            IPolicyRepository repository = service.CreatePolicyRepository(service.CreateUnitOfWork());
            IPolicy policy = repository.GetByTypeAndName(PolicyType.Web, name);
            // The policy is made the Web default directly in the database after the repository has
            // loaded it; Delete is then expected to throw InvalidOperationException on its own,
            // before any commit.
            Procedure("dbo.DefaultPolicyIdSet", "@PolicyType", (int)PolicyType.Web, "@PolicyID", policy.Id);

            Assert.Throws<InvalidOperationException>(() => repository.Delete(policy));
        }

        [Fact]
        public void PatchPolicyIsSavedWithItsConfigurationAndReadAsTheDefault()
        {
            var service = ClientService<IPatchService>("PatchService");
            string name = "Patch " + Guid.NewGuid().ToString("N");
            IPatchPolicy policy = service.CreatePatchPolicy(name);
            string configuration = "<PatchConfiguration xmlns=\"http://www.evtenia.com/xml/msys/patchmanagement.xsd\"><Assessment interval=\"4\" /></PatchConfiguration>";
            policy.Blob = configuration;
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            service.CreatePatchPolicyRepository(unitOfWork).Add(policy);
            unitOfWork.Commit();

            int id = service.CreatePatchPolicyRepository(service.CreateUnitOfWork()).GetByName(name).Id;
            // Making this policy the patch-management default is what GetDefault below reads back.
            Procedure("dbo.DefaultPolicyIdSet", "@PolicyType", (int)PolicyType.PatchManagement, "@PolicyID", id);

            IPatchPolicy read = service.CreatePatchPolicyRepository(service.CreateUnitOfWork()).GetDefault();
            Assert.Equal(new object[] { id, name, policy.IdentityTag }, new object[] { read.Id, read.Name, read.IdentityTag });
            // Only the Assessment element is checked, not the whole configuration string.
            Assert.Contains("<Assessment interval=\"4\"", read.Blob);
        }

        [Fact]
        public void TheDefaultPatchPolicyShippedWithTheSchemaIsChanged()
        {
            var service = ClientService<IPatchService>("PatchService");
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            // Relies on the schema creating a patch policy named Default; the test changes it in
            // place and leaves the change behind.
            IPatchPolicy shipped = service.CreatePatchPolicyRepository(unitOfWork).GetByName("Default");
            shipped.Blob = "<PatchConfiguration xmlns=\"http://www.evtenia.com/xml/msys/patchmanagement.xsd\"><Assessment interval=\"8\" /></PatchConfiguration>";
            unitOfWork.Commit();
            Assert.Contains("interval=\"8\"", service.CreatePatchPolicyRepository(service.CreateUnitOfWork()).GetById(shipped.Id).Blob);
        }

        [Fact]
        public void WorstErrorIsTheLatestOutstandingOneOfEachEndpoint()
        {
            var service = ClientService<INotificationsService>("NotificationsService");
            // Two adjacent random endpoints keep these errors apart from other rows in the table.
            int first = new Random().Next(1000000, 2000000), second = first + 1;
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            IErrorRepository repository = service.CreateErrorRepository(unitOfWork);
            DateTime now = DateTime.UtcNow;
            // Each tuple is (endpoint, group, code, minutes before now): the first endpoint has
            // Scan code 1 at -2 and Update code 2 at -1, and the second endpoint has Scan code 3
            // at -3.
            foreach (var e in new[] { Tuple.Create(first, "Scan", 1, -2), Tuple.Create(first, "Update", 2, -1), Tuple.Create(second, "Scan", 3, -3) })
            {
                repository.Add(new Error(e.Item1, "SAV", e.Item2, now.AddMinutes(e.Item4), "user", e.Item3,
                                         new TranslatableEntity("Error" + e.Item3, e.Item2), true));
            }
            unitOfWork.Commit();

            // Returns one code per requested endpoint, in the order asked, for product "sav" given
            // in lower case against the stored "SAV".
            Func<string, int[]> worstCodes = group => service.CreateErrorRepository(service.CreateUnitOfWork())
                .GetWorstErrorForEachEndpoint(new[] { first, second }, "sav", group).Cast<IError>().Select(e => e.Code).ToArray();
            // With no group, the latest outstanding error wins: Update at -1 minutes gives 2 for
            // the first endpoint, and the second endpoint has only 3.
            Assert.Equal(new[] { 2, 3 }, worstCodes(null));
            // Group matching ignores case, so "scan" finds Scan and the first endpoint yields 1.
            Assert.Equal(new[] { 1, 3 }, worstCodes("scan"));
            // The second endpoint has no Update error, yet it still yields an entry, whose code is
            // 0.
            Assert.Equal(new[] { 2, 0 }, worstCodes("Update"));

            // Clearing the first endpoint's Update errors leaves its Scan error (code 1) as the
            // latest outstanding one.
            service.ClearOutstandingErrors(first, "SAV", "Update");
            Assert.Equal(new[] { 1, 3 }, worstCodes(null));

            unitOfWork = service.CreateUnitOfWork();
            repository = service.CreateErrorRepository(unitOfWork);
            IError worst = repository.GetWorstErrorForEachEndpoint(new[] { second }, "SAV", null).Cast<IError>().Single();
            // The error is reloaded by ID in this unit of work before deleting; afterwards the
            // second endpoint yields code 0 like an endpoint without errors.
            repository.Delete(repository.GetById(worst.Id));
            unitOfWork.Commit();
            Assert.Equal(new[] { 1, 0 }, worstCodes(null));
        }

        [Fact]
        public void DashboardThresholdsAreSavedForTheUsersSubEstate()
        {
            // A random sub-estate starts with no saved thresholds, so any threshold read for it
            // comes from this test.
            int subEstate = new Random().Next(1000, 1000000);
            var dashboard = ClientService<IDashboardService>("DashboardService", subEstate);
            Assert.Contains(dashboard.GetDefaultEventConfigurations(), c => c.EventType == EventType.DeviceControl);

            // Changes to the event configurations go through the session: BeginEdit before
            // changing the threshold and Save to store it.
            dashboard.Session.BeginEdit();
            IDashboardEventConfiguration deviceControl = dashboard.EventConfigurations.Cast<IDashboardEventConfiguration>()
                .Single(c => c.EventType == EventType.DeviceControl);
            deviceControl.ThresholdValue = 1;
            dashboard.Session.Save();

            int computer = new Random().Next(3000000, 4000000);
            // Two DeviceControl events for one random computer should count as at least one
            // computer; rows from other tests may raise the count.
            Procedure("dbo.EventAdd", "@EventTime", DateTime.UtcNow, "@EventType", (int)EventType.DeviceControl, "@ComputerID", computer);
            Procedure("dbo.EventAdd", "@EventTime", DateTime.UtcNow, "@EventType", (int)EventType.DeviceControl, "@ComputerID", computer);

            // Each call fetches a new service under a new session, so the values below come from
            // storage, not from the instance that was edited.
            Func<int, IDashboardService> fresh = s => ClientService<IDashboardService>("DashboardService", s);
            Assert.Equal(1, fresh(subEstate).EventConfigurations.Cast<IDashboardEventConfiguration>()
                .Single(c => c.EventType == EventType.DeviceControl).ThresholdValue);
            Assert.True(fresh(subEstate).GetAllEventData().Single(d => d.EventType == EventType.DeviceControl).NumberOfComputers >= 1);
            // The neighbouring sub-estate does not get the threshold of 1, so thresholds are kept
            // per sub-estate.
            Assert.NotEqual(1, fresh(subEstate + 1).EventConfigurations.Cast<IDashboardEventConfiguration>()
                .Single(c => c.EventType == EventType.DeviceControl).ThresholdValue);
        }

        [Fact]
        public void EventViewerListsTheStoredEventsThatAWildcardFilterMatches()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            int computer;
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // The computer host is inserted directly so the event viewer can match it by name.
                var command = new SqlCommand("INSERT INTO dbo.ComputerHost (Name) VALUES (@Name) RETURNING ID", connection);
                command.Parameters.AddWithValue("@Name", "PC-" + tag);
                computer = Convert.ToInt32(command.ExecuteScalar());
            }
            // The third name has an x where the others have an underscore; the filter below must
            // not match it.
            foreach (string name in new[] { "web_" + tag + "a.exe", "web_" + tag + "b.exe", "webx" + tag + "c.exe" })
            {
                Procedure("dbo.EventAdd", "@EventTime", DateTime.UtcNow, "@EventType", (int)EventType.ApplicationControl,
                          "@ComputerID", computer, "@Name", name, "@UserName", "user", "@SubType", 1);
            }

            var service = ClientService<IEventViewerService>("EventViewerService");
            IEventViewer viewer = service.CreateEventViewer(EventType.ApplicationControl);
            Evtenia.Management.Services.EventViewer.IEventFilter filter = service.CreateFilter();
            // The ? matches the single letter before .exe, the case differs from the stored names,
            // and the underscore is matched literally, so web_…a.exe and web_…b.exe match and
            // webx…c.exe does not, giving 2.
            filter.FilterValues.Add("ApplicationName", "WEB_" + tag + "?.exe");
            filter.FilterValues.Add("ComputerName", "pc-" + tag);
            // Sorting by Name puts the a.exe event before the b.exe event, which the row order
            // check below relies on.
            filter.SortColumn = EventField.Name;

            Assert.Equal(2u, viewer.Initialise(filter));
            // GetDetails returns rows by fields, so the column of EventField.Name is found through
            // its position in GetFields.
            string[,] details = viewer.GetDetails(0, 2);
            Assert.Equal(viewer.GetFields().Length, details.GetLength(1));
            int nameColumn = Array.IndexOf(viewer.GetFields(), EventField.Name);
            Assert.Equal(new[] { "web_" + tag + "a.exe", "web_" + tag + "b.exe" }, new[] { details[0, nameColumn], details[1, nameColumn] });
            // With a limit of 1, the count returned is 1 rather than 2.
            Assert.Equal(1u, viewer.InitialiseWithLimit(filter, 1));
        }

        [Fact]
        public void EventViewerListsOnlyTheEventsOfItsTypeFromTheFilteredComputer()
        {
            string name = "PC-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Query binds the value to @p0 and returns rows indexed by row and column; [0][0] is
            // the new host's ID.
            int computer = Convert.ToInt32(fixture.Query("INSERT INTO dbo.ComputerHost (Name) VALUES (@p0) RETURNING ID", name)[0][0]);
            foreach (EventType type in new[] { EventType.ApplicationControl, EventType.Firewall })
            {
                // Events of two types are stored for one computer; a viewer of one type must count
                // only its own.
                Procedure("dbo.EventAdd", "@EventTime", DateTime.UtcNow, "@EventType", (int)type, "@ComputerID", computer);
            }

            var service = ClientService<IEventViewerService>("EventViewerService");
            Evtenia.Management.Services.EventViewer.IEventFilter filter = service.CreateFilter();
            filter.FilterValues.Add("ComputerName", name);
            Assert.Equal(1u, service.CreateEventViewer(EventType.ApplicationControl).Initialise(filter));
            // SetAt replaces the ComputerName value already added, so the same filter now names a
            // computer that has no events.
            filter.FilterValues.SetAt("ComputerName", "NO-SUCH-" + name);
            Assert.Equal(0u, service.CreateEventViewer(EventType.ApplicationControl).Initialise(filter));
        }
    }
}
