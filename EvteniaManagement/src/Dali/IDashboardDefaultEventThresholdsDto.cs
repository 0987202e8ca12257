/*
 * Carries one default threshold as integer event type and threshold values.
 */
namespace Evtenia.Management.Dali
{
    public interface IDashboardDefaultEventThresholdsDto : IDto
    {
        int EventType { get; set; }
        int Threshold { get; set; }
    }
}
