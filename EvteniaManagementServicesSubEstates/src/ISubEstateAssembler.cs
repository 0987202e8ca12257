using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.SubEstates;
using Evtenia.Management.SubEstates.Dali;


namespace Evtenia.Management.Services.SubEstates
{
    /// <summary>
    /// Maps sub-estates to and from their records.
    /// </summary>
    internal interface ISubEstateAssembler : IAssembler<SubEstate, ISubEstateDto>
    {
    }
}
