namespace ERP.Database
{
    /// <summary>Type of a paper quality (Quality.Type).</summary>
    public enum QualityType
    {
        Standard = 0,
        Fodera = 1,
        FALSO = 2
    }

    /// <summary>Values of MeasureUnit.Type.</summary>
    public static class MeasureUnitType
    {
        public const int _default = 0;
    }

    public partial class MeasureUnit
    {
        public static class MeasureTypes
        {
            public const int LengthMeasureType = 0;
        }
    }

    /// <summary>Schedule status of a routing status (ProductionOrderRowRoutingStatus.ScheduleStatus).</summary>
    public enum ProductionOrderRowRoutingStatusScheduleStatusEnum
    {
        PauseOrSuspendedForLaminator = 1,
        PauseOrSuspendedForExtruder = 2,
        PauseOrSuspendedForEBeam = 3
    }

    /// <summary>Effect of a transaction type on the stock (TransactionType.InventoryEffectType).</summary>
    public enum InventoryEffectTypes
    {
        None = 0,
        Increase = 1,
        Decrease = 2
    }
}
