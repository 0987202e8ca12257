using System.Collections;
using System.Collections.ObjectModel;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Patch
{
    /// <summary>
    /// Repository of patch policies, tracked by a unit of work.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IPatchPolicyRepository : IRepository<IPatchPolicy>, IPolicyRepository<IPatchPolicy>
    {
        /// <summary>
        /// Get all patch policies.
        /// </summary>
        ReadOnlyCollection<IPatchPolicy> GetAll();

        /// <summary>
        /// Get all patch policies, for COM clients.
        /// </summary>
        IEnumerable GetAllPatchPolicies();

        /// <summary>
        /// Get the default patch policy.
        /// </summary>
        IPatchPolicy GetDefault();
    }
}
