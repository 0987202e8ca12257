/*
 * Lists the outcomes an event can record, exposed to COM under a fixed GUID; values count from
 * zero, so UnknownAction is 0.
 */
namespace Evtenia.Management.Services.EventViewer
{
    [System.Runtime.InteropServices.GuidAttribute("82BEE715-E686-4a96-9A23-1F96BAC11DB5")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum EventAction
    {
        UnknownAction,
        Blocked,
        UserBlocked,
        UserOverrode,
        AlertedOnly,
        ReadOnly,
        None,
        Authorised,
        Warned,
        Proceeded
    };
}
