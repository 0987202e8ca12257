/*
 * Exercises sub-estates and groups through the SubEstatesService of the application's client
 * services against the database. Each test instance sets a new user session in sub-estate 1, keeps
 * one service, and uses an eight-character suffix to keep its names unique. Groups are written
 * directly to dbo.Group by InsertGroup and looked up by their external tag, because the service
 * refuses new groups. Sub-estates are made by the service's factory, committed through a unit of
 * work and reloaded through fresh units of work to check what was stored.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Evtenia.Management;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Services;
using Evtenia.Management.SubEstates;
using Evtenia.Management.SubEstates.DomainInfrastructure;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// Sub-estates and their groups through the SubEstatesService that the Application's client services hand out
    /// (Evtenia.Management.Services.SubEstates over the data layer Evtenia.Management.Data.SubEstates and Database/subestates.sql).
    /// </summary>
    public class SubEstatesTests : IClassFixture<ApplicationFixture>
    {
        private readonly ApplicationFixture fixture;
        private readonly ISubEstatesService service;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own suffix and
        /// session.
        /// </summary>
        private readonly string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);

        public SubEstatesTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
            var clientServices = (ClientServicesCore)fixture.Application.ClientServices;
            clientServices.UserSession = new UserSession { ActiveSubEstate = 1, SessionId = Guid.NewGuid().ToString() };
            service = (ISubEstatesService)clientServices.GetService("SubEstatesService");
        }

        [Fact]
        public void SubEstateIsCommittedReadBackRenamedLosesItsGroupAndIsDeleted()
        {
            string alice = "alice " + suffix, bob = "bob " + suffix, tag = InsertGroup("Sales " + suffix);

            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            ISubEstate created = service.SubEstateFactory.CreateSubEstate("Sales " + suffix);
            created.Users = new[] { alice, bob };
            // The group is loaded through a repository on the same unit of work that will commit
            // the new sub-estate.
            created.AddGroup(service.CreateGroupRepository(unitOfWork).GetByIdentityTag(tag));
            service.CreateSubEstateRepository(unitOfWork).Add(created);
            unitOfWork.Commit();

            ISubEstateRepository repository = service.CreateSubEstateRepository(service.CreateUnitOfWork());
            // Alice's name is unique to this test, so exactly one sub-estate is expected.
            ISubEstate byUser = repository.GetByUser(alice).Cast<ISubEstate>().Single();
            Assert.Equal(created.IdentityTag, byUser.IdentityTag);
            // Users are sorted before comparing, so the order in which they are stored does not
            // matter.
            Assert.Equal(new[] { alice, bob }, byUser.Users.OrderBy(u => u));
            Assert.Equal(tag, byUser.Groups.Single().IdentityTag);
            // A second load in the same unit of work gives the instance it holds.
            Assert.Same(byUser, repository.GetById(byUser.Id));
            Assert.Same(byUser, repository.GetAllSubEstates().Cast<ISubEstate>().Single(s => s.Id == byUser.Id));
            Assert.Same(byUser, repository.GetByUserAndGroup(bob, tag).Cast<ISubEstate>().Single());
            // Bob is in this sub-estate, but it is not linked to the system group, so nothing
            // matches.
            Assert.Empty(repository.GetByUserAndGroup(bob, service.GetSystemIdentityTag()).Cast<ISubEstate>());

            unitOfWork = service.CreateUnitOfWork();
            repository = service.CreateSubEstateRepository(unitOfWork);
            ISubEstate edited = repository.GetById(byUser.Id);
            edited.Name = "Renamed " + suffix;
            // The rename and the group removal are committed together; users are untouched, so two
            // remain below.
            edited.RemoveGroup(edited.Groups.Single());
            unitOfWork.Commit();

            unitOfWork = service.CreateUnitOfWork();
            repository = service.CreateSubEstateRepository(unitOfWork);
            ISubEstate read = repository.GetById(byUser.Id);
            Assert.Equal("Renamed " + suffix, read.Name);
            Assert.Empty(read.Groups);
            Assert.Equal(2, read.Users.Length);
            repository.Delete(read);
            unitOfWork.Commit();

            repository = service.CreateSubEstateRepository(service.CreateUnitOfWork());
            Assert.Throws<SubEstateNotFoundException>(() => repository.GetById(byUser.Id));
            // Deleting the sub-estate also leaves Alice in no sub-estate.
            Assert.Empty(repository.GetByUser(alice).Cast<ISubEstate>());
        }

        [Fact]
        public void ANewUserInTwoNewSubEstatesOfOneCommitIsStoredOnceForBoth()
        {
            string carol = "carol " + suffix;
            // Both sub-estates are added to one unit of work with the same new user; the commit
            // must succeed and GetByUser must then find both.
            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            foreach (string name in new[] { "North ", "South " })
            {
                ISubEstate subEstate = service.SubEstateFactory.CreateSubEstate(name + suffix);
                subEstate.Users = new[] { carol };
                service.CreateSubEstateRepository(unitOfWork).Add(subEstate);
            }
            unitOfWork.Commit();

            Assert.Equal(2, service.CreateSubEstateRepository(service.CreateUnitOfWork()).GetByUser(carol).Cast<ISubEstate>().Count());
        }

        [Fact]
        public void AnEditedGroupIsSavedAndANewGroupIsRefused()
        {
            string tag = InsertGroup("Finance " + suffix);

            IUnitOfWork unitOfWork = service.CreateUnitOfWork();
            IGroup group = service.CreateGroupRepository(unitOfWork).GetByIdentityTag(tag);
            group.Name = "Accounts " + suffix;
            // A second repository on the same unit of work returns the instance already loaded,
            // with its unsaved rename.
            Assert.Same(group, service.CreateGroupRepository(unitOfWork).GetById(group.Id));
            unitOfWork.Commit();

            unitOfWork = service.CreateUnitOfWork();
            IGroupRepository groups = service.CreateGroupRepository(unitOfWork);
            Assert.Equal("Accounts " + suffix, groups.GetById(group.Id).Name);
            // The schema is expected to hold a group named System under the service's system
            // identity tag.
            Assert.Equal("System", groups.GetByIdentityTag(service.GetSystemIdentityTag()).Name);

            // Adding the group does not throw; the refusal only comes when the unit of work
            // commits.
            groups.Add(new Group("New " + suffix));
            Assert.Throws<NotSupportedException>(() => unitOfWork.Commit());
        }

        /// <summary>Groups are made outside the management layer: one row of dbo.Group, by its tag.</summary>
        private string InsertGroup(string name)
        {
            // The tag is a new GUID string stored as ExternalTag and returned so tests can load
            // the group by identity tag.
            string tag = Guid.NewGuid().ToString();
            using (var connection = new SqlConnection(fixture.ConnectionString))
            {
                connection.Open();
                var command = new SqlCommand("INSERT INTO dbo.Group (Name, ExternalTag) VALUES (@Name, @ExternalTag)", connection);
                command.Parameters.AddWithValue("@Name", name);
                command.Parameters.AddWithValue("@ExternalTag", tag);
                command.ExecuteNonQuery();
            }

            return tag;
        }
    }
}
