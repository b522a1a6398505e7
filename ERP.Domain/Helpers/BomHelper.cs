using ERP.Database;

namespace ERP.Domain.Helpers
{
    public static class BomHelper
    {
        /// <summary>The kg of one roll of a roll-cut BOM: its m² per unit at the grammage of its production quality's
        /// product (the paper it is cut from), else of its production quality; 0 when neither gives one.</summary>
        public static decimal GetRollCutUnitQuantity(BomDetail bomDetail) {
            decimal grammage = bomDetail.ProductionQualityProduct?.Grammage ?? bomDetail.ProductionQuality?.Grammage ?? 0;
            return bomDetail.M2Unit * grammage / 1000;
        }
    }
}
