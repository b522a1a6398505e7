/*
 * Explicit values leave a gap: Discard is 0, Unscheduled is 2, nothing is 1.
 */
namespace CyroNor.VelbeNor.Out.Processors.LoadingListStatus
{
    public enum LoadingListStatusTransaction
    {
        Discard = 0,
        Unscheduled = 2
    }
}
