namespace CyroNor.VelbeNor.Out.Classes
{
    /// <summary>
    /// Values the scheduling system sends for a routing status.
    /// </summary>
    public static class ProductionOrderRowRoutingStatus
    {
        /// <summary>
        /// The ScheduleStatus of an order status: why a scheduled step waits.
        /// </summary>
        public enum ScheduleStatusEnum
        {
            PauseOrSuspendedForLaminator = 1,
            PauseOrSuspendedForExtruder = 2,
            PauseOrSuspendedForEBeam = 3
        }
    }
}

// Namespaces the module's files import; no type of theirs is used.
namespace CyroNor.VelbeNor.Out.Classes.enums { }
namespace CyroNor.VelbeNor.Out.Extensions { }
namespace CyroNor.VelbeNor.Out.Processors.OrderStatus.DTOs { }
