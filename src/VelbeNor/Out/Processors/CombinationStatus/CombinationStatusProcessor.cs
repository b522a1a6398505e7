/*
 * Checks incoming combination status messages and sends each one to unschedule, schedule or
 * produce handling. CanProcess gates a whole batch on an interface flag. Process then handles one
 * message: GetInitialChecksResult validates the machine and the orders, the status selects a
 * handler, and any exception becomes an error on the message instead of escaping. Schedule and
 * Produce group the order lines by order number and part number. They resolve each group to a
 * production order row id, merge its lines into one order status and pass that to
 * CombinationStatusFunctions. Every group is attempted, but a single failed group makes the
 * overall result false.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.VelbeNor.Out.Classes;
using ERP.Database;
using ERP.Domain.Utilities;
using ERP.Domain.Utilities.MathExtensions;

// ReSharper disable UseNullPropagation

#nullable enable

namespace CyroNor.VelbeNor.Out.Processors.CombinationStatus {
    public static class CombinationStatusProcessor {
        /// <summary>
        /// When the interface is disabled, every message in the array gets the same error so each
        /// one reports why it was skipped, and the batch returns false. When it is enabled, the
        /// array is not inspected at all.
        /// </summary>
        public static bool CanProcess(DRDataTransferOutCombinationStatus[] combinationStatusList) {
            if (DRUtils.IsCombinationStatusEnabled) {
                return true;
            }

            combinationStatusList.ToList().ForEach(x => { x.AddError("Interface is not enabled"); });
            return false;
        }

        public static async Task<bool> Process(
            ErpDatabaseContainer dbContext,
            DRDataTransferOutCombinationStatus combinationStatus,
            string fileName
        ) {
            // Database failures, parse failures in the row lookup and handler exceptions inside
            // this block are all caught below and recorded as a CRASH error on the message, so
            // callers only see true or false.
            try {
                if (!await GetInitialChecksResult(combinationStatus, dbContext)) {
                    return false;
                }

                switch (CombinationStatusFunctions.GetStatus(combinationStatus)) {
                    case CombinationStatusStatus.Unscheduled: {
                        // An Unscheduled status is acted on only together with Transaction 2. Any
                        // other transaction value adds an error and returns false without touching
                        // the database.
                        if (combinationStatus.Transaction == 2) {
                            return await Unschedule(combinationStatus, fileName, dbContext);
                        }

                        combinationStatus.AddError(
                            $"wtf is this unschedule with status {combinationStatus.Status} and transaction {combinationStatus.Transaction}"
                        );

                        return false;
                    }
                    case CombinationStatusStatus.Scheduled: {
                        return await Schedule(combinationStatus, fileName, dbContext);
                    }
                    // Full and partial production share one handler. Any difference between them
                    // is left to CombinationStatusFunctions.Produce.
                    case CombinationStatusStatus.Produced:
                    case CombinationStatusStatus.PartialProduced: {
                        return await Produce(combinationStatus, fileName, dbContext);
                    }
                    default: {
                        combinationStatus.AddError($"wtf is this status {combinationStatus.Status}");
                        return false;
                    }
                }
            }
            catch (Exception ex) {
                combinationStatus.AddError($"CRASH {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Returns false after adding an error on the first failed check. A machine counts only if
        /// it is not deleted. Unscheduled messages skip the order check, so Schedule and Produce
        /// can rely on Orders being non-null and non-empty once these checks pass.
        /// </summary>
        public static async Task<bool> GetInitialChecksResult(
            DRDataTransferOutCombinationStatus combinationStatus,
            ErpDatabaseContainer dbContext
        ) {
            if (!await dbContext.Machines.Where(x => x.Code == combinationStatus.MachineCode && !x.IsDeleted)
                .AnyAsync()) {
                combinationStatus.AddError($"Machine code not found {combinationStatus.MachineCode}");
                return false;
            }

            if (CombinationStatusFunctions.GetStatus(combinationStatus) != CombinationStatusStatus.Unscheduled) {
                if (combinationStatus.Orders == null || !combinationStatus.Orders.Any()) {
                    combinationStatus.AddError("No orders");
                    return false;
                }
            }

            return true;
        }

        public static async Task<bool> Unschedule(
            DRDataTransferOutCombinationStatus combinationStatus,
            string fileName,
            ErpDatabaseContainer dbContext
        ) {
            return await CombinationStatusFunctions.Unschedule(fileName, combinationStatus, dbContext);
        }

        public static async Task<bool> Schedule(
            DRDataTransferOutCombinationStatus combinationStatus,
            string fileName,
            ErpDatabaseContainer dbContext
        ) {
            var result = true;
            // Lines with the same order number and part number become one group. For example, two
            // lines for order A, part 1, with Outs 2 and 3 and SheetsScheduled 100 and 50 are sent
            // once, with Outs 5 and SheetsScheduled 150.
            foreach (var groupedOrderStatus in combinationStatus.Orders.GroupBy(x => new {
                         x.OrderNumber,
                         x.PartNumber,
                     })) {
                // The lookup uses only the first line of the group, which is enough because every
                // line in the group shares the same order and part number.
                var productionOrderRowId = await _getProductionOrderRowId(groupedOrderStatus.First(), dbContext);
                // A row id of 0 means no matching row. The cast to int? lets the shared
                // IsNullOrZero check be used. The error is recorded and the loop moves on, so the
                // other groups are still scheduled while the result stays false.
                if (((int?)productionOrderRowId).IsNullOrZero()) {
                    result &= false;
                    combinationStatus.AddError(
                        $"Order {groupedOrderStatus.First().OrderNumber} partNumber {groupedOrderStatus.First().PartNumber} not found"
                    );
                    continue;
                }

                // Width, length and divisor come from the first line of the group, and the counts
                // and waste values are summed. Outs and the sheet counts are summed as long and
                // cast back to their field types.
                var transferredOrder = new DRDataTransferOutCombinationStatusCombinationOrderStatus {
                    OrderNumber = groupedOrderStatus.First().OrderNumber,
                    PartNumber = groupedOrderStatus.First().PartNumber,
                    SheetWidth = groupedOrderStatus.First().SheetWidth,
                    SheetLength = groupedOrderStatus.First().SheetLength,
                    Outs = (ushort)groupedOrderStatus.ToList().Select(x => (long)x.Outs).ToList().Sum(),
                    SheetsScheduled = (ulong)groupedOrderStatus.Select(x => (long)x.SheetsScheduled).Sum(),
                    SheetsProduced = (ulong)groupedOrderStatus.Select(x => (long)x.SheetsProduced).Sum(),
                    SheetsWaste = groupedOrderStatus.Select(x => x.SheetsWaste).Sum(),
                    Divisor = groupedOrderStatus.First().Divisor,
                    DryEndWasteArea = groupedOrderStatus.Select(x => x.DryEndWasteArea).Sum(),
                    DryEndWasteWeight = groupedOrderStatus.Select(x => x.DryEndWasteWeight).Sum(),
                };

                var scheduleResult = await CombinationStatusFunctions.Schedule(
                    productionOrderRowId,
                    fileName,
                    transferredOrder,
                    combinationStatus,
                    dbContext
                );
                // Using &= rather than returning early means every group is scheduled even after a
                // failure, and the message result is true only if all groups succeeded.
                result &= scheduleResult;
            }

            return result;
        }

        public static async Task<bool> Produce(
            DRDataTransferOutCombinationStatus combinationStatus,
            string fileName,
            ErpDatabaseContainer dbContext
        ) {
            var result = true;
            // Follows the same grouping, lookup and merge steps as Schedule. The only difference
            // is that each merged group is passed to CombinationStatusFunctions.Produce.
            foreach (var groupedOrderStatus in combinationStatus.Orders.GroupBy(x => new {
                         x.OrderNumber,
                         x.PartNumber,
                     })) {
                var productionOrderRowId = await _getProductionOrderRowId(groupedOrderStatus.First(), dbContext);
                if (((int?)productionOrderRowId).IsNullOrZero()) {
                    result &= false;
                    combinationStatus.AddError(
                        $"Order {groupedOrderStatus.First().OrderNumber} partNumber {groupedOrderStatus.First().PartNumber} not found"
                    );
                    continue;
                }

                var transferredOrder = new DRDataTransferOutCombinationStatusCombinationOrderStatus {
                    OrderNumber = groupedOrderStatus.First().OrderNumber,
                    PartNumber = groupedOrderStatus.First().PartNumber,
                    SheetWidth = groupedOrderStatus.First().SheetWidth,
                    SheetLength = groupedOrderStatus.First().SheetLength,
                    Outs = (ushort)groupedOrderStatus.ToList().Select(x => (long)x.Outs).ToList().Sum(),
                    SheetsScheduled = (ulong)groupedOrderStatus.Select(x => (long)x.SheetsScheduled).Sum(),
                    SheetsProduced = (ulong)groupedOrderStatus.Select(x => (long)x.SheetsProduced).Sum(),
                    SheetsWaste = groupedOrderStatus.Select(x => x.SheetsWaste).Sum(),
                    Divisor = groupedOrderStatus.First().Divisor,
                    DryEndWasteArea = groupedOrderStatus.Select(x => x.DryEndWasteArea).Sum(),
                    DryEndWasteWeight = groupedOrderStatus.Select(x => x.DryEndWasteWeight).Sum(),
                };

                var produceResult = await CombinationStatusFunctions.Produce(
                    productionOrderRowId,
                    fileName,
                    transferredOrder,
                    combinationStatus,
                    dbContext
                );
                // As in Schedule, one failed group makes the result false without stopping the
                // remaining groups.
                result &= produceResult;
            }

            return result;
        }

        /// <summary>
        /// Maps an order line to the Id of a non-deleted production order row, matching on the
        /// document number of the row's order and on the row number derived from the part number.
        /// </summary>
        private static async Task<int> _getProductionOrderRowId(
            DRDataTransferOutCombinationStatusCombinationOrderStatus orderStatus,
            ErpDatabaseContainer dbContext
        ) {
            var rowNumberStr = orderStatus.PartNumber;

            // The first two characters are taken before parsing, so a part number shorter than two
            // characters throws here. Process reports that as a CRASH error.
            if (OutputProcessorsUtils.IsSELSAVIA()) {
                rowNumberStr = rowNumberStr.Substring(0, 2);
            }

            // Part numbers are one-based while row numbers are zero-based. For example, part "3"
            // matches RowNumber 2. With SELSAVIA only the first two characters count, so "0305"
            // becomes "03" and then row 2. A non-numeric part number throws here, and Process
            // turns that into a CRASH error on the report.
            var rowNumber = int.Parse(rowNumberStr) - 1;

            var productionOrderRow =
                await dbContext.ProductionOrderRows.Where(x =>
                        x.Order.DocumentNumber == orderStatus.OrderNumber && x.RowNumber == rowNumber && !x.IsDeleted)
                    .Select(x => x.Id).FirstOrDefaultAsync();
            // FirstOrDefaultAsync returns 0 for int when no row matches, and both callers treat 0
            // as not found.
            return productionOrderRow;
        }
    }
}
