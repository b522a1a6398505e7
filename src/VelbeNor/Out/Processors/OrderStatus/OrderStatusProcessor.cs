/*
 * Applies an incoming order-status record to a production order row. CanProcess gates the whole
 * batch on the interface flag; Process then validates the part number and machine, resolves the
 * production order row from the order and part numbers, and dispatches on the status to
 * unschedule, schedule or produce. Each failure is recorded on the record with AddError and
 * reported as false.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.VelbeNor.Out.Classes;
using ERP.Components.Helpers;
using ERP.Database;
using ERP.Database.Components.Enums.Enums.Corr;
using ERP.Domain.Enums;
using ERP.Domain.Extensions;
using ERP.Domain.Utilities;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.VelbeNor.Out.Processors.OrderStatus
{
    public static class OrderStatusProcessor
    {
        /// <summary>
        /// When the interface is disabled every record in the batch gets the same error, so none is
        /// processed.
        /// </summary>
        public static bool CanProcess(DRDataTransferOutOrderStatus[] orderStatusList)
        {
            if (DRUtils.IsOrderStatusEnabled)
                return true;

            orderStatusList.ToList().ForEach(x => x.AddError("Interface is not enabled"));
            return false;
        }

        /// <summary>
        /// Checks stop at the first failure; both the production order row id and the machine id
        /// must be found before a status handler runs, since the handlers receive them.
        /// </summary>
        public static async Task<bool> Process(ErpDatabaseContainer dbContext, DRDataTransferOutOrderStatus orderStatus, string fileName)
        {
            try
            {
                if (!await GetInitialChecksResult(orderStatus, dbContext))
                    return false;

                if (string.IsNullOrEmpty(orderStatus.PartNumber)) orderStatus.PartNumber = "01";
                int partNumberInt = -1;
                var s = orderStatus.PartNumber;
                // Only the first two characters are used: "034" becomes "03" and parses to 3,
                // while "A1" fails here, before _getProductionOrderRowId applies int.Parse to the
                // same text.
                if (s.Length > 2) s = s.Substring(0, 2);
                if (!int.TryParse(s, out partNumberInt))
                {
                    orderStatus.AddError("Cannot parse PartNumber");
                    return false;
                }

                var productionOrderRowId = await _getProductionOrderRowId(orderStatus, dbContext);
                if (productionOrderRowId.IsNullOrZero())
                {
                    orderStatus.AddError("Cannot find ProductionOrderRow");
                    return false;
                }
                // FirstOrDefaultAsync yields 0 when no active machine has the code, which the next
                // check treats as missing.
                var machineId = await dbContext.Machines.AsNoTracking().Where(x => x.Code == orderStatus.MachineCode && !x.IsDeleted).Select(x => x.Id).FirstOrDefaultAsync();
                if (machineId.IsNullOrZero())
                {
                    orderStatus.AddError("Cannot find Machine");
                    return false;
                }

                switch (OrderStatusFunctions.GetStatus(orderStatus))
                {
                    case OrderStatusStatus.Unscheduled:
                        return await Unschedule(orderStatus, productionOrderRowId, dbContext);
                    case OrderStatusStatus.Scheduled:
                        return await Schedule(orderStatus, productionOrderRowId, machineId, fileName, dbContext);
                    case OrderStatusStatus.Produced:
                        return await Produce(orderStatus, productionOrderRowId, machineId, fileName, dbContext);
                    default:
                        orderStatus.AddError($"wtf is this status {orderStatus.Status}");
                        return false;
                }

            }
            catch (Exception e)
            {
                // Exceptions from any step, the handlers included, become an error message, so the
                // caller gets false instead of a throw.
                orderStatus.AddError("CRASH " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Rejects an empty part number and a machine code that matches no active machine.
        /// </summary>
        public static async Task<bool> GetInitialChecksResult(DRDataTransferOutOrderStatus orderStatus, ErpDatabaseContainer dbContext)
        {
            if (string.IsNullOrEmpty(orderStatus.PartNumber))
            {
                orderStatus.AddError("Invalid PartNumber " + orderStatus.PartNumber);
                return false;
            }
            if (!await dbContext.Machines.Where(x => x.Code == orderStatus.MachineCode && !x.IsDeleted).AnyAsync())
            {
                orderStatus.AddError("Machine code not found " + orderStatus.MachineCode);
                return false;
            }
            return true;
        }

        public static async Task<bool> Unschedule(DRDataTransferOutOrderStatus orderStatus, int productionOrderRowId, ErpDatabaseContainer dbContext)
        {
            var res = await OrderStatusFunctions.Unschedule(productionOrderRowId, orderStatus, dbContext);
            if (!res)
            {
                orderStatus.AddError("SaveChanges Error on Unschedule");
                return false;
            }
            return true;
        }

        public static async Task<bool> Schedule(DRDataTransferOutOrderStatus orderStatus, int productionOrderRowId, int machineId, string fileName,
            ErpDatabaseContainer dbContext)
        {
            var res = await OrderStatusFunctions.Schedule(productionOrderRowId, machineId, fileName, orderStatus, dbContext);
            if (!res)
            {
                orderStatus.AddError("SaveChanges Error on Schedule");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null routing status ends with false without adding an error here. Product transactions
        /// are created only when the record has production data and the product-transaction flag is
        /// on, and their result becomes the result.
        /// </summary>
        public static async Task<bool> Produce(DRDataTransferOutOrderStatus orderStatus, int productionOrderRowId, int machineId, string fileName,
            ErpDatabaseContainer dbContext)
        {
            var productionOrderRoutingStatus = await OrderStatusFunctions.Produce(productionOrderRowId, machineId, fileName, orderStatus, dbContext);
            if (productionOrderRoutingStatus == null)
                return false;

            if (orderStatus.ProductionData != null && productionOrderRoutingStatus != null && DRUtils.IsOrderStatusProductTransactionsEnabled)
                return await OrderStatusFunctions.CreateOrderStatusProductTransactions(dbContext, orderStatus, productionOrderRoutingStatus.Id);

            return true;
        }

        private static async Task<int> _getProductionOrderRowId(DRDataTransferOutOrderStatus orderStatus, ErpDatabaseContainer dbContext)
        {
            var s = orderStatus.PartNumber;
            if (string.IsNullOrEmpty(s)) s = "01";
            if (s.Length > 2) s = s.Substring(0, 2);
            // Part numbers are one-based and row numbers zero-based: part "01" maps to row 0, and
            // "03" to row 2. The query returns 0 when no active row of that order has the number.
            var rowNumber = int.Parse(s) - 1;
            return await dbContext.ProductionOrderRows.Where(x => x.Order.DocumentNumber == orderStatus.OrderNumber && x.RowNumber == rowNumber && !x.IsDeleted).Select(x => x.Id).FirstOrDefaultAsync();
        }

    }
}
