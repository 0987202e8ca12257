using System;
using Evtenia.Management;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Services.Com;
using Xunit;

namespace Evtenia.Tests
{
    public class ServicesTests
    {
        [Fact]
        public void Probe()
        {
            string connectionString = Environment.GetEnvironmentVariable("EVTENIA_CONNECTION_STRING");
            using (var application = new Application())
            {
                application.DatabaseAccessConfiguration.Connection = connectionString;
                var policies = (IPolicyService)application.Services.GetService("PolicyService");
                IUnitOfWork uow = policies.CreateUnitOfWork();
                IPolicyRepository repository = policies.CreatePolicyRepository(uow);
                string name = "Probe " + Guid.NewGuid().ToString("N");
                repository.Add(policies.CreatePolicy(name, PolicyType.AntiVirus, "<blob/>"));
                uow.Commit();
                IPolicy p = repository.GetByTypeAndName(PolicyType.AntiVirus, name);
                Assert.Equal("<blob/>", p.Blob);
            }
        }
    }
}
