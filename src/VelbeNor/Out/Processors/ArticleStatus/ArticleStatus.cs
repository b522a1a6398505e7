/*
 * Handles ArticleStatus records by writing their palletization figures onto a production order
 * row's routing. Process runs GetInitialChecksResult, which checks that a Bom exists for the
 * record's Number, that a palletization order is present, and that order and part number resolve
 * to a production order row. Only then does it call SavePalletizationData for that row. Failures
 * become AddError messages on the record and a false result, and Process turns any exception into
 * a CRASH error.
 */
namespace CyroNor.VelbeNor.Out.Processors.ArticleStatus
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;

    using CyroNor.VelbeNor.Out.Classes;

    using ERP.Database;
    using ERP.Domain.Utilities;
    using ERP.Domain.Utilities.MathExtensions;
    using ERP.Domain.Utilities.String;

    public static class ArticleStatusFunctions
    {
        public static async Task<bool> SavePalletizationData(
            int productionOrderRowId,
            ErpDatabaseContainer dbContext,
            DRDataTransferOutArticleStatus articleStatus)
        {
            // Only the routing with the highest Sequence among the row's non-deleted routings is
            // updated; earlier routings are left alone.
            var productionOrderRowRouting =
                await dbContext.ProductionOrderRowRoutings.Where(x => x.ProductionOrderRowId == productionOrderRowId && !x.IsDeleted)
                    .OrderByDescending(x => x.Sequence).FirstOrDefaultAsync();
            if (productionOrderRowRouting == null)
            {
                articleStatus.AddError("Failed to find ProductionOrderRowRouting");
                return false;
            }

            string palletTypeCode = articleStatus.Palletization.Order.PalletType.Truncate(5);

            // FirstOrDefaultAsync yields 0 when no non-deleted pallet type has that code, and the
            // routing then keeps the pallet type it already had.
            var palletTypeId = await dbContext.PalletTypes.Where(x => x.Code == palletTypeCode && !x.IsDeleted).Select(x => x.Id).FirstOrDefaultAsync();
            if (!((int?)palletTypeId).IsNullOrZero())
            {
                productionOrderRowRouting.PalletTypeId = palletTypeId;
            }

            productionOrderRowRouting.QuantityPerPallet = (int)articleStatus.Palletization.Order.QuantityPerPallet;
            productionOrderRowRouting.LayersPerPallet = (int)articleStatus.Palletization.Order.NumStacksPerPallet;
            // Forcing at least one layer keeps the division below from dividing by zero.
            if (productionOrderRowRouting.LayersPerPallet.IsNullOrZero())
            {
                productionOrderRowRouting.LayersPerPallet = 1;
            }

            productionOrderRowRouting.BundlesPerLayer = 1;
            // This is integer division with one bundle per layer. For example, 1200 per pallet
            // over 6 layers gives 200 per bundle, and 1000 over 3 gives 333 with the remainder
            // dropped. With 0 stacks the layer count becomes 1, so the bundle holds all 1200.
            productionOrderRowRouting.QuantityPerBundle = productionOrderRowRouting.QuantityPerPallet / productionOrderRowRouting.LayersPerPallet;

            var nrow = await dbContext.SaveChangesAsync();

            // If nothing changed because the values were already equal, the count is 0 and this
            // is treated as success.
            if (nrow > 1)
            {
                // SaveChangesAsync has already committed by this point, so this error does not
                // undo what was saved.
                articleStatus.AddError("Savechanges error");
                return false;
            }

            return true;
        }
    }

    public static class ArticleStatusProcessor
    {
        public static bool CanProcess(DRDataTransferOutArticleStatus[] articleStatusList)
        {
            if (DRUtils.IsArticleStatusEnabled)
            {
                return true;
            }

            articleStatusList.ToList().ForEach(x => { x.AddError("Interface is not enabled"); });

            return false;
        }

        public static async Task<bool> Process(ErpDatabaseContainer dbContext, DRDataTransferOutArticleStatus articleStatus, string fileName)
        {
            try
            {
                (bool itcr, int productionOrderRowId) = await GetInitialChecksResult(articleStatus, dbContext);

                if (!itcr)
                {
                    return false;
                }

                return await ArticleStatusFunctions.SavePalletizationData(productionOrderRowId, dbContext, articleStatus);
            }
            catch (Exception e)
            {
                // Any exception from the checks or the save becomes a CRASH error on the record
                // and a false result instead of propagating. This includes a part number that does
                // not parse.
                articleStatus.AddError("CRASH " + e.Message);
            }
            return false;
        }

        public static async Task<(bool, int)> GetInitialChecksResult(DRDataTransferOutArticleStatus articleStatus, ErpDatabaseContainer dbContext)
        {
            // check machine
            var IsMachineOk = await dbContext.Boms.Where(x => x.Code == articleStatus.Number && !x.IsDeleted).AnyAsync();

            // The record's Number must equal the Code of a non-deleted Bom, even though the error
            // text calls it a machine code.
            if (!IsMachineOk)
            {
                articleStatus.AddError("Machine code not found " + articleStatus.Number);
                return (false, 0);
            }

            // check Orders
            if (articleStatus.Palletization == null || articleStatus.Palletization.Order == null)
            {
                articleStatus.AddError("No orders");
                return (false, 0);
            }

            var productionOrderRowId =
                await _getProductionOrderRowId(articleStatus.Palletization.Order, dbContext);

            if (((int?)productionOrderRowId).IsNullOrZero())
            {
                articleStatus.AddError("No order " + articleStatus.Palletization.Order.OrderNumber + "." + articleStatus.Palletization.Order.PartNumber);
                return (false, 0);
            }

            return (true, productionOrderRowId);
        }

        private static async Task<int> _getProductionOrderRowId(
            DRDataTransferOutArticleStatusPalletizationOrder orderStatus,
            ErpDatabaseContainer dbContext)
        {
            string partNumber = orderStatus.PartNumber;
            if (OutputProcessorsUtils.IsSELSAVIA())
            {
                // Here only the first two characters count, so a part number of 0501 becomes 05
                // and maps to row 4. A part number shorter than two characters throws.
                partNumber = partNumber.Substring(0, 2);
            }

            // The part number minus one is the RowNumber searched for: part 03 parses to 3 and is
            // looked up as row 2. int.Parse throws on text that is not a number.
            int rowNumber = int.Parse(partNumber) - 1;

            // FirstOrDefaultAsync returns 0 when no non-deleted row of the order with that
            // DocumentNumber has this row number. GetInitialChecksResult reports that case as No
            // order.
            return await
                dbContext.ProductionOrderRows.Where(
                        x => x.Order.DocumentNumber == orderStatus.OrderNumber && x.RowNumber == rowNumber && !x.IsDeleted)
                    .Select(x => x.Id).FirstOrDefaultAsync();
        }
    }
}
