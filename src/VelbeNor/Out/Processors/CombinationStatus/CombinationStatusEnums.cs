/*
 * Two parallel enums: both share Unscheduled, Scheduled and Produced as 0 to 2, and only the
 * status enum adds PartialProduced at 3.
 */
namespace CyroNor.VelbeNor.Out.Processors.CombinationStatus
{
    public enum CombinationStatusStatus
    {
        Unscheduled,
        Scheduled,
        Produced,
        PartialProduced
    }

    public enum CombinationStatusTransaction
    {
        Unscheduled,
        Scheduled,
        Produced
    }
}
