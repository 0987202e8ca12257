/*
 * Exercises users, roles and permissions through the RBAC DaoFactory on a live database, then
 * reads back the role changes written to dbo.AuditEvents. Each test instance gets a short random
 * tag, appended to every name so unique-name rules never meet rows from other runs. It also gets a
 * fresh session id, which goes into the data layer's configuration and later filters the audit
 * rows back out. The first test walks one role through every change and compares reads and the
 * audit trail. The second checks that stale updates and duplicate names are refused.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Dali;
using Evtenia.Management.Data;
using Evtenia.Management.RBAC.Core;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// Users, roles and permissions through the DAO factory that ServicesCore hands out as "RBADAOFactory" (Evtenia.Management.Data's
    /// RBAC DAOs over the Wilson ORMapper stand-in), with role changes audited through the graph's
    /// "IAuditEventFactory"; against the database of scripts/database.sh (run the tests through
    /// `scripts/database.sh run dotnet test ...`).
    /// </summary>
    public class RbacTests : IClassFixture<ApplicationFixture>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this field, the tag and the session id are
        /// fresh per test.
        /// </summary>
        private readonly string connectionString = Environment.GetEnvironmentVariable("EVTENIA_CONNECTION_STRING");
        /// <summary>
        /// Eight hex characters of a new Guid, for example "3f2a9c1b"; "alice " plus the tag then
        /// never meets an alice left by another run.
        /// </summary>
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// AuditRows selects by this id, so it finds this test's audit rows only if the id reaches
        /// dbo.AuditEvents.SessionID through the configuration below.
        /// </summary>
        private readonly string sessionId = Guid.NewGuid().ToString();

        /// <summary>
        /// The factory as ServicesCore builds it for "RBADAOFactory" (over DatabaseSessionHolder's persist session),
        /// with this test's session id in the configuration, as a user session gives it; the fixture points the
        /// object graph's "IAuditEventFactory" at the database, as the host does.
        /// </summary>
        private IDaoFactory DaoFactory()
        {
            // Fails early with a readable message instead of letting the data layer fail on an
            // empty connection string.
            Assert.False(string.IsNullOrEmpty(connectionString), "EVTENIA_CONNECTION_STRING is not set: run the tests through scripts/database.sh run");
            var configuration = new DatabaseAccessConfiguration(connectionString) { SessionId = sessionId };
            return new Evtenia.Management.Data.Rbac.DaoFactory(new PersistSessionFactory(configuration).Create());
        }

        private static IRole RoleNamed(IDaoFactory factory, string name)
        {
            // Each call queries AllRoles afresh, so the result reflects what is stored; the tests
            // expect null when no role has the name.
            return factory.RoleDao.AllRoles.ItemByName(name);
        }

        [Fact]
        public void UsersRolesAndPermissionsAreAddedAssignedRenamedRemovedAndRoleChangesAudited()
        {
            IDaoFactory factory = DaoFactory();
            string read = "Read " + tag, write = "Write " + tag, alice = "alice " + tag, bob = "bob " + tag;
            string role = "Operators " + tag, renamed = "Admins " + tag;

            IPermission readPermission = factory.PermissionDao.AddPermission(read);
            IPermission writePermission = factory.PermissionDao.AddPermission(write);
            IUser aliceUser = factory.UserDao.AddUser(alice);
            IUser bobUser = factory.UserDao.AddUser(bob);
            IRoleDao roleDao = factory.RoleDao;
            IRole operators = roleDao.AddRole(role);

            // The assignments, grants and rename are made on the role object and stored by the
            // UpdateRole that follows.
            operators.AssignUser(aliceUser);
            operators.AssignUser(bobUser);
            operators.GrantPermission(readPermission);
            operators.GrantPermission(writePermission);
            operators.Name = renamed;
            roleDao.UpdateRole(operators);

            // A fresh read must find only the new name; users and permissions come back in no set
            // order, so they are sorted before comparing.
            IRole stored = RoleNamed(factory, renamed);
            Assert.Null(RoleNamed(factory, role));
            Assert.Equal(new[] { alice, bob }, stored.AssignedUsers.Select(u => u.Name).OrderBy(n => n));
            Assert.Equal(new[] { read, write }, stored.AssignedPermissions.Names().OrderBy(n => n));
            // Bob was given no permission directly, so his Permissions must show both grants
            // through his role.
            Assert.Equal(new[] { read, write }, factory.UserDao.AllUsers.ItemByName(bob).Permissions.Names().OrderBy(n => n));

            // The removal and the revoke are stored by UpdateRole before bob and the write
            // permission are deleted outright.
            operators.RemoveUser(bobUser);
            operators.RevokePermission(writePermission);
            roleDao.UpdateRole(operators);
            factory.UserDao.DeleteUser(bobUser);
            factory.PermissionDao.DeletePermission(writePermission);

            stored = RoleNamed(factory, renamed);
            Assert.Equal(new[] { alice }, stored.AssignedUsers.Select(u => u.Name));
            Assert.Equal(new[] { read }, stored.AssignedPermissions.Names());
            Assert.Equal(new[] { renamed }, factory.UserDao.AllUsers.ItemByName(alice).Roles.Select(r => r.Name));
            Assert.Null(factory.UserDao.AllUsers.ItemByName(bob));
            Assert.Null(factory.PermissionDao.AllPermissions.ItemByName(write));

            roleDao.DeleteRole(operators);
            Assert.Null(RoleNamed(factory, renamed));
            // Deleting the role leaves alice without roles but keeps the read permission that the
            // role had granted.
            Assert.Empty(factory.UserDao.AllUsers.ItemByName(alice).Roles);
            Assert.NotNull(factory.PermissionDao.AllPermissions.ItemByName(read));

            // Rows come in ID order. The assignments and grants carry the old name because
            // UpdateRole audits them before the rename. Later removals carry the new name. Create
            // and Delete have an empty parameter value, hence the double space. Adding and
            // deleting users and permissions writes no rows here.
            Assert.Equal(new[]
                {
                    "Create " + role + "  True",
                    "UpdateType " + role + " " + alice + " True",
                    "UpdateType " + role + " " + bob + " True",
                    "UpdateType " + role + " " + read + " True",
                    "UpdateType " + role + " " + write + " True",
                    "RenameType " + role + " " + renamed + " True",
                    "DeleteType " + renamed + " " + bob + " True",
                    "DeleteType " + renamed + " " + write + " True",
                    "Delete " + renamed + "  True",
                },
                AuditRows());
        }

        [Fact]
        public void StaleOrDuplicateRoleChangesAreRefused()
        {
            IDaoFactory factory = DaoFactory();
            string role = "Auditors " + tag;
            IRoleDao roleDao = factory.RoleDao;
            roleDao.AddRole(role);

            // Two readers of the same role: the second one's update comes after the first has changed the row.
            IRole first = RoleNamed(factory, role);
            // Each call reads a separate object from the same stored row, so both carry the row
            // state from before either update.
            IRole second = RoleNamed(factory, role);
            first.Name = role + " first";
            roleDao.UpdateRole(first);
            second.Name = role + " second";
            // Second still holds the state read before first's update, so its update is refused
            // and its name never stored.
            Assert.Throws<StaleDataException>(() => roleDao.UpdateRole(second));
            Assert.NotNull(RoleNamed(factory, role + " first"));
            Assert.Null(RoleNamed(factory, role + " second"));

            // A name already in use is refused even when it was given by a rename; the same rule
            // holds for user names.
            Assert.Throws<DuplicateDataException>(() => roleDao.AddRole(role + " first"));
            factory.UserDao.AddUser("carol " + tag);
            Assert.Throws<DuplicateDataException>(() => factory.UserDao.AddUser("carol " + tag));
        }

        /// <summary>The audit rows of this test's session: action, target, parameter value and success flag.</summary>
        private List<string> AuditRows()
        {
            // Reads this session's audit rows back as text, comparable with the expected strings.
            var rows = new List<string>();
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                var command = new SqlCommand(
                    "SELECT Action, TargetName, ParameterValue, Succeeded FROM dbo.AuditEvents WHERE SessionID = @SessionId ORDER BY ID",
                    connection);
                command.Parameters.AddWithValue("@SessionId", sessionId);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The Action integer is cast to AuditAction so its enum name, such as
                        // Create, appears; ParameterValue is read as a string, so an empty value
                        // yields the double space.
                        rows.Add((AuditAction)reader.GetInt32(0) + " " + reader.GetString(1) + " " + reader.GetString(2) + " " + reader.GetBoolean(3));
                    }
                }
            }
            return rows;
        }
    }
}
