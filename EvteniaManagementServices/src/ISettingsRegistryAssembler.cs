using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Services
{
    /// <summary>
    /// Converts settings registry entries to and from the data source rows that store them.
    /// </summary>
    internal interface ISettingsRegistryAssembler : IAssembler<SettingsRegistry, IDataSourceEntryDto>
    {
    }
}
