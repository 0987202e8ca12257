/*
 * COM-visible schedule policy repository combining the generic, policy and server-policy
 * repository roles. It adds Discard and lookups by id, name and server.
 */
using System;
using System.Runtime.InteropServices;

using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("73A2BAE7-54AC-416c-AE30-4501372E2C5D")]
    public interface ISchedulePolicyRepository : IRepository<ISchedulePolicy>, IPolicyRepository<ISchedulePolicy>, IServerPolicyRepository<ISchedulePolicy>
    {
        void Discard(ISchedulePolicy objArg);

        ISchedulePolicy GetById(int idArg);

        ISchedulePolicy GetByName(string nameArg);

        ISchedulePolicy GetByServer(IServer serverArg);
    }
}
