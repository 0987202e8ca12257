/*
 * Carries one event record of any event type in a single flat shape. Common fields such as
 * computer, type, time, user and action sit beside device, file, command line, network and scan
 * fields in the same object. Every field is read-write.
 */
using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
    public interface IEventDto : IDto
    {
        int ComputerID { get; set; }

        int EventType { get; set; }

        DateTime EventTime { get; set; }

        string UserName { get; set; }

        int Action { get; set; }

        string MessageId { get; set; }

        string MessageIdSource { get; set; }

        string DeviceDescription { get; set; }

        int DeviceTypeID { get; set; }

        string DeviceModel { get; set; }

        string DeviceInstance { get; set; }

        string RuleGUIDs { get; set; }

        string RuleNames { get; set; }

        string GUID { get; set; }

        string TrueFileType { get; set; }

        /// <summary>
        /// FileSize is a long, so sizes beyond the int range still fit.
        /// </summary>
        long FileSize { get; set; }

        string DestinationPath { get; set; }

        int DestinationType { get; set; }

        string DestinationValue { get; set; }

        string SourcePath { get; set; }

        string Role { get; set; }

        string Name { get; set; }

        string FileName { get; set; }

        string FilePath { get; set; }

        string FileVersion { get; set; }

        string FileChecksum { get; set; }

        string CommandLine { get; set; }

        string Session { get; set; }

        string Desktop { get; set; }

        int SubType { get; set; }

        string Location { get; set; }

        /// <summary>
        /// Protocol, Direction, the ports, ScanType and TargetType hold raw int codes rather than
        /// enum values, and this interface gives no mapping for them.
        /// </summary>
        int Protocol { get; set; }

        int Direction { get; set; }

        string LocalAddress { get; set; }

        string RemoteAddress { get; set; }

        int LocalPort { get; set; }

        int RemotePort { get; set; }

        int ScanType { get; set; }

        int TargetType { get; set; }

        string Target { get; set; }
    }
}
