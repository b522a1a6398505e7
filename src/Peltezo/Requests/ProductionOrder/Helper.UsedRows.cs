/*
 * Adds roll-paper consumption expense lines to a production order body for one production order
 * row, and returns a sheet-quantity ratio. The helper sums kilograms per paper type code from the
 * product's BOM quality, then finds a "Carta in Bobina" pallet for each code and turns it into one
 * expense line. Errors from building lines are collected and thrown together after the loop.
 */
using ERP.Database;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using CyroNor.Peltezo.Objects;
using CyroNor.Peltezo.Requests;
using ERP.Database.Context;

namespace CyroNor.Peltezo.Requests.ProductionOrder
{
    public partial class Helper
    {
        #region Private Methods

        #region private static async Task<decimal> _addUsedRows(CyroNor.Peltezo.Objects.ProductionOrder.Body productionOrderBody, ProductionOrderRow productionOrderRow, decimal totalQuantity, ErpDatabaseContainer dbContext)

        /// <summary>
        /// Expense lines are appended to productionOrderBody as they succeed, so they stay on the
        /// body even when the method ends by throwing the collected errors.
        /// </summary>
        private static async Task<decimal> _addUsedRows(CyroNor.Peltezo.Objects.ProductionOrder.Body productionOrderBody, ProductionOrderRow productionOrderRow, decimal totalQuantity, ErpDatabaseContainer dbContext)
        {
            var exceptions = new List<PeltezoException>();
            var ratio = decimal.One;

            var currentSheetQuantity = await _getCurrentSheetQuantity(dbContext, productionOrderRow.Id, totalQuantity);
            // The ratio is the sheet count for totalQuantity divided by the sheet count for the
            // row's own Quantity. For example, 1500 sheets against 1000 gives 1.5.
            ratio = currentSheetQuantity / await _getCurrentSheetQuantity(dbContext, productionOrderRow.Id, productionOrderRow.Quantity);

            // This map holds total kilograms keyed by paper type code, so layers that share a code
            // end up in a single expense line.
            var paperTypeKgs = new Dictionary<string, decimal>();

            var bomDetail = await (from x in dbContext.BomDetails
                                   where x.Bom.ProductId == productionOrderRow.ProductId && !x.IsDeleted
                                   select x).Include("ProductionQuality").FirstOrDefaultAsync();

            // Only the first non-deleted BOM detail of the product is read. Its ProductionQuality
            // is loaded eagerly because the callback walks through its papers.
            CostsHelper.IterateQualityPapers(bomDetail.ProductionQuality, (paperType, fluteDefinition, grammage, coefficient) =>
            {
                // Kilograms are grammage × coefficient × sheets. For example, 0.15 × 1.4 × 1000
                // sheets gives 210 kg, and a second layer with the same code adds to that total.
                var kgs = grammage * coefficient * currentSheetQuantity;
                if (paperTypeKgs.ContainsKey(paperType.Code)) paperTypeKgs[paperType.Code] += kgs;
                else paperTypeKgs[paperType.Code] = kgs;
            }, null);

            foreach (var paperType in paperTypeKgs.Keys)
            {
                // The first choice is a pallet still in stock: not deleted, not downloaded and not
                // tied to an outbound transaction row. Its paper type is the first non-deleted
                // range entry for the pallet's product.
                var usedRow = await (from x in dbContext.Pallets
                                     where !x.IsDeleted
                                     where !x.HasBeenDownloaded
                                     where x.OutboundProductTransactionRowId == null
                                     where x.Product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Carta in Bobina"
                                     select new
                                     {
                                         Product = x.Product,
                                         ProductMeasureUnitCode = x.Product.MainMeasureUnit.ExternalCode,
                                         PaperType = (from y in dbContext.PaperTypeProductRanges
                                                      where y.ProductId == x.ProductId
                                                      where !y.IsDeleted
                                                      select y.PaperType).FirstOrDefault()
                                     } into x
                                     where x.PaperType.Code == paperType
                                     select x).FirstOrDefaultAsync();

                if (usedRow == null)
                {
                    // If no pallet is in stock, the query falls back to already-downloaded
                    // pallets, ordered by the outbound document date with the newest first. This
                    // takes the product most recently used for that paper type.
                    usedRow = await (from x in dbContext.Pallets
                                     where !x.IsDeleted
                                     where x.HasBeenDownloaded
                                     where x.Product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Carta in Bobina"
                                     select new
                                     {
                                         Date = x.OutboundProductTransactionRow.ProductTransaction.DocumentDate,
                                         Product = x.Product,
                                         ProductMeasureUnitCode = x.Product.MainMeasureUnit.ExternalCode,
                                         PaperType = (from y in dbContext.PaperTypeProductRanges
                                                      where y.ProductId == x.ProductId
                                                      where !y.IsDeleted
                                                      select y.PaperType).FirstOrDefault()
                                     } into x
                                     where x.PaperType.Code == paperType
                                     orderby x.Date descending
                                     select new
                                     {
                                         // This projection must have the same property names,
                                         // types and order as the first query. That makes both
                                         // anonymous types identical, which lets the result be
                                         // assigned to usedRow.
                                         Product = x.Product,
                                         ProductMeasureUnitCode = x.Product.MainMeasureUnit.ExternalCode,
                                         PaperType = (from y in dbContext.PaperTypeProductRanges
                                                      where y.ProductId == x.Product.Id
                                                      where !y.IsDeleted
                                                      select y.PaperType).FirstOrDefault()
                                     }).FirstOrDefaultAsync();
                }

                // A paper type with no matching pallet is skipped without an error, so it produces
                // no expense line.
                if (usedRow == null) continue;

                try
                {
                    // The expense quantity is the summed kilograms for this paper type, and the
                    // row's production date is passed along with it.
                    var expense = await _buildUsedRowBody(usedRow.Product, usedRow.ProductMeasureUnitCode, paperTypeKgs[paperType], paperType, dbContext, productionOrderRow.ProductionDate);
                    productionOrderBody.expenseLines.Add(expense);
                }
                catch (PeltezoExceptions ex)
                {
                    // Only PeltezoExceptions are caught here, so any other exception stops the
                    // loop at once. The caught inner errors are kept so the remaining paper types
                    // are still processed.
                    exceptions.AddRange(ex.Exceptions);
                }
            }

            // All collected errors from every paper type are rethrown together as one
            // PeltezoExceptions.
            if (exceptions.Any()) throw new PeltezoExceptions(exceptions);

            return ratio;
        }

        #endregion

        #endregion
    }
}
