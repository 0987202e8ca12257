/*
 * Describes the COM-visible filter that bounds events by date range, picks the sort column and
 * holds extra string filter values.
 */
using System;

using Evtenia.Management.Collections;

namespace Evtenia.Management.Services.EventViewer
{
    
    [System.Runtime.InteropServices.GuidAttribute( "E6D9856E-912D-47e6-A77F-B4F5AD7B555B" )]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IEventFilter
    {
        DateTime FromDate
        {
            get;
            set;
        }

        DateTime ToDate
        {
            get;
            set;
        }

        EventField SortColumn
        {
            get;
            set;
        }

        /// <summary>
        /// Only a getter is exposed, so callers fill the supplied dictionary instead of replacing
        /// it.
        /// </summary>
        IStringDictionary FilterValues
        {
            get;
        }
    }
}
