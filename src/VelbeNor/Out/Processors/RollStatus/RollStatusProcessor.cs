/*
 * Applies roll status messages only when the roll status interface is switched on. For each
 * message it finds the machine by code and the undeleted pallet whose SSCC is the RollID. A roll
 * that has no RollOut time yet is accepted unchanged; once it has one, the weight the roll lost is
 * booked on a consumption transaction row for that machine, deposit, day and product. Every
 * failure, thrown exceptions included, is recorded on the message with AddError and returned as
 * false, so a batch keeps going.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.VelbeNor.Out.Classes;
using CyroNor.VelbeNor.Out.Processors.PalletStatus;
using ERP.Database;
using ERP.Domain.Helpers;
using ERP.Domain.Utilities;

namespace CyroNor.VelbeNor.Out.Processors.RollStatus
{
    /// <summary>
    /// Applies the status of a paper roll (a pallet, by its SSCC) that a machine's splicer used. When the roll comes
    /// off the splicer, what it lost is booked as consumed on the machine and the roll keeps the weight and meters
    /// left; a roll with nothing left is downloaded on the consumption.
    /// </summary>
    public static class RollStatusProcessor
    {
        public static bool CanProcess(DRDataTransferOutRollStatus[] rollStatusList)
        {
            if (DRUtils.IsRollStatusEnabled)
            {
                return true;
            }

            // With the interface off, every message in the batch gets the same error and the
            // caller is told not to go on.
            rollStatusList.ToList().ForEach(x => x.AddError("Interface is not enabled"));
            return false;
        }

        public static async Task<bool> Process(ErpDatabaseContainer dbContext, DRDataTransferOutRollStatus rollStatus)
        {
            try
            {
                var machine = await dbContext.Machines.FirstOrDefaultAsync(x => x.Code == rollStatus.MachineCode && !x.IsDeleted);
                if (machine == null)
                {
                    rollStatus.AddError($"Machine code not found {rollStatus.MachineCode}");
                    return false;
                }

                var pallet = await dbContext.Pallets
                    .Where(x => x.Sscc == rollStatus.RollID && !x.IsDeleted)
                    .Include(x => x.DepositLocation)
                    .FirstOrDefaultAsync();
                if (pallet == null)
                {
                    rollStatus.AddError($"Roll not found {rollStatus.RollID}");
                    return false;
                }

                if (pallet.HasBeenDownloaded)
                {
                    rollStatus.AddError($"Roll {rollStatus.RollID} is downloaded");
                    return false;
                }

                // A roll still on the splicer has not been consumed yet.
                if (rollStatus.RollOut == DateTime.MinValue)
                {
                    return true;
                }

                if (!PalletStatusFunctions.CanConsume())
                {
                    rollStatus.AddError("Cannot consume this roll (missing TransactionType)");
                    return false;
                }

                int consumptionTransactionTypeId = await PalletStatusFunctions.GetConsumptionTransactionTypeId(dbContext);
                // The transaction is looked up by the consumption type, the machine, the pallet's
                // deposit and the RollOut date with its time dropped, so that roll's consumption
                // is booked on the day it came off.
                ProductTransaction productTransaction = await TransformationHelpers.GetProductTransaction(consumptionTransactionTypeId, machine.Id, pallet.DepositLocation.DepositId, rollStatus.RollOut.Date, pallet.ProductId, dbContext);
                // A pallet with no production order row passes 0 in its place.
                ProductTransactionRow productTransactionRow = await TransformationHelpers.GetProductTransactionRow(productTransaction.Id, pallet.ProductionOrderRowId ?? 0, pallet.ProductId, dbContext);

                decimal weightRemaining = (decimal)rollStatus.WeightRemaining;
                // No weight left, or a negative one, means the whole roll is used up and goes into
                // the transformation as it stands.
                if (weightRemaining <= 0)
                {
                    pallet.AddToTransformation(productTransactionRow, dbContext, false);
                }
                else
                {
                    // The row grows by the weight lost since the pallet was last updated. For
                    // example, a 500 pallet reported at 320 adds 180 and is left at 320, so a
                    // repeated message with 320 adds 0.
                    productTransactionRow.MainQuantity += pallet.Quantity - weightRemaining;
                    productTransactionRow.UpdatedAt = DateTime.Now;
                    pallet.Quantity = weightRemaining;
                    pallet.LinearMeters = rollStatus.MetersRemaining;
                }

                // One save writes the row and the pallet changes together.
                await dbContext.SaveChangesAsync();
                return true;
            }
            catch (Exception e)
            {
                // An error thrown before the save leaves nothing written for this message.
                rollStatus.AddError($"CRASH {e.Message}");
                return false;
            }
        }
    }
}
