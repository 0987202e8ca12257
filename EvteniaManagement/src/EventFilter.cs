using System;
using System.Collections.Generic;

namespace Evtenia.Management
{
    /// <summary>
    /// Standard event filter interface defines the filtering criteria available on
    /// the event logs
    /// </summary>
    public class EventFilter : IEventFilter
    {
        /// <summary>
        /// Lower bound on the timestamp for logged events.
        /// </summary>
        public DateTime FromDate
        {
            get { return m_fromDate; }
            set { m_fromDate = value; }
        }

        /// <summary>
        /// Upper bound on the timestamp for logged events.
        /// </summary>
        public DateTime ToDate
        {
            get{return m_toDate;}
            set { m_toDate = value; }
        }

        /// <summary>
        /// Sort column
        /// </summary>
        public int SortColumn
        {
            get { return m_sortColumn; }
            set { m_sortColumn = value; }
        }

        /// <summary>
        /// Dictionary indexed by FilterType yields a filter criterion for that category.
        /// </summary>
        public IDictionary<FilterType, String> FilterValues
        {
            // There is no setter; callers fill the returned dictionary in place, and it is never
            // null.
            get { return m_filterValues; }
        }

        /// <summary>
        /// Include deleted endpoints in the event filter.
        /// </summary>
        public bool IncludeDeleted
        {
            get { return m_includeDeleted; }
            set { m_includeDeleted = value; }
        }

        /// <summary>
        /// Both bounds default to the database's date limits rather than DateTime.MinValue and
        /// MaxValue, so an untouched filter covers the full stored range.
        /// </summary>
        private DateTime m_fromDate = Utils.DefaultValues.DbDateTime;
        private DateTime m_toDate = Utils.DefaultValues.DbDateTimeMax;
        private Dictionary<FilterType, String> m_filterValues = new Dictionary<FilterType, string>();
        private int m_sortColumn;
        private bool m_includeDeleted;
    }
}
