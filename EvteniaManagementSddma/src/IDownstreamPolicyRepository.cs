/*
 * COM-visible downstream policy repository combining the generic, policy and server-policy
 * repository roles. It adds Discard and lookups by id, name and server.
 */
using System;
using System.Runtime.InteropServices;

using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("4397E0D1-FC89-4fa5-83DF-3D5F46870321")]
    public interface IDownstreamPolicyRepository : IRepository<IDownstreamPolicy>, IPolicyRepository<IDownstreamPolicy>, IServerPolicyRepository<IDownstreamPolicy>
    {
        void Discard(IDownstreamPolicy objArg);

        IDownstreamPolicy GetById(int idArg);

        IDownstreamPolicy GetByName(string nameArg);

        IDownstreamPolicy GetByServer(IServer serverArg);
    }
}
