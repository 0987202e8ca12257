/*
 * Holds the criteria an IEventFilter carries: a date range, a sort column, an include-deleted flag
 * and string filter values. EventViewer.MapFilter turns it into the data access filter.
 */
using System;
using Evtenia.Management.Collections;
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Services.EventViewer
{
    internal sealed class EventFilter : IEventFilter
    {
        /// <summary>
        /// The default DateTime means no lower bound; MapFilter copies the date only when it
        /// differs from the default.
        /// </summary>
        private DateTime m_fromDate = new DateTime();
        /// <summary>
        /// The default DateTime means no upper bound, treated the same way as FromDate.
        /// </summary>
        private DateTime m_toDate = new DateTime();
        private EventField m_sortColumn;
        /// <summary>
        /// Created once and never replaced; callers add entries keyed by FilterType names, which
        /// MapFilter parses without regard to case.
        /// </summary>
        private readonly IStringDictionary m_filterValues = new Evtenia.Management.Collections.StringDictionary();
        private bool m_includeDeleted;

        #region IEventFilter Members

        public DateTime FromDate
        {
            get
            {
                return m_fromDate;
            }
            set
            {
                m_fromDate = value;
            }
        }

        public DateTime ToDate
        {
            get
            {
                return m_toDate;
            }
            set
            {
                m_toDate = value;
            }
        }

        public EventField SortColumn
        {
            get
            {
                return m_sortColumn;
            }
            set
            {
                m_sortColumn = value;
            }
        }

        public bool IncludeDeleted
        {
            get
            {
                return m_includeDeleted;
            }
            set
            {
                m_includeDeleted = value;
            }
        }

        public IStringDictionary FilterValues
        {
            get { return m_filterValues; }
        }

        #endregion
    }
}
