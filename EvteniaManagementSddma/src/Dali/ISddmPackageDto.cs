/*
 * Holds one package record linked to a computer by ComputerId, with version strings, a checksum
 * and a notification time.
 */
using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Sddma.Dali
{
    public interface ISddmPackageDto : IDto
    {
        int ComputerId { get; set; }

        string EngineVersion { get; set; }

        string IdeChecksum { get; set; }

        DateTime NotificationTime { get; set; }

        string ProductId { get; set; }

        string SavVersion { get; set; }

        string VirusDataVersion { get; set; }
    }
}
