/*
 * Five order statuses numbered 0 to 4, Unscheduled first and Invalid last.
 */
namespace CyroNor.VelbeNor.Out.Processors.OrderStatus
{
    public enum OrderStatusStatus
    {
        Unscheduled,
        Scheduled,
        Produced,
        Partial,
        Invalid
    }
}
