/*
 * Two pallet preparation states: IN is 0 and OUT is 1.
 */
namespace CyroNor.VelbeNor.Out.Processors.Custom.PalletPreparationStatus
{
    public enum PalletPreparationStatusEnum
    {
        IN,
        OUT
    }
}
