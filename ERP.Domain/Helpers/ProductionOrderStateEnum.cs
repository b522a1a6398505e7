namespace ERP.Domain.Helpers
{
    /// <summary>Production order states with a fixed id.</summary>
    public enum ProductionOrderStateEnum
    {
        Established = 1
    }
}
