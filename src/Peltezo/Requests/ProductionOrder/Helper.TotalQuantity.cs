/*
 * Computes a production order's total quantity from its lots and adds one expense line per paper
 * type to the order body. Each lot adds bill-of-materials area to a running total and
 * per-paper-type weight from two product tables. If no weight was found, weights fall back to the
 * lots' big paper types scaled by the area total. Set-up paper entries are merged in, and the
 * total becomes the weight sum whenever any paper type exists. That total plus the extra quantity
 * is stored on the body and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ERP.Database;
using ERP.Domain;
using System.Threading.Tasks;
using System.Data.Entity;

namespace CyroNor.Peltezo.Requests.ProductionOrder
{
    public partial class Helper
    {
        /// <summary>
        /// The passed totalQuantity is the starting value that lots add to; the body is changed
        /// through its ExpenseLines and Quantity.
        /// </summary>
        public static async Task<decimal> _calcTotalQuantity(ProductionOrderRow productionOrderRow, CyroNor.Peltezo.Objects.ProductionOrder.Body productionOrderBody, ErpDatabaseContainer dbContext, decimal totalQuantity)
        {
            List<PeltezoException> exceptions = new List<PeltezoException>();

            // Kilograms keyed by paper type code, filled through _addPaperType; it decides the
            // fallback and feeds the expense lines.
            Dictionary<string, decimal> paperTypeKgs = new Dictionary<string, decimal>();
            foreach (var t in productionOrderBody.LotList)
            {
                var lotItem = t;
                // Lot quantity over one million gives the sheet factor; for example 2,500,000
                // gives 2.5.
                decimal currentSheetQuantity = lotItem.Quantity / 1000000;
                // A zero lot is noted and processing goes on; with a factor of zero it adds no
                // area and no weight.
                if (currentSheetQuantity == 0) {
                    exceptions.Add(new PeltezoException(PeltezoError.Badly_Configured, "BigPaper","de la Production Order",null, new { productionOrderRow.IdOdp, LotId = t.PieceId, Message = "La cantidad del lote es cero" }));
                }
                // FirstAsync throws when no bill-of-materials row links the lot piece to its big
                // paper type, so every lot needs one.
                var bomDetail = await dbContext.BomDetails.FirstAsync(bd => bd.Product.Code == lotItem.PieceId && bd.SubProduct.Code == lotItem.BigPaperType);
                // A negative lot adds its raw, unscaled quantity to the total and zeroes the
                // factor so it adds no paper weight.
                if (lotItem.Quantity < 0)
                {
                    currentSheetQuantity = 0;
                    totalQuantity += lotItem.Quantity;
                }
                else
                {
                    // With SquareMeters 1.2 and factor 2.5 this adds 3.0.
                    totalQuantity += bomDetail.SquareMeters * currentSheetQuantity;
                }
                
                (await dbContext.ProductPaperTypes
                    .Include(ppt => ppt.PaperType)
                    .Include(ppt => ppt.FluteDefinition)
                    .Include(ppt => ppt.PaperType.CalculationType)
                    .Where(ppt => ppt.Product.Code == lotItem.PieceId)
                    .ToListAsync())
                    .Where(ppt => {
                        // Only entries whose whole navigation chain is loaded and whose
                        // calculation type code is PAPEL count; the filter runs in memory after
                        // loading the lot product's rows.
                        return
                            ppt != null &&
                            ppt.FluteDefinition != null &&
                            ppt.PaperType != null &&
                            ppt.PaperType.CalculationType != null &&
                            ppt.PaperType.CalculationType.Code != null &&
                            ppt.PaperType.CalculationType.Code.Trim().ToUpper() == "PAPEL";
                    })
                    .ToList()
                    .ForEach(delegate (ProductPaperType pptExtended)
                    {
                        // Weight is M2Sheet times grammage times factor over 1000; 1.2 × 150 × 2.5
                        // / 1000 gives 0.45.
                        _addPaperType(paperTypeKgs, pptExtended.PaperType.Code,
                                    bomDetail.M2Sheet * pptExtended.Grammage * currentSheetQuantity / 1000);
                    });

                (from bomProductPaperType in dbContext.BomProductPaperTypes
                 where bomProductPaperType.Product.Code == t.PieceId
                 select bomProductPaperType)
                 .ToList()
                 .ForEach(delegate (BomProductPaperType bppt)
                 {
                     // Unlike the list above, these rows are not filtered by calculation type;
                     // they use the same weight formula.
                     _addPaperType(paperTypeKgs, bppt.PaperType.Code,
                                bomDetail.M2Sheet * bppt.Grammage * currentSheetQuantity / 1000);
                 });
            }


            // take paper from product.bigPaperType only if no sub paper types are in BomProductPaperType
            IEnumerable<KeyValuePair<string, Objects.ProductionOrder.ExpenseLine>> setUpPartialWorkloadDictionary = productionOrderBody.dynamicParams.SetUpPartialWorkloadDictionary;
            // The fallback runs only when neither product table gave any paper weight for any lot.
            if (paperTypeKgs.Count == 0)
            {

                // get list of big paper types - - - - - - - - - - - - - - - - -
                var productCodes = new HashSet<string>(productionOrderBody.LotList.Select(l => l.PieceId));

                // Neither query runs until ToList below, so product codes and paper types resolve
                // in one database query.
                var bigPaperTypes = (from product in dbContext.Products
                                     where productCodes.Contains(product.Code)
                                     select product.BigPaperType);

                var paperTypes = (from paperType in dbContext.PaperTypes
                                  where bigPaperTypes.Contains(paperType.Code)
                                  select paperType);
                // - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -


                foreach (var paperType in paperTypes.ToList())
                {
                    string paperTypeClassName = (paperType != null && paperType.CalculationType != null) ? paperType.CalculationType.Code : null;
                    if (paperTypeClassName != null && paperTypeClassName.Trim().ToUpper() == "PAPEL")
                    {
                        // The check looks for the calculation type code itself, not the paper type
                        // code, among set-up MpComponent values; a null dictionary skips nothing.
                        if (setUpPartialWorkloadDictionary == null || !setUpPartialWorkloadDictionary.Select(kv => kv.Value.MpComponent).Contains(paperTypeClassName))
                        {
                            // Uses the area total built so far; a total of 3.0 and KgM2 200 give
                            // 0.6.
                            _addPaperType(paperTypeKgs, paperType.Code,
                                        totalQuantity * paperType.KgM2 / 1000);
                        }
                    }
                }
            }

            if (setUpPartialWorkloadDictionary != null)
            {
                // StartsWith is case sensitive and untrimmed, so only components beginning exactly
                // with PA reach the PAPEL check.
                foreach (var paperType in setUpPartialWorkloadDictionary.Where(kv => kv.Value.MpComponent.StartsWith("PA")))
                {
                    string paperTypeClassName = paperType.Value.MpComponent;
                    if (paperTypeClassName != null && paperTypeClassName.Trim().ToUpper() == "PAPEL")
                    {
                        // The dictionary key serves as the paper type code, and the entry's
                        // quantity is added as weight.
                        _addPaperType(paperTypeKgs, paperType.Key,
                                    paperType.Value.Quantity);
                    }
                }
            }
            // From here the total is the weight sum, replacing the area total; with no paper types
            // the area total stays.
            if (paperTypeKgs.Count > 0)
            {
                // Take total kilograms from the sum of the kilograms of the various paper types
                totalQuantity = paperTypeKgs.Sum(pt => pt.Value);
            }

            var expenseElabTypeWithPaperTypeList = new List<string>() { "PACORTA", "PALEN", "PAROLLO" };

            foreach (var kv in paperTypeKgs)
            {
                var paperType = kv.Key;
                bool including = false;

                // Including is set only for zero-weight PA lines on orders whose
                // IndAverageUnitsPerBox is "1" and whose expense service code is one of the three
                // listed.
                if (kv.Value == 0 && productionOrderRow.IndAverageUnitsPerBox == "1" && kv.Key.StartsWith("PA"))
                {
                    including = expenseElabTypeWithPaperTypeList.Contains(productionOrderRow.Order.ExpenseService.Code);
                }

                var expenseLine = new Objects.ProductionOrder.ExpenseLine(
                                       expenseCode: paperType,
                                       quantity: kv.Value,
                                       including: including
                                       );

                productionOrderBody.ExpenseLines.Add(paperType, expenseLine);
            }

            // Extra quantity is added after the paper weights, so it never enters the expense
            // lines.
            productionOrderBody.Quantity = totalQuantity + productionOrderBody.dynamicParams.ExtraQuantity;

            return totalQuantity + productionOrderBody.dynamicParams.ExtraQuantity;
        }

    }
}
