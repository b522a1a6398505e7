/*
 * Works out the share of the production order row's sheets that a given quantity represents. It
 * then adds one paper expense line per paper type to the order body. Paper weights come from the
 * product's BOM production quality and are summed by paper code. A matching roll product is chosen
 * for each paper type. Errors are gathered across paper types and thrown together at the end.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.Peltezo.Objects.ProductionOrder;
using ERP.Database;
using ERP.Domain.Costs;

namespace CyroNor.Peltezo.Requests.ProductionOrder
{
    public partial class Helper
    {
        /// <summary>
        /// Restituisce il calcolo di quanti fogli sono stati fatti inOP, la % e i kg di carta effettivamente usati
        /// </summary>
        public static async Task<decimal> PerformPaperCalculationsForRePalletize(Body productionOrderBody, ProductionOrderRow productionOrderRow, ErpDatabaseContainer dbContext, decimal totalQuantity)
        {
            // Errors are collected rather than thrown at once, so one failing paper type does not
            // stop the others from being processed.
            var errors = new List<PeltezoException>();
            decimal quantityRatio = 1;
            var currentSheetQuantity = await _getCurrentSheetQuantity(dbContext, productionOrderRow.Id, totalQuantity);
            var totalSheetQuantity = await _getCurrentSheetQuantity(dbContext, productionOrderRow.Id, productionOrderRow.Quantity);
            // The same helper is called with the requested quantity and with the row's full
            // quantity; for example, 500 sheets against 2000 gives 0.25.
            quantityRatio = currentSheetQuantity / totalSheetQuantity;

            var paperTypeKgs = new Dictionary<string, decimal>();

            var bomDetail = await dbContext.BomDetails
                .Where(x => x.Bom.ProductId == productionOrderRow.ProductId && !x.IsDeleted)
                .Include("ProductionQuality")
                .FirstOrDefaultAsync();

            //prendo i fogli per trovare il PaperWeight (grammatura)
            CostsHelper.IterateQualityPapers(bomDetail.ProductionQuality, (productPaperType, flute, weightByMq, flutedCuttingDieLengthInMeters) =>
            {
                // Keyed by paper code, so layers sharing the same code are summed and each paper
                // type yields one expense line.
                decimal existingKgs;
                // When the code is not yet in the dictionary, TryGetValue leaves existingKgs at
                // zero, so the first layer starts the sum from nothing.
                paperTypeKgs.TryGetValue(productPaperType.Code, out existingKgs);
                // For example, a layer weighing 0.15 per square metre with a length of 2 metres
                // adds 0.3.
                paperTypeKgs[productPaperType.Code] = existingKgs + weightByMq * flutedCuttingDieLengthInMeters;
            }, null);

            //calcolo kg usati: 
            foreach (var paperType in paperTypeKgs.Keys)
            {
                // First choice is a "Carta in Bobina" pallet of this paper type that is still in
                // stock: not downloaded and with no outbound transaction row. No ordering is
                // applied, so any matching pallet may be returned.
                var paperLeftover = await dbContext.Pallets
                .Where(x => !x.IsDeleted && !x.HasBeenDownloaded && x.OutboundProductTransactionRowId == null && x.Product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Carta in Bobina")
                   .Select(x => new { Product = x.Product, ProductMeasureUnitCode = x.Product.MainMeasureUnit.ExternalCode, PaperType = dbContext.PaperTypeProductRanges.Where(y => y.ProductId == x.ProductId && !y.IsDeleted).Select(y => y.PaperType).FirstOrDefault() })
                   .Where(x => x.PaperType.Code == paperType).FirstOrDefaultAsync();

                if (paperLeftover == null)
                {
                    // The fallback takes the downloaded pallet with the latest outbound document
                    // date. The final Select drops Date, so the projection has the same anonymous
                    // type as paperLeftover.
                    paperLeftover = await dbContext.Pallets
                        .Where(x => !x.IsDeleted && x.HasBeenDownloaded && x.Product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Carta in Bobina")
                        .Select(x => new { Date = x.OutboundProductTransactionRow.ProductTransaction.DocumentDate, Product = x.Product, ProductMeasureUnitCode = x.Product.MainMeasureUnit.ExternalCode, PaperType = dbContext.PaperTypeProductRanges.Where(y => y.ProductId == x.ProductId && !y.IsDeleted).Select(y => y.PaperType).FirstOrDefault() })
                        .Where(x => x.PaperType.Code == paperType)
                        .OrderByDescending(x => x.Date)
                        .Select(x => new { Product = x.Product, ProductMeasureUnitCode = x.Product.MainMeasureUnit.ExternalCode, PaperType = dbContext.PaperTypeProductRanges.Where(y => y.ProductId == x.Product.Id && !y.IsDeleted).Select(y => y.PaperType).FirstOrDefault() })
                        .FirstOrDefaultAsync();
                }

                // If neither query finds a pallet, the paper type is skipped without an expense
                // line or an error.
                if (paperLeftover != null)
                {
                    try
                    {
                        var expenseLine = await _buildUsedRowBody(paperLeftover.Product, paperLeftover.ProductMeasureUnitCode, paperTypeKgs[paperType], paperType, dbContext, productionOrderRow.ProductionDate);
                        productionOrderBody.expenseLines.Add(expenseLine);
                    }
                    catch (PeltezoExceptions ex)
                    {
                        // Only PeltezoExceptions are caught and unpacked; any other exception
                        // escapes immediately.
                        errors.AddRange(ex.Exceptions);
                    }
                }
            }

            if (errors.Any())
            {
                // Expense lines added before the failure stay on productionOrderBody when this is
                // thrown.
                throw new PeltezoExceptions(errors);
            }

            return quantityRatio;
        }
    }
}
