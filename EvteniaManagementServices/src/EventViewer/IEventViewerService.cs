/*
 * Creates an event viewer for one event type, plus filters to pass to its Initialise calls.
 */
using Evtenia.Management.Collections;

namespace Evtenia.Management.Services.EventViewer
{
    [System.Runtime.InteropServices.GuidAttribute("E870FAB3-29F8-48a5-B687-9E19E2C8A127")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IEventViewerService
    {
        IEventViewer CreateEventViewer(EventType eventTypeArg);

        IEventFilter CreateFilter();
    }
}
