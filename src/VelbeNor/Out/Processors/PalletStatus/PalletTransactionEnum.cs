/*
 * Four pallet transaction kinds numbered 0 to 3, with Invalid last at 3.
 */
namespace CyroNor.VelbeNor.Out.Processors.PalletStatus
{
    public enum PalletTransactionEnum
    {
        Produced,
        Updated,
        Cancelled,
        Invalid
    }
}
