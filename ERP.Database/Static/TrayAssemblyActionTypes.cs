/*
 * Names the integer codes stored in a pallet's tray assembly action.
 */
namespace ERP.Database.Static
{
    /// <summary>Values of Pallet.TrayAssemblyActionType.</summary>
    public enum TrayAssemblyActionTypes
    {
        None = 0,
        AssembledToAssembleBis = 1
    }
}
