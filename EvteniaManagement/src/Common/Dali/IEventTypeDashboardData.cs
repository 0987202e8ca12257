/*
 * Exposes read-only dashboard figures per event type: the threshold and the count of endpoints
 * over it.
 */
namespace Evtenia.Management.Common.Dali
{
    public interface IEventTypeDashboardData
    {
        int EventType { get; }
        int Threshold { get; }
        int NumberOfEndpointsOver { get; }
    }
}
