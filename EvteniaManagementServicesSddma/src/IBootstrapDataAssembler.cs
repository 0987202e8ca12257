using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Common.Dali;


namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Maps bootstrap data to and from their records.
    /// </summary>
    internal interface IBootstrapDataAssembler : IAssembler<BootstrapData, IDataSourceEntryDto>
    {
    }
}
