/*
 * Names the columns an event can carry, exposed to COM; IEventFilter.SortColumn and
 * IEventViewer.GetFields use these values to identify columns.
 */
namespace Evtenia.Management.Services.EventViewer
{
    [System.Runtime.InteropServices.GuidAttribute("CE7A04D1-B6DB-4774-BD95-3D7BFB61E926")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum EventField
    {
        /// <summary>
        /// Numbering starts at 1, so a zero value matches no field; the rest count up to FileSize
        /// at 34.
        /// </summary>
        Date = 1,
        User,
        Computer,
        RuleName,
        ActionTaken,
        FileType,
        SourcePath,
        DestinationPath,
        DestinationType,
        DeviceType,
        DeviceId,
        InstanceId,
        Name,
        Description,
        FileName,
        Subtype,
        FileVersion,
        FilePath,
        Location,
        Protocol,
        Direction,
        RemotePort,
        RemoteAddress,
        Id,
        Deleted,
        FileChecksum,
        Count,
        DestinationValue,
        RuleId,
        BlockedSite,
        ReferringUrl,
        TargetType,
        Target,
        FileSize
    };
}
