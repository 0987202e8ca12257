using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Converts translation data to and from the data source rows that store it.
    /// </summary>
    internal interface ITranslationDataAssembler : IAssembler<TranslationData, IDataSourceEntryDto>
    {
    }
}
