using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Sddma.Dali;


namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Maps locations to and from their records.
    /// </summary>
    internal interface ILocationAssembler : IAssembler<Location, ILocationDto>
    {
    }
}
