using System;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    /// <summary>Kinds of measure units a quantity can be converted to.</summary>
    public enum MeasureUnitTypeEnum
    {
        Mass = 1,
        Weight = Mass
    }

    /// <summary>Conversions of a product's quantities between its measure units.</summary>
    public static class MeasureUnitsHelpers
    {
        public static bool TryConvert(this int productId, int fromMeasureUnitId, int? toMeasureUnitId, decimal dimension1, decimal dimension2, decimal grammage, decimal quantity, out decimal result) => throw new NotImplementedException("TODO-REAL");

        public static bool TryConvert(int productId, int fromMeasureUnitId, MeasureUnitTypeEnum target, decimal dimension1, decimal dimension2, decimal grammage, decimal quantity, out decimal result) => throw new NotImplementedException("TODO-REAL");

        public static bool TryConvertUnitToSquareMeters(decimal goodsQuantity, decimal dimension1, decimal dimension2, Bom bom, out decimal result) => throw new NotImplementedException("TODO-REAL");
    }
}
