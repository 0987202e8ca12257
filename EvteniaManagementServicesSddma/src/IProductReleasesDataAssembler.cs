using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Sddma;
using Evtenia.Management.Common.Dali;


namespace Evtenia.Management.Services.Sddma
{
    /// <summary>
    /// Maps product release data to and from their records.
    /// </summary>
    internal interface IProductReleasesDataAssembler : IAssembler<ProductReleasesData, IDataSourceEntryDto>
    {
    }
}
