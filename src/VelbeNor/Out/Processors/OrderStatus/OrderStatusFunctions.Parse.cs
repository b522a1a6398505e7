/*
 * Builds or updates a routing status record for a production order row from one parsed order
 * status message, and closes the latest matching production transaction row. ParseAsync looks up a
 * live status by row id, sequence, route number and status id, creates one if none exists, and
 * then overwrites its timing, quantity, machine and file fields. It can promote the record to last
 * machine by checking the successor row's routing, and it returns null when production data leaves
 * no start run time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;
using CyroNor.VelbeNor.Out.Classes;
using ERP.Domain.Utilities.FileUtilities;
using ERP.Domain.Helpers;
using CyroNor.VelbeNor.Out.Extensions;
using CyroNor.VelbeNor.Out.Processors.OrderStatus.DTOs;

namespace CyroNor.VelbeNor.Out.Processors.OrderStatus
{
    public static partial class OrderStatusFunctions
    {
        public static async Task<ERP.Database.ProductionOrderRowRoutingStatus> ParseAsync(int productionOrderRowId, DRDataTransferOutOrderStatus orderStatus, int statusId, ErpDatabaseContainer dbContext, int machineId, decimal quantity, string fileName)
        {
            // The sequence is part of the lookup key below, so a message that yields a different
            // sequence creates a new status instead of updating an existing one.
            var sequence = await _parseLaminatorSequence(orderStatus, productionOrderRowId, dbContext);

            var entity = await dbContext.ProductionOrderRowRoutingStatus.FirstOrDefaultAsync(x => x.ProductionOrderRowId == productionOrderRowId && x.Sequence == sequence && x.RouteValue == (int)orderStatus.RouteNumber && x.StatusId == statusId && !x.IsDeleted);

            // Only the key fields and machine are set here, because the fields below are written
            // for both new and found records.
            if (entity == null)
            {
                entity = new ERP.Database.ProductionOrderRowRoutingStatus()
                {
                    ProductionOrderRowId = productionOrderRowId,
                    Sequence = sequence,
                    StatusId = statusId,
                    RouteValue = (int)orderStatus.RouteNumber,
                    MachineId = machineId
                };

                entity.IsDeleted = false;
            }

            entity.TimeStamp = orderStatus.TimeStamp;
            entity.MachineId = machineId;
            entity.StartTime = orderStatus.StartTime;
            entity.EndTime = orderStatus.EndTime;
            entity.Quantity = quantity;
            entity.FileName = fileName;
            entity.IsLastMachine = orderStatus.IsLastMachine;

            // CONTROL IF IT IS LastMachine
            if (!entity.IsLastMachine)
            {
                // Gives null or zero when the row has no successor or does not exist, and
                // IsNullOrZero skips the check in both cases.
                var nextProductionOrderRowId = dbContext.ProductionOrderRows.Where(x => x.Id == productionOrderRowId).Select(x => x.SuccessorProductionOrderRowId).FirstOrDefault();
                if (!nextProductionOrderRowId.IsNullOrZero())
                {
                    // Takes the machine of the successor row's lowest-sequence routing step; with
                    // steps 10 (code A) and 20 (code B), a NextMachineCode of A marks this record
                    // as last machine.
                    var machineWithSmallestSequence = dbContext
                        .ProductionOrderRowRoutings
                        .Where(x => x.ProductionOrderRowId == nextProductionOrderRowId)
                        .Select(x => new { Machine = x.Machine, Sequence = x.Sequence })
                        .OrderBy(x => x.Sequence)
                    .FirstOrDefault()?.Machine;

                    if (machineWithSmallestSequence != null && machineWithSmallestSequence.Code == orderStatus.NextMachineCode)
                    {
                        entity.IsLastMachine = true;
                    }
                }
            }


            // The schedule status is only rewritten when the message carries no production data;
            // otherwise any stored value is left alone.
            if (orderStatus.ProductionData == null)
            {
                switch (orderStatus.ScheduleStatus)
                {
                    case (int)Classes.ProductionOrderRowRoutingStatus.ScheduleStatusEnum.PauseOrSuspendedForLaminator:
                        entity.ScheduleStatus = ProductionOrderRowRoutingStatusScheduleStatusEnum.PauseOrSuspendedForLaminator;
                        break;
                    case (int)Classes.ProductionOrderRowRoutingStatus.ScheduleStatusEnum.PauseOrSuspendedForExtruder:
                        entity.ScheduleStatus = ProductionOrderRowRoutingStatusScheduleStatusEnum.PauseOrSuspendedForExtruder;
                        break;
                    case (int)Classes.ProductionOrderRowRoutingStatus.ScheduleStatusEnum.PauseOrSuspendedForEBeam:
                        entity.ScheduleStatus = ProductionOrderRowRoutingStatusScheduleStatusEnum.PauseOrSuspendedForEBeam;
                        break;
                    // Any other schedule status code clears the field.
                    default:
                        entity.ScheduleStatus = null;
                        break;
                }
            }

            _populateProductionData(orderStatus, entity);

            // A StartRunTime still at DateTime.MinValue after population marks the production data
            // as unusable, so an error is added to the message and null is returned.
            if (entity.StartRunTime == DateTime.MinValue)
            {
                orderStatus.AddError("Wrong ProductionData!");
                return null;
            }
            else
            {
                return entity;
            }
        }

        //MARK PRODUCTION ORDER AS PROCESSED
        public static async Task MarkProductionOrderRowAsProcessedAndListenRouteToConsumeRawMaterialAsync(ProductionOrderRow productionOrderRow, ErpDatabaseContainer dbContext, decimal quantity)
        {
            var productionTransactionTypeId = await TransformationHelpers.GetOrderStatusTransactionTypeId(dbContext, true);
            // Sorting by document date and then by id makes the last element the most recent row,
            // with id deciding between rows that share a date.
            var entityList = await dbContext.ProductTransactionRows.Where(x => x.ProductTransaction.TransactionTypeId == productionTransactionTypeId
                && x.ProductionOrderRowId == productionOrderRow.Id && x.ProductId == productionOrderRow.ProductId && x.MainQuantity > decimal.Zero && !x.IsDeleted).OrderBy(x => x.ProductTransaction.DocumentDate).ThenBy(x => x.Id).ToListAsync();
            // When no row matches, nothing is changed.
            if (entityList.Any())
            {
                entityList.Last().IsClosed = true;
            }
        }
    }
}
