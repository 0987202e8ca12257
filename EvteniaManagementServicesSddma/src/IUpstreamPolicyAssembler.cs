using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Common.Dali;


namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Maps upstream policies to and from their records.
    /// </summary>
    internal interface IUpstreamPolicyAssembler : IAssembler<UpstreamPolicy, IComputerBasedPolicyDto>
    {
    }
}
