/*
 * COM entry point for sub-estate work. A caller first creates a unit of work and then passes it to
 * each repository it asks for. The sub-estate and group repositories therefore operate within a
 * unit of work the caller controls. The service also exposes the sub-estate factory and the system
 * identity tag.
 */
using System.Runtime.InteropServices;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.SubEstates.Factories;

namespace Evtenia.Management.SubEstates.DomainInfrastructure
{
    [Guid("B83987AF-A4DA-413f-9E90-D5BCB0500607"), ComVisible(true)]
    public interface ISubEstatesService
    {
        ISubEstateFactory SubEstateFactory { get; }

        IUnitOfWork CreateUnitOfWork();

        ISubEstateRepository CreateSubEstateRepository(IUnitOfWork unitOfWorkArg);

        IGroupRepository CreateGroupRepository(IUnitOfWork unitOfWorkArg);

        string GetSystemIdentityTag();
    }
}
