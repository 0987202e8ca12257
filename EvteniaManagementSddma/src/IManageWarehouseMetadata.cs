using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Tracks when data last came from a warehouse and starts metadata requests.
    /// </summary>
    [ComVisible(true)]
    [Guid("DFEEB3C1-DF72-41b2-994F-17AD0170A88B")]
    public interface IManageWarehouseMetadata
    {
        /// <summary>
        /// Get time when last data was received in UTC.
        /// </summary>
        DateTime LastReceivedTime { get; }

        /// <summary>
        /// Clear the last received time field.
        /// </summary>
        void ClearMetadata();

        /// <summary>
        /// Initiates metadata request to a warehouse.
        /// </summary>
        void InitiateMetadataExchange();
    }
}
