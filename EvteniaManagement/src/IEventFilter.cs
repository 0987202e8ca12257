using System;
using System.Collections.Generic;

namespace Evtenia.Management
{
    /// <summary>
    /// Query filter for events. FilterValues has only a getter, so callers change the contents of
    /// the dictionary the filter owns rather than swapping it.
    /// </summary>
    public interface IEventFilter
    {
        /// <summary>
        /// From date for filtering
        /// </summary>
        DateTime FromDate {
            // FromDate and ToDate are plain DateTime values with no ordering enforced here.
            get; set;
        }

        /// <summary>
        /// Until date for filtering
        /// </summary>
        DateTime ToDate {
            get; set;
        }

        /// <summary>
        /// Sortcolumn as integer index.
        /// </summary>
        int SortColumn {
            get; set;
        }

        /// <summary>
        /// If rows that are marked as deleted should be included 
        /// in the query result.
        /// </summary>
        bool IncludeDeleted {
            get; set;
        }

        /// <summary>
        /// Get&set filter values (where clause that are applied to query string)
        /// </summary>
        IDictionary<FilterType, string> FilterValues
        {
            // Keyed by FilterType, so each filter kind holds at most one string value.
            get;
        }
    }
}
