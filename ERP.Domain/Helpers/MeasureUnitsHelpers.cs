using System.Collections.Generic;
using System.Linq;
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;

namespace ERP.Domain.Helpers
{
    /// <summary>Kinds of measure units (MeasureUnit.Type), each with its own scale.</summary>
    public enum MeasureUnitTypeEnum
    {
        /// <summary>Counted pieces (sheets, boxes): one piece covers Dimension1 x Dimension2 millimeters.</summary>
        Pieces = 0,
        /// <summary>Square meters.</summary>
        SquareMeters = 4,
        /// <summary>Kilograms: a square meter weighs the grammage (g/m²) over 1000.</summary>
        Mass = 7,
        Weight = Mass
    }

    /// <summary>Conversions of a product's quantities between its measure units, through the area of a piece
    /// (Dimension1 x Dimension2, in millimeters) and the grammage (grams per square meter). A conversion that
    /// lacks what it needs (an unknown unit or kind, a zero area or grammage) fails with a result of 0.</summary>
    public static class MeasureUnitsHelpers
    {
        public static bool TryConvert(this int productId, int fromMeasureUnitId, int? toMeasureUnitId, decimal dimension1, decimal dimension2, decimal grammage, decimal quantity, out decimal result) {
            result = 0;
            if (toMeasureUnitId.IsNullOrZero()) return false;
            if (fromMeasureUnitId == toMeasureUnitId) {
                result = quantity;
                return true;
            }
            var types = _getTypes(fromMeasureUnitId, toMeasureUnitId.Value);
            return types.ContainsKey(fromMeasureUnitId) && types.ContainsKey(toMeasureUnitId.Value)
                && _convert(types[fromMeasureUnitId], types[toMeasureUnitId.Value], dimension1, dimension2, grammage, quantity, out result);
        }

        public static bool TryConvert(int productId, int fromMeasureUnitId, MeasureUnitTypeEnum target, decimal dimension1, decimal dimension2, decimal grammage, decimal quantity, out decimal result) {
            result = 0;
            var types = _getTypes(fromMeasureUnitId);
            return types.ContainsKey(fromMeasureUnitId) && _convert(types[fromMeasureUnitId], (int)target, dimension1, dimension2, grammage, quantity, out result);
        }

        /// <summary>The square meters of a quantity of pieces: each piece covers the BOM's square meters per unit when
        /// a BOM is given, else Dimension1 x Dimension2 millimeters.</summary>
        public static bool TryConvertUnitToSquareMeters(decimal goodsQuantity, decimal dimension1, decimal dimension2, Bom bom, out decimal result) {
            decimal squareMetersPerPiece = bom?.BomDetail != null ? bom.BomDetail.M2Unit : dimension1 * dimension2 / 1000000m;
            result = goodsQuantity * squareMetersPerPiece;
            return squareMetersPerPiece > 0;
        }

        private static Dictionary<int, int> _getTypes(params int[] measureUnitIds) {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStrings.Selected)) {
                return dbContext.MeasureUnits.Where(x => measureUnitIds.Contains(x.Id)).ToDictionary(x => x.Id, x => x.Type);
            }
        }

        /// <summary>From one kind to another through square meters.</summary>
        private static bool _convert(int fromType, int toType, decimal dimension1, decimal dimension2, decimal grammage, decimal quantity, out decimal result) {
            result = 0;
            if (fromType == toType) {
                result = quantity;
                return true;
            }
            decimal squareMetersPerPiece = dimension1 * dimension2 / 1000000m;
            decimal kilogramsPerSquareMeter = grammage / 1000m;
            decimal squareMeters;
            switch ((MeasureUnitTypeEnum)fromType) {
                case MeasureUnitTypeEnum.Pieces when squareMetersPerPiece > 0:
                    squareMeters = quantity * squareMetersPerPiece;
                    break;
                case MeasureUnitTypeEnum.SquareMeters:
                    squareMeters = quantity;
                    break;
                case MeasureUnitTypeEnum.Mass when kilogramsPerSquareMeter > 0:
                    squareMeters = quantity / kilogramsPerSquareMeter;
                    break;
                default:
                    return false;
            }
            switch ((MeasureUnitTypeEnum)toType) {
                case MeasureUnitTypeEnum.Pieces when squareMetersPerPiece > 0:
                    result = squareMeters / squareMetersPerPiece;
                    return true;
                case MeasureUnitTypeEnum.SquareMeters:
                    result = squareMeters;
                    return true;
                case MeasureUnitTypeEnum.Mass when kilogramsPerSquareMeter > 0:
                    result = squareMeters * kilogramsPerSquareMeter;
                    return true;
                default:
                    return false;
            }
        }
    }
}
