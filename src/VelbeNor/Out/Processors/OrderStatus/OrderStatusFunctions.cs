/*
 * Applies order status messages to the routing statuses of production order rows. Unschedule
 * deletes a step's status. Schedule and Produce both go through _scheduleOrProduce, which either
 * returns an existing status with the same row, sequence, route and status id or builds a new
 * detached one for the caller to add. Produce then links the status to its scheduled father,
 * saves, and calls ManageProduce, which closes the step's reservations and, on the last machine,
 * may close the whole order row with its transaction rows, predecessor rows, reservations and
 * delivery schedule entries. All methods share the caller's ErpDatabaseContainer: most helpers
 * only change tracked entities and leave saving to the caller, while a few save part-way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.Components.Notification;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Helpers;
using ERP.Domain.Properties;
using ERP.Domain.Utilities.MathExtensions;
using ERP.Domain.Utilities.String;
using CyroNor.VelbeNor.Out.Classes;
using ProductionOrderRowRoutingStatus = ERP.Database.ProductionOrderRowRoutingStatus;

namespace CyroNor.VelbeNor.Out.Processors.OrderStatus
{
    public static partial class OrderStatusFunctions
    {
        /// <summary>
        /// Expression-bodied, so the resource label is read again on every access rather than once.
        /// </summary>
        private static string _toStockMovementsDescription3 => Resources.Entities_Default_Properties_NotUsed_Label;

        /// <summary>
        /// A plain cast with no range check: a Status value outside the named members comes back as
        /// an unnamed enum value instead of being rejected.
        /// </summary>
        public static OrderStatusStatus GetStatus(DRDataTransferOutOrderStatus orderStatus)
        {
            return (OrderStatusStatus) orderStatus.Status;
        }

        public static async Task<bool> Unschedule(int productionOrderRowId, DRDataTransferOutOrderStatus orderStatus, ErpDatabaseContainer dbContext)
        {
            // Matches on row, sequence and route only, so the first live status of that step is
            // taken whatever its machine or status id.
            var productionOrderRowStatus = await dbContext.ProductionOrderRowRoutingStatus.FirstOrDefaultAsync(x =>
                x.ProductionOrderRowId == productionOrderRowId &&
                x.Sequence == orderStatus.Sequence &&
                x.RouteValue == orderStatus.RouteNumber &&
                !x.IsDeleted);

            if (productionOrderRowStatus != null)
            {
                // With soft delete off, Remove deletes the row for real instead of flagging it.
                // The flag is set back right after the save so that later work on this shared
                // context soft-deletes again.
                dbContext.ShouldSoftDelete = false;
                dbContext.ProductionOrderRowRoutingStatus.Remove(productionOrderRowStatus);
                var result = await dbContext.SaveChangesAsync();
                dbContext.ShouldSoftDelete = true;
                // Success means the save touched exactly one row.
                return result == 1;
            }

            // A step with nothing to remove counts as success.
            return true;
        }

        public static async Task<bool> Schedule(int productionOrderRowId, int machineId, string fileName, DRDataTransferOutOrderStatus orderStatus, ErpDatabaseContainer dbContext)
        {
            // The message status becomes the configured status item id, which is the StatusId that
            // routing statuses are stored and matched with.
            var statusId = _getOrderStatusComboBoxItemId(orderStatus.Status);
            // Convert.ToInt32 rounds a fractional quantity to the nearest whole number, with
            // halves going to the even one, so 2.5 becomes 2.
            var quantity = Convert.ToInt32(orderStatus.QuantityScheduled);
            var newProductionOrderRowRoutingStatus = await _scheduleOrProduce(orderStatus, productionOrderRowId, machineId, statusId, quantity, fileName, dbContext);
            if (newProductionOrderRowRoutingStatus == null)
            {
                return false;
            }

            // An existing status comes from a query, so the context already tracks it. A new one
            // was never attached, so only that one has to be added.
            if (dbContext.Entry(newProductionOrderRowRoutingStatus).State == EntityState.Detached)
            {
                dbContext.ProductionOrderRowRoutingStatus.Add(newProductionOrderRowRoutingStatus);
            }

            // Only a save of exactly one row counts as success. A reused status that nothing
            // changed saves no rows and yields false.
            return await dbContext.SaveChangesAsync() == 1;
        }

        public static async Task<ProductionOrderRowRoutingStatus> Produce(int productionOrderRowId, int machineId, string fileName, DRDataTransferOutOrderStatus orderStatus, ErpDatabaseContainer dbContext)
        {
            // Set only when a new status is added below. A reused status therefore never triggers
            // the delivery schedule update in _setProductionOrderRowIsClosed.
            var updateDeliverySchedule = false;
            var statusId = _getOrderStatusComboBoxItemId(orderStatus.Status);
            // Uses the produced quantity instead of the scheduled one, rounded the same way as in
            // Schedule.
            var quantity = Convert.ToInt32(orderStatus.QuantityProduced);

            var newProductionOrderRowRoutingStatus =
                await _scheduleOrProduce(orderStatus, productionOrderRowId, machineId, statusId, quantity, fileName, dbContext);
            if (newProductionOrderRowRoutingStatus == null)
            {
                return null;
            }

            // Same tracked-or-detached test as in Schedule.
            if (dbContext.Entry(newProductionOrderRowRoutingStatus).State == EntityState.Detached)
            {
                updateDeliverySchedule = true;
                dbContext.ProductionOrderRowRoutingStatus.Add(newProductionOrderRowRoutingStatus);
            }

            // Runs before the save, so the father link and any quantity filled into the father are
            // written together with the produced status.
            await _checkFather(orderStatus, newProductionOrderRowRoutingStatus, dbContext);

            // Saving no row is treated as a failed save, and the method returns null. The scheduled
            // father row may be saved with it, which makes two.
            if (await dbContext.SaveChangesAsync() < 1)
            {
                orderStatus.AddError("SaveChanges Error on Produce");
                return null;
            }

            // Reservations and row closure get a second pass with a save of their own. If that
            // pass fails, null is returned even though the status above is already stored.
            if (!await ManageProduce(newProductionOrderRowRoutingStatus, orderStatus, dbContext, updateDeliverySchedule))
            {
                orderStatus.AddError("SaveChanges Error on ManageProduce");
                return null;
            }

            return newProductionOrderRowRoutingStatus;
        }

        public static async Task<bool> ManageProduce(
            ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus,
            DRDataTransferOutOrderStatus orderStatus,
            ErpDatabaseContainer dbContext,
            bool updateDeliverySchedule)
        {
            // Sheets orders keep the message sequence, while other orders get theirs from
            // _parseSequence. Only the reservations and requirements of that one step are closed
            // here.
            var sequence = await _parseSequenceForReservations(orderStatus, productionOrderRowRoutingStatus.ProductionOrderRowId, dbContext);
            await _setReservationRowsIsClosed(productionOrderRowRoutingStatus.ProductionOrderRowId, dbContext, sequence);

            // The last machine may also close the whole row, but only when the closing rule in
            // _setProductionOrderRowIsClosed holds.
            if (orderStatus.IsLastMachine)
            {
                await _setProductionOrderRowIsClosed(productionOrderRowRoutingStatus, orderStatus, dbContext, updateDeliverySchedule);

                if (OutputProcessorsUtils.IsObnora())
                {
                    try
                    {
                        // A failed quality update is sent as an Info notification keyed by order
                        // and part number. It does not stop the produce step or change its result.
                        await dbContext.UpdateQualityDataAsync(orderStatus.OrderNumber, orderStatus.PartNumber);
                    }
                    catch (Exception e)
                    {
                        NotificationManager.SendNotification(NotificationSource.CyroNor, NotificationMessageLevel.Info,
                            orderStatus.OrderNumber + "." + orderStatus.PartNumber, e.Message, false, null, false, true);
                    }
                }
            }

            // Closing no reservation saves nothing, which is success too.
            return await dbContext.SaveChangesAsync() != -1;
        }
        
        public static async Task<bool> CreateOrderStatusProductTransactions(ErpDatabaseContainer dbContext, DRDataTransferOutOrderStatus orderStatus, int productionOrderRowRoutingStatusId)
        {
            // Unlike _scheduleOrProduce, this reads ProductionData without a null check, so the
            // message must carry production data.
            var eventId = Convert.ToInt32(orderStatus.ProductionData.EventID);
            // FirstAsync makes a saved status with this id a precondition: an unknown id throws
            // instead of returning false. The includes load the machine and the product's BOM tree
            // down to each routing machine.
            var productionOrderRowRoutingStatus = await dbContext.ProductionOrderRowRoutingStatus
                .Include("Machine")
                .Include("ProductionOrderRow.Product.Boms.BomComponents.BomRouting.Machine")
                .FirstAsync(x => x.Id == productionOrderRowRoutingStatusId);

            // If this event is already booked for the row, its transactions are cleared first. A
            // resent event then replaces them instead of adding them twice.
            if (await dbContext.ProductTransactionRows.AnyAsync(x =>
                !x.IsDeleted &&
                !x.ProductTransaction.IsDeleted &&
                x.ExternalEventId == eventId &&
                x.ProductionOrderRowId == productionOrderRowRoutingStatus.ProductionOrderRowId))
            {
                if (!await _clearProductTransaction(dbContext, orderStatus, productionOrderRowRoutingStatus.ProductionOrderRowId))
                {
                    orderStatus.AddError("OrderStatusProductTransactions: Error Clearing Existing ProductTransactions");
                    return false;
                }
            }

            // Transactions are created only when no other live status of the same row, sequence
            // and route is linked to a father. Otherwise this status adds none.
            if (!await dbContext.ProductionOrderRowRoutingStatus.AnyAsync(x =>
                x.Id != productionOrderRowRoutingStatusId &&
                x.FatherProductionOrderRowRoutingStatusId != null &&
                x.ProductionOrderRowId == productionOrderRowRoutingStatus.ProductionOrderRowId &&
                x.Sequence == productionOrderRowRoutingStatus.Sequence &&
                x.RouteValue == productionOrderRowRoutingStatus.RouteValue &&
                !x.IsDeleted))
            {

                if (!await _createOrderStatusProductTransaction(dbContext, orderStatus, productionOrderRowRoutingStatusId))
                {
                    return false;
                }
            }

            // Production is closed only on the last machine once no parts remain scheduled, and
            // that close decides the method's result.
            if (orderStatus.IsLastMachine && orderStatus.NumPartsScheduled == 0)
            {
                return await _closeProduction(productionOrderRowRoutingStatus.ProductionOrderRowId, productionOrderRowRoutingStatus, orderStatus, dbContext);
            }

            return true;
        }

        private static int _getOrderStatusComboBoxItemId(int status)
        {
            // Each known status reads its own configuration key. Any other value, including an
            // out-of-range cast, falls back to the Invalid key.
            switch ((OrderStatusStatus)status)
            {
                case OrderStatusStatus.Unscheduled:
                    return AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.VelbeNorOutputOrderStatus:Unscheduled");
                case OrderStatusStatus.Scheduled:
                    return AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.VelbeNorOutputOrderStatus:Scheduled");
                case OrderStatusStatus.Produced:
                    return AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.VelbeNorOutputOrderStatus:Produced");
                case OrderStatusStatus.Partial:
                    return AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.VelbeNorOutputOrderStatus:Partial");
                default:
                    return AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.VelbeNorOutputOrderStatus:Invalid");
            }
        }

        private static async Task<ProductionOrderRowRoutingStatus> _scheduleOrProduce(DRDataTransferOutOrderStatus orderStatus,
            int productionOrderRowId, int machineId, int statusId, decimal quantity, string fileName, ErpDatabaseContainer dbContext)
        {
            // A missing ProductionData gives event 0, because Convert.ToInt32 turns null into 0.
            // Several fields set here are overwritten below; FileName1, for one, always ends up
            // holding the matched status's file name.
            var newProductionOrderRowRoutingStatus = new ProductionOrderRowRoutingStatus
            {
                FileName1 = fileName,
                ExternalEvent1 = Convert.ToInt32(orderStatus.ProductionData?.EventID),
                IsClosure = false,
                WorkingshiftId = null,
                ProductionOrderRowId = productionOrderRowId,
                IsWaste = false,
                StatusId = statusId,
                MachineId = machineId,
                TransactionDate = orderStatus.TransactionDate,
                RouteValue = orderStatus.RouteNumber,
                Quantity = quantity,
                Sequence = orderStatus.Sequence
            };

            // Duplicate check on a live status with the same row, machine, sequence, route and
            // status id and an Id no lower than the message Id. The message is refused when that
            // status already holds this file name or this event id in either slot.
            var currentProductionOrderRowRoutingStatus = await dbContext.ProductionOrderRowRoutingStatus.FirstOrDefaultAsync(x =>
               x.ProductionOrderRowId == productionOrderRowId &&
               x.MachineId == machineId &&
               x.Sequence == orderStatus.Sequence &&
               x.RouteValue == orderStatus.RouteNumber &&
               x.StatusId == statusId &&
               x.Id >= orderStatus.Id &&
               !x.IsDeleted);

            if (currentProductionOrderRowRoutingStatus != null)
            {
                if (currentProductionOrderRowRoutingStatus.FileName1 == fileName ||
                    currentProductionOrderRowRoutingStatus.FileName2 == fileName)
                {
                    orderStatus.AddError($"OrderStatusController: Status {orderStatus.Status} contains same filename and must be deleted on CyroNor.");
                    return null;
                }

                if (currentProductionOrderRowRoutingStatus.ExternalEvent1 == Convert.ToInt32(orderStatus.ProductionData?.EventID) ||
                    currentProductionOrderRowRoutingStatus.ExternalEvent2 == Convert.ToInt32(orderStatus.ProductionData?.EventID))
                {
                    orderStatus.AddError($"OrderStatusController: Status {orderStatus.Status} contains same event and must be deleted on CyroNor.");
                    return null;
                }
            }

            // A looser match with no machine or Id limit. Every status the duplicate query can
            // find also matches here, so when this finds nothing the current status is null too
            // and a brand new status is built.
            var nextProductionOrderRowRoutingStatus =
                await dbContext.ProductionOrderRowRoutingStatus.FirstOrDefaultAsync(x =>
                    x.ProductionOrderRowId == productionOrderRowId &&
                    x.Sequence == orderStatus.Sequence &&
                    x.RouteValue == orderStatus.RouteNumber &&
                    x.StatusId == statusId &&
                    !x.IsDeleted);

            if (nextProductionOrderRowRoutingStatus != null)
            {
                // From here on, current and next are the same object whenever next exists.
                currentProductionOrderRowRoutingStatus = nextProductionOrderRowRoutingStatus;
            }

            // For a new status the Id stays 0 and every copied value is null. Example: a first
            // report of event 41 from file A gives FileName1 null, FileName2 A, and 41 in both
            // ExternalEvent1 and ExternalEvent2.
            newProductionOrderRowRoutingStatus.Id = currentProductionOrderRowRoutingStatus?.Id ?? 0;
            newProductionOrderRowRoutingStatus.FileName1 = currentProductionOrderRowRoutingStatus?.FileName1;
            newProductionOrderRowRoutingStatus.FileName2 = fileName;
            newProductionOrderRowRoutingStatus.ExternalEvent1 = currentProductionOrderRowRoutingStatus?.ExternalEvent1 ?? newProductionOrderRowRoutingStatus.ExternalEvent1;
            newProductionOrderRowRoutingStatus.ExternalEvent2 = Convert.ToInt32(orderStatus.ProductionData?.EventID);
            newProductionOrderRowRoutingStatus.ProductionOrderRowId = productionOrderRowId;
            newProductionOrderRowRoutingStatus.SetUpWasteQuantity = currentProductionOrderRowRoutingStatus?.SetUpWasteQuantity;
            newProductionOrderRowRoutingStatus.RunWasteQuantity = currentProductionOrderRowRoutingStatus?.RunWasteQuantity;
            newProductionOrderRowRoutingStatus.StartSetUpTime = currentProductionOrderRowRoutingStatus?.StartSetUpTime;
            newProductionOrderRowRoutingStatus.StartRunTime = currentProductionOrderRowRoutingStatus?.StartRunTime;
            newProductionOrderRowRoutingStatus.ProductionDataEndTime = currentProductionOrderRowRoutingStatus?.ProductionDataEndTime;
            newProductionOrderRowRoutingStatus.ToStockQuantity = currentProductionOrderRowRoutingStatus?.ToStockQuantity;
            newProductionOrderRowRoutingStatus.FromStockQuantity = currentProductionOrderRowRoutingStatus?.FromStockQuantity;
            newProductionOrderRowRoutingStatus.SetUpTime = currentProductionOrderRowRoutingStatus?.SetUpTime;
            newProductionOrderRowRoutingStatus.NetSetUpTime = currentProductionOrderRowRoutingStatus?.NetSetUpTime;
            newProductionOrderRowRoutingStatus.RunTime = currentProductionOrderRowRoutingStatus?.RunTime;
            newProductionOrderRowRoutingStatus.NetRunTime = currentProductionOrderRowRoutingStatus?.NetRunTime;
            newProductionOrderRowRoutingStatus.GoodQuantity = currentProductionOrderRowRoutingStatus?.GoodQuantity;
            newProductionOrderRowRoutingStatus.NumberOut = currentProductionOrderRowRoutingStatus?.NumberOut;

            // Current can only be non-null here when next was found, so the stock values are
            // stored on the status that gets returned. The copies onto the new object are dropped
            // along with it by the return below.
            if (OutputProcessorsUtils.IsGalbetix() || OutputProcessorsUtils.IsDORDANIA())
            {
                if (currentProductionOrderRowRoutingStatus != null)
                {
                    currentProductionOrderRowRoutingStatus.FromStockCurrentValue =
                        await _getFromStockCurrentValue(orderStatus, dbContext, currentProductionOrderRowRoutingStatus);
                    if (currentProductionOrderRowRoutingStatus.FromStockCurrentValue > decimal.Zero)
                    {
                        newProductionOrderRowRoutingStatus.FromStockQuantity = currentProductionOrderRowRoutingStatus.FromStockCurrentValue;
                    }

                    currentProductionOrderRowRoutingStatus.ToStockCurrentValue =
                        await _getToStockCurrentValue(orderStatus, dbContext, currentProductionOrderRowRoutingStatus);
                    if (currentProductionOrderRowRoutingStatus.ToStockCurrentValue > decimal.Zero)
                    {
                        newProductionOrderRowRoutingStatus.ToStockQuantity = currentProductionOrderRowRoutingStatus.ToStockCurrentValue;
                    }
                }
            }

            // An existing status comes back tracked and a new one detached, and callers tell the
            // two apart by EntityState.
            return nextProductionOrderRowRoutingStatus ?? newProductionOrderRowRoutingStatus;
        }

        /// <summary>
        /// The stock the step takes from before the machine: its input product (the BOM component one step back) on
        /// the machine's pre-machine deposit, booked to the order row. Null when either is unknown.
        /// </summary>
        private static async Task<decimal?> _getFromStockCurrentValue(DRDataTransferOutOrderStatus orderStatus, ErpDatabaseContainer dbContext, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus)
        {
            var sequence = await _parseSequence(orderStatus, productionOrderRowRoutingStatus.ProductionOrderRowId, dbContext);
            return await _getStepStockCurrentValue(dbContext, productionOrderRowRoutingStatus, sequence - 1, "Advanced.ComboBoxItemsIds.DepositLocationTypes:PreMachine");
        }

        /// <summary>
        /// The stock the step puts aside after the machine: its output product on the machine's post-machine deposit,
        /// booked to the order row. Null when either is unknown.
        /// </summary>
        private static async Task<decimal?> _getToStockCurrentValue(DRDataTransferOutOrderStatus orderStatus, ErpDatabaseContainer dbContext, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus)
        {
            var sequence = await _parseSequence(orderStatus, productionOrderRowRoutingStatus.ProductionOrderRowId, dbContext);
            return await _getStepStockCurrentValue(dbContext, productionOrderRowRoutingStatus, sequence, "Advanced.ComboBoxItemsIds.DepositLocationTypes:PostMachine");
        }

        private static async Task<decimal?> _getStepStockCurrentValue(ErpDatabaseContainer dbContext, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, int sequence, string locationTypeKey)
        {
            // The location type comes from configuration. The first live deposit location of that
            // type on the status's machine supplies the deposit.
            var locationTypeId = AppSettings.GetValue<int>(locationTypeKey);
            // An int projection with no match gives 0 from FirstOrDefaultAsync, and the check
            // below treats 0 as unknown.
            var depositId = await dbContext.DepositLocations.Where(x => x.MachineId == productionOrderRowRoutingStatus.MachineId && x.LocationTypeId == locationTypeId && !x.IsDeleted).Select(x => x.DepositId).FirstOrDefaultAsync();
            // The product is looked up with the status's own Id, not with the order row Id.
            var productId = await _getBomProductBySequence(productionOrderRowRoutingStatus.Id, sequence, dbContext);
            if (depositId == 0 || productId == 0)
            {
                return null;
            }

            // Returns the stock of that product on that deposit, restricted to the stock booked to
            // this order row.
            return await StocksHelpers.GetProductCurrentStockAsync(false, dbContext, productId, null, null, depositId, productionOrderRowId: productionOrderRowRoutingStatus.ProductionOrderRowId);
        }

        private static void _populateProductionData(DRDataTransferOutOrderStatus orderStatus, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus)
        {
            // Without production data the status is left untouched.
            if (orderStatus.ProductionData != null)
            {
                var productionData = orderStatus.ProductionData;
                productionOrderRowRoutingStatus.GoodQuantity = (decimal)productionData.GoodQuantityAllParts;
                productionOrderRowRoutingStatus.SetUpWasteQuantity = (decimal)productionData.SetupWasteQuantityAllParts;
                productionOrderRowRoutingStatus.RunWasteQuantity = (decimal)productionData.RunWasteQuantityAllParts;
                // Start times keep their first value because later reports only fill them while
                // they are still null. The end time, quantities and times are overwritten by each
                // report.
                productionOrderRowRoutingStatus.StartSetUpTime = productionOrderRowRoutingStatus.StartSetUpTime ?? productionData.StartSetupTime;
                productionOrderRowRoutingStatus.StartRunTime = productionOrderRowRoutingStatus.StartRunTime ?? productionData.StartRunTime;
                productionOrderRowRoutingStatus.ProductionDataEndTime = productionData.EndTime;
                productionOrderRowRoutingStatus.ToStockQuantity = (decimal)productionData.ToStockQuantity;
                productionOrderRowRoutingStatus.FromStockQuantity = (decimal)productionData.FromStockQuantity;
                // Times go through their text form. Text such as 90 parses, while anything
                // int.TryParse rejects, such as 90.5, stores 0 instead of throwing.
                int.TryParse(productionData.SetupTimeAllParts.ToString(), out var setupTime);
                productionOrderRowRoutingStatus.SetUpTime = (int?)setupTime;
                int.TryParse(productionData.NetSetupTimeAllParts.ToString(), out var netSetupTime);
                productionOrderRowRoutingStatus.NetSetUpTime = netSetupTime;
                int.TryParse(productionData.RunTimeAllParts.ToString(), out var runTime);
                productionOrderRowRoutingStatus.RunTime = runTime;
                int.TryParse(productionData.NetRunTimeAllParts.ToString(), out var netRunTime);
                productionOrderRowRoutingStatus.NetRunTime = netRunTime;
                productionOrderRowRoutingStatus.NumberOut = Convert.ToDecimal(productionData.NumberOut);
            }
        }

        private static async Task _checkFather(DRDataTransferOutOrderStatus orderStatus, ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, ErpDatabaseContainer dbContext)
        {
            // The father is the scheduled status with the same row, sequence, machine and route.
            var scheduledStatusId = _getOrderStatusComboBoxItemId((int)OrderStatusStatus.Scheduled);
            var fatherProductionOrderRowRoutingStatus = await dbContext.ProductionOrderRowRoutingStatus.FirstOrDefaultAsync(x =>
                    x.ProductionOrderRowId == productionOrderRowRoutingStatus.ProductionOrderRowId &&
                    x.Sequence == productionOrderRowRoutingStatus.Sequence &&
                    x.MachineId == productionOrderRowRoutingStatus.MachineId &&
                    x.RouteValue == productionOrderRowRoutingStatus.RouteValue &&
                    x.StatusId == scheduledStatusId &&
                    !x.IsDeleted);

            if (fatherProductionOrderRowRoutingStatus != null)
            {
                // A father scheduled with zero quantity takes the message's scheduled quantity.
                // The change goes out with the produced status in Produce's save.
                if (fatherProductionOrderRowRoutingStatus.Quantity == decimal.Zero)
                {
                    fatherProductionOrderRowRoutingStatus.Quantity = (decimal)orderStatus.QuantityScheduled;
                }

                // Only the id is linked. When no scheduled status exists, the produced status
                // stays without a father.
                productionOrderRowRoutingStatus.FatherProductionOrderRowRoutingStatusId = fatherProductionOrderRowRoutingStatus.Id;
            }
        }

        private static async Task _setProductionOrderRowIsClosed(ProductionOrderRowRoutingStatus productionOrderRowRoutingStatus, DRDataTransferOutOrderStatus orderStatus,
            ErpDatabaseContainer dbContext, bool updateDeliverySchedule)
        {
            var productionOrderRowId = productionOrderRowRoutingStatus.ProductionOrderRowId;

            // DefaultIfEmpty gives the default quantity instead of throwing when the row is
            // missing.
            var orderQuantity = await dbContext.ProductionOrderRows.Where(x => x.Id == productionOrderRowId).Select(x => x.Quantity)
                .DefaultIfEmpty()
                .FirstAsync();

            // On Zaldaren the row closes once the good quantity reaches the order quantity. For
            // example, 1000 good against an order of 1000 closes it. Everywhere else it closes
            // only when the last machine reports no parts left scheduled.
            if ((!OutputProcessorsUtils.IsZaldaren() && orderStatus.IsLastMachine && orderStatus.NumPartsScheduled == 0) ||
                (OutputProcessorsUtils.IsZaldaren() && orderStatus.IsLastMachine && (decimal)orderStatus.ProductionData.GoodQuantityAllParts >= orderQuantity))
            {
                // Marks the triggering status as the closing one. The flag is written by a later
                // save on this context.
                productionOrderRowRoutingStatus.IsClosure = true;
                var productionOrderRow = await dbContext.ProductionOrderRows.Include("Order").FirstAsync(x => x.Id == productionOrderRowId);

                await _manageProductionOrderRowClosure(dbContext, productionOrderRow);

                // Rows that name this row as their successor and are still open and live are
                // closed with it, each through the same closure steps.
                var productionOrderRowsWithItAsSuccessor = await dbContext.ProductionOrderRows.Where(x => x.SuccessorProductionOrderRowId != null)
                    .Where(x => x.SuccessorProductionOrderRowId == productionOrderRow.Id)
                    .Where(x => !x.IsDeleted)
                    .Where(x => !x.IsClosed)
                    .Include("Order")
                    .ToListAsync();

                foreach (var productionOrderRowItAsSuccessor in productionOrderRowsWithItAsSuccessor)
                {
                    await _manageProductionOrderRowClosure(dbContext, productionOrderRowItAsSuccessor);
                }

                if (updateDeliverySchedule)
                {
                    // Runs only when Produce added a new status. Example: a good quantity of 1000
                    // is added to the row's delivery quantity and then taken from the open
                    // delivery schedule entries.
                    await _updateDeliveryQuantity((decimal)orderStatus.ProductionData.GoodQuantityAllParts, productionOrderRow, dbContext);
                }

                if (OutputProcessorsUtils.IsDORDANIA() ||
                    OutputProcessorsUtils.IsZaldaren() ||
                    OutputProcessorsUtils.IsDraderel())
                {
                    try
                    {
                        // Same handling as in ManageProduce: a failure is notified, not thrown.
                        await dbContext.UpdateQualityDataAsync(orderStatus.OrderNumber, orderStatus.PartNumber);
                    }
                    catch (Exception e)
                    {
                        NotificationManager.SendNotification(NotificationSource.CyroNor, NotificationMessageLevel.Info,
                            orderStatus.OrderNumber + "." + orderStatus.PartNumber, e.Message, false, null, false, true);
                    }
                }

                if (OutputProcessorsUtils.IsDORDANIA())
                {
                    // Runs after the row is marked closed in memory, but goes through its own
                    // context.
                    _writeOrderClosureCyroNor(productionOrderRow.Id);
                }
            }
        }

        private static async Task _manageProductionOrderRowClosure(ErpDatabaseContainer dbContext, ProductionOrderRow productionOrderRow)
        {
            // Set in memory only. The save inside _setProductTransactionRowIsClosed writes this
            // flag together with the transaction rows.
            productionOrderRow.IsClosed = true;
            await _setProductTransactionRowIsClosed(productionOrderRow, dbContext);

            // The first-production flag is cleared on the BOM detail of the row's product. Below,
            // it is also cleared for the order's multi-BOM product when the order has one.
            var bomDetail = await dbContext.
                BomDetails.FirstOrDefaultAsync(x => x.Bom.ProductId == productionOrderRow.ProductId && !x.IsDeleted);

            if (bomDetail != null && bomDetail.IsFirstProduction)
            {
                bomDetail.IsFirstProduction = false;
            }

            var multiBomId = dbContext.Orders.Where(x => x.Id == productionOrderRow.ProductionOrderId).Select(x => x.MultiBomId).FirstOrDefault();

            if (!multiBomId.IsNullOrZero())
            {
                var multiBomProductId = dbContext.MultiBoms.Where(x => x.Id == multiBomId).Select(x => x.ProductId).FirstOrDefault();
                if (!MathExtensions.IsNullOrZero(multiBomProductId))
                {
                    var multiBomDetail = await dbContext.
                        BomDetails.FirstOrDefaultAsync(x => x.Bom.ProductId == multiBomProductId && !x.IsDeleted);

                    if (multiBomDetail != null && multiBomDetail.IsFirstProduction)
                    {
                        multiBomDetail.IsFirstProduction = false;
                    }
                }
            }

            // No sequence is passed, so every reservation row and every requested requirement of
            // the row is closed, not just one step.
            await _setReservationRowsIsClosed(productionOrderRow.Id, dbContext);
        }

        private static void _writeOrderClosureCyroNor(int productionOrderRowId)
        {
            var cyroNorion = new CyroNorion()
            {
                ApplicantUserId = 1,
                CyroNorClass = "DYNA#ProductionOrderRowClosureNotification",
                TableRecordId = productionOrderRowId,
                Read = true,
                Processed = false,
                ErrorMessage = string.Empty,
                IsDeleted = false
            };
            // A new context on the selected connection string saves only this request row,
            // separately from the caller's pending changes.
            using (var bandaContext =
                new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                bandaContext.CyroNorions.Add(cyroNorion);
                bandaContext.SaveChanges();
            }
        }

        /// <summary>
        /// Adds the quantity of an output row to the total of its BOM routing (of its machine when the BOM has no
        /// routing there) and returns that total.
        /// </summary>
        private static int InitializeDictionary(Dictionary<string, int> quantityPerBom, ProductTransactionRow productTransactionRow, BomRouting bomRouting)
        {
            // Routings are keyed by id and rows without a routing by machine, so the two kinds
            // never share a total. Example: output rows of 300 and 200 on BOM routing 7 return 300
            // and then 500.
            var key = bomRouting != null ? "BomRouting:" + bomRouting.Id : "Machine:" + productTransactionRow.MachineId;
            quantityPerBom.TryGetValue(key, out var quantity);
            quantityPerBom[key] = quantity + Convert.ToInt32(productTransactionRow.MainQuantity);
            return quantityPerBom[key];
        }

        /// <summary>
        /// Links the production data logs of the row's routing statuses to the row itself, so they count as managed.
        /// </summary>
        private static void ManageProductionDataLogs(List<ProductionOrderRowRoutingProdData> productionDataLogs)
        {
            foreach (var productionDataLog in productionDataLogs)
            {
                // Needs the status navigation loaded, which the caller does with Include.
                productionDataLog.ProductionOrderRowId = productionDataLog.CyroNorion_ProductionOrderRowRoutingStatusId.ProductionOrderRowId;
            }
        }

        /// <summary>
        /// Queues the request that sends the closed row's data to the cubicle, saved at once.
        /// </summary>
        private static void GenerateCyroNorionToSendCubicleData(ProductionOrderRow productionOrderRow, ErpDatabaseContainer dbContext)
        {
            dbContext.CyroNorions.Add(new CyroNorion()
            {
                ApplicantUserId = 1,
                CyroNorClass = "DYNA#ProductionOrderRowCubicleData",
                TableRecordId = productionOrderRow.Id,
                Read = true,
                Processed = false,
                ErrorMessage = string.Empty,
                IsDeleted = false
            });
            // Saving here also writes any other pending changes of the caller's context.
            dbContext.SaveChanges();
        }

        private static async Task _setProductTransactionRowIsClosed(ProductionOrderRow productionOrderRow, ErpDatabaseContainer dbContext)
        {
            var sheetsTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.OrderTypes:Sheets");
            // Groups the row's live transaction rows by machine, input flag and order type. It
            // keeps output groups that have a machine or belong to a Sheets order and takes the
            // most recently updated row of each, so one row per group is closed.
            var productTransactionRows = await dbContext.ProductTransactionRows.Where(x => x.ProductionOrderRowId == productionOrderRow.Id && !x.IsDeleted)
                .Include("ProductTransaction")
                .Include("ProductionOrderRow.ProductionOrder")
                .GroupBy(x => new
                {
                    x.MachineId,
                    x.Input,
                    x.ProductionOrderRow.ProductionOrder.TypeId
                })
                .Where(x => x.Key.Input == false && (x.Key.MachineId != null || x.Key.TypeId == sheetsTypeId))
                .Select(group =>
                    group.OrderByDescending(x => x.UpdatedAt)
                        .FirstOrDefault())
                .ToListAsync();

            Dictionary<string, int> quantityPerBom = new Dictionary<string, int>();
            int goodQuantity = 0;
            int numOut = 0;
            foreach (var row in productTransactionRows)
            {
                // Every kept row is marked on any installation; the quantity work below runs only
                // under IsZaldaren().
                row.IsClosure = true;
                if (OutputProcessorsUtils.IsZaldaren())
                {
                // Looks up the BOM of the row's product and then its routing on this row's
                // machine. Either can be missing, and then the row is totalled by machine.
                var bom = await dbContext.Boms.FirstOrDefaultAsync(x => !x.IsDeleted && x.ProductId == productionOrderRow.Product.Id);
                BomRouting bomRouting = null;
                    if (bom != null)
                    {
                        bomRouting = await dbContext.BomRoutings.FirstOrDefaultAsync(x => !x.IsDeleted && x.MachineId == row.MachineId && x.BomId == bom.Id);
                    }

                // A running total per routing, so the value used below is the total so far, not
                // this row's quantity alone.
                int quantityPerRouting = InitializeDictionary(quantityPerBom, row, bomRouting);

                // A routing whose components include the last machine sets the good quantity; any
                // other routing sets the number out. Each assignment replaces the previous one, so
                // with two other routings totalling 400 and 250, the one processed last decides.
                if (bomRouting?.BomComponents != null)
                {
                    if (bomRouting.BomComponents.Any(x => x.IsLastMachine))
                        {
                            goodQuantity = quantityPerRouting;
                        }
                    else
                        {
                           numOut = quantityPerRouting;               
                        }
                    }
                }
            }

            if (OutputProcessorsUtils.IsZaldaren())
            {
                var productionDataLogsUpdate = await dbContext.ProductionOrderRowRoutingProdData
                    .Include(x => x.CyroNorion_ProductionOrderRowRoutingStatusId)
                    .Where(x => x.CyroNorion_ProductionOrderRowRoutingStatusId.ProductionOrderRowId == productionOrderRow.Id)
                    .Where(x => x.ProductionOrderRowId == null)
                    .ToListAsync();

                ManageProductionDataLogs(productionDataLogsUpdate);

            // Stores the last-machine total as good quantity with NumberOut 0. These values are
            // saved together with the closure flags just below.
            productionOrderRow.GoodQuantity = goodQuantity; productionOrderRow.NumberOut = 0;
            }

            await dbContext.SaveChangesAsync();

            if (OutputProcessorsUtils.IsZaldaren())
            {
                // The cubicle request is queued and saved after the save above, when the row
                // already holds these quantities.
                GenerateCyroNorionToSendCubicleData(productionOrderRow, dbContext);

                // When no last-machine total was found, a further save gives the row the other
                // routing's total as NumberOut. Example: only a non-last routing with 500 leaves
                // GoodQuantity 0 and NumberOut 500.
                if (goodQuantity == 0) { productionOrderRow.GoodQuantity = 0; productionOrderRow.NumberOut = numOut; dbContext.SaveChanges(); }
            }
        }

        private static async Task _setReservationRowsIsClosed(int productionOrderRowId, ErpDatabaseContainer dbContext, int? sequence = null)
        {
            var closedByOrder = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.RequirementsStatus:ClosedByOrder");
            var made = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.RequirementsStatus:RequestMade");

            Expression<Func<ReservationRow, bool>> reservationRowPredicate;
            Expression<Func<Requirement, bool>> requirementPredicate;
            // Without a sequence, every step of the row is closed. With one, only the reservation
            // rows and requirements of that sequence are closed.
            if (!sequence.HasValue)
            {
                reservationRowPredicate = x => x.ProductionOrderRowId == productionOrderRowId && !x.IsDeleted;
                // Only requirements still in RequestMade status move to ClosedByOrder; all others
                // keep their status.
                requirementPredicate = x => x.ProductionOrderRowId == productionOrderRowId && !x.IsDeleted && x.StatusId == made;
            }
            else
            {
                reservationRowPredicate = x => x.ProductionOrderRowId == productionOrderRowId && !x.IsDeleted && x.Sequence == sequence;
                requirementPredicate = x => x.ProductionOrderRowId == productionOrderRowId && !x.IsDeleted && x.Sequence == sequence && x.StatusId == made;
            }

            var requirementRows = await dbContext.Requirements.Where(requirementPredicate)
                .ToListAsync();
            foreach (var requirementRow in requirementRows)
            {
                requirementRow.StatusId = closedByOrder;
            }

            // Nothing is saved here. The changes go out with the caller's next save.
            var reservationRows = await dbContext.ReservationRows.Where(reservationRowPredicate)
                .ToListAsync();
            foreach (var reservationRow in reservationRows)
            {
                reservationRow.IsClosed = true;
            }
        }

        private static async Task _updateDeliveryQuantity(decimal quantity, ProductionOrderRow productionOrderRow, ErpDatabaseContainer dbContext)
        {
            // Adds to the row's delivered quantity and saves that before any schedule entry is
            // consumed.
            productionOrderRow.DeliveryQuantity += quantity;
            await dbContext.SaveChangesAsync();

            var orderCustomerId = await dbContext.Orders
                    .Where(x => x.Id == productionOrderRow.ProductionOrderId)
                    .Select(x => x.CustomerId)
                    .FirstOrDefaultAsync();

            // Needs the Order navigation loaded, which the caller includes.
            var orderWeek = DateExtensions.GetWeek(productionOrderRow.Order.CreatedAt);
            // Picks open entries of the same product and customer with a positive quantity, in
            // status 1 or in status 2 for the week the order was created. They are walked in
            // whatever order the query returns them.
            var deliveryScheduleEntries = dbContext.DeliveryScheduleEntry
                .Where(x => x.ProductId == productionOrderRow.ProductId && (x.DeliveryQuantity != null && x.DeliveryQuantity > 0) &&
                                (x.Status == 1 || (x.Status == 2 && x.Period == orderWeek)) &&
                                x.DeliverySchedule.CustomerId == orderCustomerId && !x.IsClosed).ToList();

            foreach (var deliveryEntry in deliveryScheduleEntries)
            {
                // Cumulative schedules consume the quantity across entries. Example: 150 against
                // entries of 100 and 80 closes the first, since 100 is below 150, leaving 50; the
                // second is then cut to 30 and the walk stops. An entry equal to the remainder
                // drops to 0 but stays open, because the close test is strictly less than.
                if (deliveryEntry.DeliverySchedule.IsCumulative)
                {
                    if (deliveryEntry.DeliveryQuantity < quantity)
                    {
                        deliveryEntry.IsClosed = true;
                    }

                    if (deliveryEntry.DeliveryQuantity <= quantity)
                    {
                        quantity -= deliveryEntry.DeliveryQuantity;
                        deliveryEntry.DeliveryQuantity = 0;
                    }
                    else
                    {
                        deliveryEntry.DeliveryQuantity -= quantity;
                        quantity = 0;
                    }
                }
                else if (deliveryEntry.DeliveryQuantity == quantity)
                {
                    // A non-cumulative entry is used only when it matches the remaining quantity
                    // exactly. It is then zeroed and closed and ends the walk; any other
                    // non-cumulative entry is skipped.
                    quantity -= deliveryEntry.DeliveryQuantity;
                    deliveryEntry.DeliveryQuantity = 0;
                    deliveryEntry.IsClosed = true;
                    break;
                }

                // Stops once the whole quantity has been placed.
                if (quantity == 0)
                {
                    break;
                }
            }

            await dbContext.SaveChangesAsync();
        }

        private static async Task<int> _parseLaminatorSequence(DRDataTransferOutOrderStatus orderStatus, int productionOrderRowId, ErpDatabaseContainer dbContext)
        {
            // Starts from the message sequence and changes it only for part numbers longer than
            // two characters.
            int sequence = orderStatus.Sequence;

            if (orderStatus.PartNumber.Length > 2)
            {

                // When the text from Right(1) parses to a number above 1, the highest Sequence
                // among the row's live routings with a lower routing sequence is added. Example:
                // that text parses to 3 and routings 1 and 2 reach sequence 5, so a message
                // sequence of 2 becomes 7.
                if (int.TryParse(orderStatus.PartNumber.Right(1), out var routingSequence))
                {
                    if (routingSequence > 1)
                    {
                        var rountingMaxSequence = dbContext.ProductionOrderRowRoutings.Where(x =>
                            x.ProductionOrderRowId == productionOrderRowId &&
                            !x.IsDeleted &&
                            x.RoutingSequence < routingSequence)
                            .Max(x => x.Sequence);

                        sequence += rountingMaxSequence;
                    }
                }
            }

            return sequence;
        }

        private static async Task<int> _parseSequenceForReservations(DRDataTransferOutOrderStatus orderStatus, int productionOrderRowId, ErpDatabaseContainer dbContext)
        {
            // FirstAsync throws when the order row does not exist.
            var type = await dbContext.ProductionOrderRows.Where(x => x.Id == productionOrderRowId).Select(x => x.Order.TypeId).FirstAsync();
            var lamination = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.OrderTypes:Sheets");
            // Sheets orders use the message sequence as it is.
            if (type == lamination) return orderStatus.Sequence;

            return await _parseSequence(orderStatus, productionOrderRowId, dbContext);
        }
    }
}
