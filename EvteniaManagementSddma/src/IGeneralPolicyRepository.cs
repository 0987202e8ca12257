/*
 * COM-visible general policy repository combining the generic, policy and server-policy repository
 * roles. It adds Discard and lookups by id, name and server.
 */
using System;
using System.Runtime.InteropServices;

using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("00FFA0D5-EAEA-4319-8420-D490B6FA8987")]
    public interface IGeneralPolicyRepository : IRepository<IGeneralPolicy>, IPolicyRepository<IGeneralPolicy>, IServerPolicyRepository<IGeneralPolicy>
    {
        void Discard(IGeneralPolicy objArg);

        IGeneralPolicy GetById(int idArg);

        IGeneralPolicy GetByName(string nameArg);

        IGeneralPolicy GetByServer(IServer serverArg);
    }
}
