/*
 * Records when a pallet's preparation starts and ends, using PalletPreparationStatus records keyed
 * by SSCC. Process looks up the pallet and then acts on Status. For IN it stores the record's
 * TimeStamp as PreparationStart. For OUT it stores it as PreparationEnd and confirms the pallet
 * when its inbound transaction row is suspended. Failures become AddError messages on the record
 * and a false result, and exceptions are turned into an error carrying their message.
 */
namespace CyroNor.VelbeNor.Out.Processors.Custom.PalletPreparationStatus
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;

    using CyroNor.VelbeNor.Out.Classes;

    using ERP.Database;
    using ERP.Domain.Helpers;

    public static class PalletPreparationStatusProcessor
    {
        /// <summary>
        /// Returns true for any input, so no record is rejected at this stage.
        /// </summary>
        public static bool CanProcess(CustomDRDataTransferOutPalletPreparationStatus[] palletStatusList)
        {
            return true;
        }

        public static async Task<bool> Process(ErpDatabaseContainer dbContext, CustomDRDataTransferOutPalletPreparationStatus palletStatus)
        {
            try
            {
                Pallet pallet = await TryGetPallet(palletStatus, dbContext);

                if (pallet == null)
                {
                    return false;
                }

                switch ((PalletPreparationStatusEnum)palletStatus.Status)
                {
                    case PalletPreparationStatusEnum.IN:
                        return await SetPreparationStart(pallet, palletStatus, dbContext);

                    case PalletPreparationStatusEnum.OUT:
                        return await SetPreparationEnd(pallet, palletStatus, dbContext);
                    
                    // Any Status value other than IN or OUT lands here, including values outside
                    // the enum, and nothing is saved.
                    default:
                        palletStatus.AddError("Pallet " + palletStatus.SSCCNumber + " has already a PreparationStart and a PreparationEnd");
                        return false;
                }
            }
            catch (Exception ex)
            {
                palletStatus.AddError(ex.Message);
                return false;
            }
        }

        public static async Task<Pallet> TryGetPallet(CustomDRDataTransferOutPalletPreparationStatus palletStatus, ErpDatabaseContainer dbContext)
        {
            // Include loads the inbound transaction row and its product transaction together with
            // the pallet. SetPreparationEnd can then read IsSuspended and pass a loaded pallet to
            // ConfirmPallet.
            Pallet pallet = await dbContext.Pallets
                .Where(x => x.Sscc == palletStatus.SSCCNumber && !x.IsDeleted)
                .Include(x => x.InboundProductTransactionRow.ProductTransaction)
                .FirstOrDefaultAsync();

            if (pallet == null)
            {
                palletStatus.AddError("Pallet sscc not found " + palletStatus.SSCCNumber);
            }

            return pallet;
        }

        public static async Task<bool> SetPreparationStart(Pallet pallet, CustomDRDataTransferOutPalletPreparationStatus palletStatus, ErpDatabaseContainer dbContext)
        {
            // A later IN overwrites an earlier start.
            pallet.PreparationStart = palletStatus.TimeStamp;

            var numberOfRowsUpdated = await dbContext.SaveChangesAsync();

            // Only exactly one affected row counts as success; any other count, including 0,
            // records an error and returns false.
            if (numberOfRowsUpdated != 1)
            {
                palletStatus.AddError("Error on saving PreparationStart for pallet " + pallet.Sscc);
            }

            return numberOfRowsUpdated == 1;
        }

        public static async Task<bool> SetPreparationEnd(Pallet pallet, CustomDRDataTransferOutPalletPreparationStatus palletStatus, ErpDatabaseContainer dbContext)
        {
            // only one PalletPreparationStatus IN and one OUT for a Pallet
            // check first IN, then update OUT
            pallet.PreparationEnd = pallet.PreparationStart.HasValue ? palletStatus.TimeStamp : null as DateTime?;
            
            // Without a PreparationStart, PreparationEnd stays null, nothing is saved and the
            // count is taken as 1. The suspended check below therefore still runs and can confirm
            // the pallet.
            var numberOfRowsUpdated = pallet.PreparationEnd.HasValue ? await dbContext.SaveChangesAsync() : 1;

            if (numberOfRowsUpdated == 1)
            {
                // if pallet is suspended then set Confirmation
                if (pallet.InboundProductTransactionRow.IsSuspended)
                {
                    // Confirmation runs only after PreparationEnd is saved or skipped, and its
                    // result becomes the method's result.
                    var res = await TransformationHelpers.ConfirmPallet(pallet, dbContext, false);

                    if (!res)
                    {
                        palletStatus.AddError("Error on saving confirmation (unsuspend) for pallet " + pallet.Sscc);
                    }

                    return res;
                }

                return true;
            }
            else
            {
                palletStatus.AddError("Error on saving PreparationEnd for pallet " + pallet.Sscc);
            }
            return false;
        }
    }
}
