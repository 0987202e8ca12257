/*
 * Data-access contract for IServerDto records. It offers lookups by name, endpoint address or
 * identity tag, reads and writes of activity indicator values, and getters that return string
 * data.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Sddma.Dali
{
    public interface IServerDao : IDao<IServerDto>
    {
        ReadOnlyCollection<IServerDto> FetchAll();
        IServerDto GetByName(string name);
        IServerDto GetByEndpointAddress(string endpointAddress);
        IServerDto GetByIdentityTag(string identityTag);
        /// <summary>
        /// The write is keyed by an rmsAddress string, while the batch read below takes integer
        /// ids.
        /// </summary>
        void SetActivityIndicatorValue(string rmsAddress, int activityIndicatorValue);
        /// <summary>
        /// Batch read for the ids in idList, returned as an int-to-int dictionary.
        /// </summary>
        Dictionary<int, int> GetActivityIndicatorValues(IList<int> idList);

        string GetUpdateHierarchyData();
        string GetSubscriptionData();
        string GetBootstrapData();
        string GetServerSummaryData();

        void EnsureAllServersHaveDefaults();
    }
}
