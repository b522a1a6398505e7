/*
 * Fills the expense lines of a production order body from one production order row and returns the
 * scale factor it used. First it adds a line for the quality product of the row's BOM. Then it
 * adds one line per distinct product from the row's requirements, restricted to the configured
 * color, paint and printed-sheet product types and excluding rejected or deleted requirements.
 * Errors from building single lines are gathered so every line is still attempted, then they are
 * thrown together at the end.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.Peltezo.Objects;
using CyroNor.Peltezo.Objects.ProductionOrder;
using ERP.Database;
using ERP.Database.CustomJsons;
using ERP.Domain.Components;
using ERP.Domain.Helpers;

namespace CyroNor.Peltezo.Requests.ProductionOrder
{
    public partial class Helper
    {
        /// <summary>
        /// Конвертирует лист запроса в Body
        /// </summary>
        public static async Task<decimal> ConvertRequirementsToProductionOrderBody(ProductionOrderRow productionOrderRow, ErpDatabaseContainer dbContext, decimal totalQuantity, Body productionOrderBody)
        {
            var exceptions = new List<PeltezoException>();
            var convertToCoefficient = 1m;

            var getTotalUsedQuantityOnRow = await _getCurrentSheetQuantity(dbContext, productionOrderRow.Id, totalQuantity);
            var getTotalUsedQuantityOnRowLast = await _getCurrentSheetQuantity(dbContext, productionOrderRow.Id, productionOrderRow.Quantity);
            // The coefficient is the sheet quantity for the requested total divided by the sheet
            // quantity for the row's full quantity. For example, 50 / 200 gives 0.25. If the
            // denominator is zero, decimal division throws DivideByZeroException.
            convertToCoefficient = getTotalUsedQuantityOnRow / getTotalUsedQuantityOnRowLast;

            //Добавление нулевого элемента с курсовым что выходит (в т.ч с переделок)
            //convertToCoefficient одинаков для всех элементов
            {
                // This step needs a non-deleted BOM detail for the row's product. If there is
                // none, bom is null and the next call throws NullReferenceException before any
                // line is built.
                var bom = await dbContext.BomDetails.Where(x => x.Bom.ProductId == productionOrderRow.ProductId && !x.IsDeleted).Include("ProductionQualityProduct.AlternativeMeasureUnit").FirstOrDefaultAsync();
                // The quantity converted here is already computed for totalQuantity, so this line
                // is not multiplied by the coefficient the way the requirement lines are.
                MeasureUnitsHelpers.TryConvert(bom.ProductionQualityProductId ?? 0,
                            bom.ProductionQualityProduct?.MainMeasureUnitId ?? 0,
                            bom.ProductionQualityProduct?.AlternativeMeasureUnitId ?? 0,
                            bom.ProductionQualityProduct?.Dimension1 ?? 0m,
                            bom.ProductionQualityProduct?.Dimension2 ?? 0m,
                            bom.ProductionQualityProduct?.Grammage ?? 0m,
                            getTotalUsedQuantityOnRow,
                            out var printedSheetQuantity);
                try
                {
                    // This is the only call that passes true as the last argument, which sets this
                    // leading line apart from the requirement lines.
                    var add = await _buildUsedRowBody(bom.ProductionQualityProduct, bom.ProductionQualityProduct?.AlternativeMeasureUnit.ExternalCode, printedSheetQuantity, true);
                    productionOrderBody.expenseLines.Add(add);
                }
                catch (PeltezoExceptions e1)
                {
                    // The error is collected rather than rethrown, so the requirement lines below
                    // are still processed.
                    exceptions.AddRange(e1.Exceptions);
                }
            }

            var colorProductTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Color");
            var paintProductTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Paint");
            var printedSheetProductTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:PrintedSheet");

            var includedTypes = new List<int>
            {
                colorProductTypeId,
                paintProductTypeId,
                printedSheetProductTypeId
            };

            var statusId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.RequirementsStatus:RejectedRequest");
            // Requirements with the rejected status are left out entirely.
            var expression = dbContext.Requirements.Where(x => x.ProductionOrderRowId == productionOrderRow.Id).Where(x => x.StatusId != statusId);
            var result = await expression
                .Where(x => includedTypes.Contains(x.Product.ProductGroup.Material.ProductTypeId))
                .Where(x => !x.IsDeleted)
                .Select(x => new { Product = x.Product, ProductGroup = x.Product.ProductGroup, MeasureUnitExternalCode = x.Product.AlternativeMeasureUnit.ExternalCode, Quantity = x.MainQuantity }) //Quantity is UnitConvertedQuantity
                .ToListAsync();

            // The projection loads ProductGroup as a separate value, so it is reattached to its
            // Product before the product is passed on.
            result.ForEach(x => x.Product.ProductGroup = x.ProductGroup);

            //Группируем выходы, чтобы один и тот же товар в разных выходах не применялся отдельно
            var groupedByProduct = result.GroupBy(x => x.Product.Id);
            foreach (var group in groupedByProduct)
            {
                // Quantities are summed as absolute values, so entries of -3 and 5 give 8 rather
                // than 2.
                MeasureUnitsHelpers.TryConvert(group.First().Product.Id,
                        group.First().Product.MainMeasureUnitId,
                        group.First().Product.AlternativeMeasureUnitId,
                        group.First().Product.Dimension1 ?? 0m,
                        group.First().Product.Dimension2 ?? 0m,
                        group.First().Product.Grammage ?? 0m,
                        group.Sum(x => Math.Abs(x.Quantity)),
                        out var printedSheetQuantity);
                try
                {
                    // The summed quantity is scaled by the coefficient. With 8 sheets and a
                    // coefficient of 0.25, the line gets 2.
                    var add = await _buildUsedRowBody(group.First().Product, group.First().MeasureUnitExternalCode, printedSheetQuantity * convertToCoefficient);
                    // Lines whose built quantity is zero or less are dropped instead of being
                    // added.
                    if (add.quantity > 0)
                    {
                        productionOrderBody.expenseLines.Add(add);
                    }
                }
                catch (PeltezoExceptions e1)
                {
                    exceptions.AddRange(e1.Exceptions);
                }

            }

            // Lines that succeeded are already in productionOrderBody when this throws, so the
            // caller receives a partly filled body along with the exception.
            if (exceptions.Any())
            {
                throw new PeltezoExceptions(exceptions);
            }

            return convertToCoefficient;
        }


    }
}
