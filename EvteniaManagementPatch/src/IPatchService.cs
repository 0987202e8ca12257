using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Patch
{
    /// <summary>
    /// Creates patch policies, their repository and the unit of work that tracks them.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IPatchService
    {
        /// <summary>
        /// Creates a unit of work for the current user session.
        /// </summary>
        IUnitOfWork CreateUnitOfWork();

        /// <summary>
        /// Creates a patch policy repository tracked by <paramref name="unitOfWork"/>.
        /// </summary>
        IPatchPolicyRepository CreatePatchPolicyRepository(IUnitOfWork unitOfWork);

        /// <summary>
        /// Creates a new patch policy with default settings.
        /// </summary>
        IPatchPolicy CreatePatchPolicy(string name);

        /// <summary>
        /// Creates a new patch policy with the settings of <paramref name="existingPolicy"/>.
        /// </summary>
        IPatchPolicy CreateDuplicatePatchPolicy(IPatchPolicy existingPolicy, string name);
    }
}
