using System;
using System.Linq;
using System.Data.SqlClient;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.RBAC.Core;
using Evtenia.Management.Services.Com;
using Spring.Context.Support;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// The audit event factory as the object graph hands it out under "IAuditEventFactory", writing to the
    /// database of scripts/database.sh (run the tests through `scripts/database.sh run dotnet test ...`).
    /// </summary>
    public class AuditingTests : IClassFixture<ApplicationFixture>
    {
        private readonly ApplicationFixture fixture;

        public AuditingTests(ApplicationFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AuditEventFromTheContainersFactoryIsStoredWithItsSuccessFlag()
        {
            // The factory the object graph (ObjectsForAudting.xml) hands out, as Evtenia.Management's Session.Save takes it; the
            // fixture sets its connection through the Application, as the host does.
            var factory = (IAuditEventFactory)ContextRegistry.GetContext().GetObject("IAuditEventFactory");
            string sessionId = Guid.NewGuid().ToString();

            using (IAuditEvent succeeded = factory.Create(sessionId, AuditAction.Create, AuditTargetType.SAU, "Role A",
                                                          AuditParameterType.None, string.Empty, 0, string.Empty))
            {
                succeeded.SetSucceeded(string.Empty);
            }

            var batch = new AuditEventBatch(sessionId);
            batch.Add(AuditAction.RenameType, AuditTargetType.RbacRole, "Role A", AuditParameterType.Name, "Role B");
            using (factory.Create(batch))
            {
                // The change fails: the event is not marked as succeeded.
            }

            var rows = fixture.Query("SELECT Action, TargetName, ParameterValue, Succeeded FROM dbo.AuditEvents WHERE SessionID = @p0 ORDER BY ID", sessionId)
                .Select(row => (AuditAction)(int)row[0] + " " + row[1] + " " + row[2] + " " + (bool)row[3]);

            Assert.Equal(new[] { "Create Role A  True", "RenameType Role A Role B False" }, rows);
        }

        /// <summary>
        /// An audited change goes through the security connection set on the Application: it fails while that leads
        /// nowhere and is recorded once it is set back.
        /// </summary>
        [Fact]
        public void AuditEventsGoThroughTheSecurityConnectionSetOnTheApplication()
        {
            var factory = (IDaoFactory)fixture.Application.Services.GetService("RBADAOFactory");
            IDatabaseAccessConfiguration security = fixture.Application.DatabaseAccessConfigurationForEvteniaSecurity;
            string role = "Auditors " + Guid.NewGuid().ToString("N").Substring(0, 8);

            security.Connection = "Data Source=127.0.0.1,1;Initial Catalog=evtenia;User ID=evtenia;Password=evtenia;Connect Timeout=2;";
            try
            {
                Assert.ThrowsAny<SqlException>(() => factory.RoleDao.AddRole(role));
            }
            finally
            {
                security.Connection = fixture.ConnectionString;
            }
            factory.RoleDao.AddRole(role);
            Assert.Equal(new[] { "Create True" }, fixture.AuditRows(role));
        }
    }
}
