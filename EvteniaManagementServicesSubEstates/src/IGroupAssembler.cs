using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.SubEstates;
using Evtenia.Management.SubEstates.Dali;


namespace Evtenia.Management.Services.SubEstates
{
    /// <summary>
    /// Maps groups to and from their records.
    /// </summary>
    internal interface IGroupAssembler : IAssembler<Group, IGroupDto>
    {
    }
}
