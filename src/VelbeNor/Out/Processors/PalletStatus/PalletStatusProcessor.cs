/*
 * Applies pallet status messages from a production data interface to the warehouse data.
 * GetInitialChecksResult first validates and normalizes each message, and then Process routes it
 * by transaction type to ProducePallet, UpdatePallet or DeletePallet. Results come back as a bool,
 * with each reason added to the message through AddError. ProducePallet works out the production
 * order routing, the produced product and a target deposit location from the message's order, part
 * number, sequence and machine. UpdatePallet finds an existing pallet by SSCC and revives,
 * transfers, consumes, splits or updates it. Several steps write back into the message
 * (OrderNumber, PartNumber, MachineCode, IsLastMachine), so later steps read the normalized
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using CyroNor.VelbeNor.Out.Classes;
using ERP.Domain.Helpers;
using ERP.Domain.ComboBoxItems;
using ERP.Domain.Transformations.Base;
using ERP.Domain.Utilities.String;
using ERP.Domain.Utilities;
using ERP.Domain.Components;
using ERP.Database.Helpers;
using ERP.Domain.Transformations.WarehouseTransformations;
using ERP.Domain.Utilities.MathExtensions;
using ERP.Domain.Services.Validations;

namespace CyroNor.VelbeNor.Out.Processors.PalletStatus
{
    /// <summary>
    /// Keeps no fields; each call works only on the message, the database context it is given and
    /// AppSettings values.
    /// </summary>
    public static class PalletStatusProcessor
    {
        /// <summary>
        /// Gate for a whole batch: one global flag decides for every message, so a disabled
        /// interface rejects the entire array at once.
        /// </summary>
        public static bool CanProcess(DRDataTransferOutPalletStatus[] palletStatusList)
        {
            if (DRUtils.IsPalletStatusEnabled)
                return true;

            // The same error is attached to each entry so that every message in the batch reports
            // why it was skipped.
            palletStatusList.ToList().ForEach(x => x.AddError("Interface is not enabled"));
            return false;
        }

        /// <summary>
        /// Entry point for one message. It returns false both for rejected messages and for any
        /// exception, so the caller only has to read the bool and the errors on the message.
        /// </summary>
        public static async Task<bool> Process(ErpDatabaseContainer dbContext, DRDataTransferOutPalletStatus palletStatus)
        {
            try
            {
                // Must run before the transaction switch because it can rewrite OrderNumber,
                // PartNumber and IsLastMachine, which the handlers below read.
                var initialChecksResult = await GetInitialChecksResult(palletStatus, dbContext);
                if (!initialChecksResult)
                {
                    return false;
                }

                switch (PalletStatusFunctions.GetTransaction(palletStatus))
                {
                    case PalletTransactionEnum.Produced:
                        return await ProducePallet(palletStatus, dbContext);

                    case PalletTransactionEnum.Updated:
                        return await UpdatePallet(palletStatus, dbContext);

                    case PalletTransactionEnum.Cancelled:
                        return await DeletePallet(palletStatus, dbContext);

                    default:
                        palletStatus.AddError($"wtf is this status {palletStatus.Status}");
                        return false;
                }
            }
            catch (Exception e)
            {

                // Any exception from the handlers, including failed parses or missing related
                // rows, is turned into an error entry instead of being thrown to the caller.
                palletStatus.AddError($"CRASH {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Rejects messages with an invalid transaction or an unknown machine, and normalizes
        /// PartNumber. For orders prefixed with "D" it also replaces the order and part with the
        /// matching production order row. Example: OrderNumber "D12345" with PartNumber "3" looks
        /// up job 3 on document "12345". If the first matching row has RowNumber 0, the message
        /// becomes OrderNumber "12345", PartNumber "01".
        /// </summary>
        public async static Task<bool> GetInitialChecksResult(DRDataTransferOutPalletStatus palletStatus, ErpDatabaseContainer dbContext)
        {
            if (PalletStatusFunctions.GetTransaction(palletStatus) == PalletTransactionEnum.Invalid)
            { 
                palletStatus.AddError($"Invalid pallet status {palletStatus.Status}");
                return false;
            }

            // Only the message's own MachineCode is checked here; ProducePallet may later switch
            // to NextMachineCode.
            if (!await dbContext.Machines.AnyAsync(x => x.Code == palletStatus.MachineCode && !x.IsDeleted))
            { 
                palletStatus.AddError($"Machine code not found {palletStatus.MachineCode}");
                return false;
            }

            // The default is written back into the message, so every later step sees "01" rather
            // than an empty value.
            if (string.IsNullOrEmpty(palletStatus.PartNumber))
                palletStatus.PartNumber = "01";

            string partNumber = palletStatus.PartNumber;
            // Only the first two characters form the row part; any further character is read by
            // _parseLaminatorSequence as a routing sequence digit.
            if (partNumber.Length > 2)
                partNumber = partNumber.Substring(0, 2);

            // The parsed value is used only as a validity check here; the handlers parse
            // PartNumber again.
            if (!int.TryParse(partNumber, out int rowNumber))
            {
                palletStatus.AddError($"Error elaborating {palletStatus.OrderNumber}.{palletStatus.PartNumber}: Cannot parse PartNumber");
                return false;
            }

            if (palletStatus.OrderNumber.StartsWith("D"))
            {
                string documentNumber = palletStatus.OrderNumber.Substring(1, palletStatus.OrderNumber.Length - 1);
                // The full PartNumber is parsed as the job number, not the two-character prefix;
                // if that parse fails the job number stays 0.
                int.TryParse(palletStatus.PartNumber, out int jobNumber);

                // When several rows share the job number, the one with the lowest RowNumber is
                // used.
                var matchPalletContainerOrder = dbContext.ProductionOrderRows
                    .Where(x => x.Order.DocumentNumber == documentNumber)
                    .Where(x => x.JobNumber == jobNumber)
                    .Where(x => !x.IsDeleted)
                    .Select(x => new { x.Order.DocumentNumber, x.RowNumber })
                    .OrderBy(x => x.RowNumber)
                    .FirstOrDefault();

                if (matchPalletContainerOrder is null) 
                {
                    palletStatus.AddError($"Error elaborating {palletStatus.OrderNumber}.{palletStatus.PartNumber}: Cannot match Container Order");
                    return false;
                }
                    
                
                palletStatus.OrderNumber = matchPalletContainerOrder.DocumentNumber;
                // RowNumber is zero-based while PartNumber is one-based and two digits, so
                // RowNumber 0 becomes "01" and RowNumber 9 becomes "10".
                palletStatus.PartNumber = $"{matchPalletContainerOrder.RowNumber + 1:00}";
                // Forces _getProduct to resolve the product through the BOM components instead of
                // taking the order row's own product.
                palletStatus.IsLastMachine = false;
            }
            return true;
        }

        /// <summary>
        /// Creates a pallet for the message's SSCC. It resolves machine, order row routing, product
        /// and deposit location in that order, and each step depends on the one before it. Any
        /// missing piece stops the method with an error before anything is produced.
        /// </summary>
        public static async Task<bool> ProducePallet(DRDataTransferOutPalletStatus palletStatus, ErpDatabaseContainer dbContext)
        {
            var existingPallet = await dbContext.Pallets
                .Where(x => x.Sscc == palletStatus.SSCCNumber)
                .Where(x => !x.IsDeleted)
                .Include(x => x.DepositLocation)
                .Include(x => x.OutboundProductTransactionRow.ProductTransaction)
                .Include(x => x.InboundProductTransactionRow.ProductTransaction)
                .FirstOrDefaultAsync();

            // A non-deleted pallet with the same SSCC blocks production unless it was downloaded,
            // in which case the message may undo a consumption or handle a return.
            if (existingPallet != null)
            {
                if (existingPallet.HasBeenDownloaded)
                {
                    return await _manageDownloadedPallet(existingPallet, palletStatus, dbContext);
                }

                palletStatus.AddError($"Pallet {palletStatus.SSCCCounter} already produced");
                return false;
            }

            // On Zaldaren plants the pallet is booked on the next machine it goes to, unless that
            // is "EXP". This must happen before the machine lookup below.
            if (OutputProcessorsUtils.IsZaldaren() && !string.IsNullOrEmpty(palletStatus.NextMachineCode) && palletStatus.NextMachineCode != "EXP")
            {
                palletStatus.MachineCode = palletStatus.NextMachineCode;
            }

            // Reads MachineCode after the optional switch above, so the machine group, deposit and
            // material checks all use the machine the pallet is booked on.
            var machine = await dbContext.Machines.FirstOrDefaultAsync(x => x.Code == palletStatus.MachineCode && !x.IsDeleted);
            var partNumber = palletStatus.PartNumber;
            if (string.IsNullOrEmpty(partNumber))
                partNumber = "01";

            if (partNumber.Length > 2)
                partNumber = partNumber.Substring(0, 2);

            // Same two-character rule as GetInitialChecksResult, converted to the zero-based row
            // number: "03" or "03x" gives row 2.
            var rowNumber = int.Parse(partNumber) -1;

            // Passing the machine group lets the routing lookup prefer a step on that group before
            // falling back to any routing of the row.
            var productionOrderRowRouting = await _getProductionOrderRowRouting(dbContext, palletStatus.OrderNumber, rowNumber, palletStatus, machine.MachineGroupId);
            if (productionOrderRowRouting == null)
            {
                palletStatus.AddError($"ProductionOrderRowRouting not found");
                return false;
            }

            var product = await _getProduct(dbContext, palletStatus, productionOrderRowRouting, machine, rowNumber);
            if (product == null)
            {
                palletStatus.AddError($"Error elaborating PalletStatus product not found");
                return false;
            }

            // When the pallet is not quarantined, depositId can be zero here and is only caught
            // through the location check below.
            var (depositId,  depositLocationId) = await _getDepositIdAndLocationId(dbContext, machine.Id, palletStatus.InQuarantine, product);
            if (((int?)depositId).IsNullOrZero() && palletStatus.InQuarantine)
            {
                palletStatus.AddError($"QualityDeposit not found for Quarantined Pallet");
                return false;
            }

            // A missing location is always fatal; only the wording differs between quarantined and
            // regular pallets.
            if (((int?)depositLocationId).IsNullOrZero())
            {
                if (palletStatus.InQuarantine)
                {
                    palletStatus.AddError($"DepositLocation not found for depositId {depositId}");
                    return false;
                }

                palletStatus.AddError($"depositLocation Post-Macchina not found {palletStatus.MachineCode}");
                return false;
            }

            // The machine must be configured to output the product group's material under the
            // "PalletStatus" movement treatment; input-material entries do not count.
            var machineWorksInThisTreatment = await dbContext
                .MachinesMaterials
                .AsNoTracking()
                .AnyAsync(x => 
                    x.MachineId == machine.Id 
                    && x.MaterialId == product.ProductGroup.MaterialId 
                    && x.MovementTreatmentIdComboBoxItem.Name == "PalletStatus" 
                    && !x.IsInputMaterial
                    && !x.IsDeleted
                );

            if (!machineWorksInThisTreatment)
            {
                palletStatus.AddError("Machine isn't PalletStatus handled");
                return false;
            }

            var produced = await PalletStatusFunctions.Produce(palletStatus, machine.Id, depositId, depositLocationId, product.Id, productionOrderRowRouting.ProductionOrderRowId, dbContext);

            // OpenSalesOrderRow runs only when Produce succeeded; a failure of either one gives
            // the same error.
            if (produced && await PalletStatusFunctions.OpenSalesOrderRow(productionOrderRowRouting.ProductionOrderRowId, dbContext))
            {
                return true;
            }

            palletStatus.AddError($"Error elaborating {palletStatus.SSCCCounter}: - SaveChanges Error on Producing");
            return false;
        }

        /// <summary>
        /// Applies a status change to the pallet with the message's SSCC. Checks run in order:
        /// revive or produce, quarantine group, release from a quality deposit, confirmation locks,
        /// downloaded pallets, consumption, quarantine split, later movements, then the plain
        /// update with an optional transfer into quarantine. Each branch that returns skips all
        /// later ones.
        /// </summary>
        public static async Task<bool> UpdatePallet(DRDataTransferOutPalletStatus palletStatus, ErpDatabaseContainer dbContext)
        {
            var existingPallet = await dbContext.Pallets
                .Where(x => x.Sscc == palletStatus.SSCCNumber)
                .Where(x => !x.IsDeleted)
                .Include(x => x.DepositLocation)
                .Include(x => x.OutboundProductTransactionRow.ProductTransaction)
                .Include(x => x.InboundProductTransactionRow.ProductTransaction)
                .FirstOrDefaultAsync();

            // No active pallet: a deleted one with the same SSCC is revived, and when none exists
            // at all the message is handled as a new production.
            if (existingPallet == null)
            {
                existingPallet = await dbContext.Pallets
                        .Where(x => x.Sscc == palletStatus.SSCCNumber)
                        .FirstOrDefaultAsync();

                if (existingPallet != null)
                {
                    if (!await PalletStatusFunctions.Revive(existingPallet, dbContext))
                    {
                        palletStatus.AddError("Cannot Revive Pallet");
                        return false;
                    }
                }
                else
                {
                    return await ProducePallet(palletStatus, dbContext);
                }
            }


            // Configured id of the quality deposit type, compared with the current location's
            // deposit type to tell whether the pallet sits in quarantine.
            var depositQualityTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositTypes:Quality");

            // The result is 0 when the location is missing or deleted, which never equals a
            // configured type id and so counts as not in quarantine.
            var currentDepositType = await dbContext
                .DepositLocations
                .Where(x => !x.IsDeleted && x.Id == existingPallet.DepositLocationId)
                .Select(x => x.Deposit.DepositTypeId)
                .FirstOrDefaultAsync();

            if (!String.IsNullOrWhiteSpace(palletStatus.QuarantineGroup))
            {
                await PalletStatusFunctions.SetQuarantineGroupAndType(palletStatus, existingPallet, dbContext);
                
                // A failed quarantine group or type assignment is recorded but does not stop the
                // update.
                if (existingPallet.QuarantineGroupId == 0 || existingPallet.QuarantineTypeId == 0)
                    palletStatus.AddError($"Error elaborating {palletStatus.SSCCCounter}: - Cannot set QuarantineType/QuarantineGroup");
            }


            // The pallet sits in a quality deposit but the message no longer marks it quarantined,
            // so it is moved back out before updating.
            if (!existingPallet.HasBeenDownloaded && !palletStatus.InQuarantine && currentDepositType == depositQualityTypeId)
            {
                var outboundTreatmentId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound");

                var depositAccountType = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeAccountTypes:Deposit");

                // Prefers the destination deposit of an earlier outbound deposit transaction that
                // left from the current deposit and carried this pallet.
                int? transferToDeposit = dbContext.ProductTransactionRowPallets
                    .Where(x => !x.IsDeleted 
                        && x.PalletId == existingPallet.Id 
                        && x.ProductTransactionRow.ProductTransaction.HolderDepositId == existingPallet.DepositLocation.DepositId
                        && x.ProductTransactionRow.ProductTransaction.TransactionType.TreatmentId == outboundTreatmentId
                        && x.ProductTransactionRow.ProductTransaction.TransactionType.AccountTypeId == depositAccountType
                    )
                    .Select(x => x.ProductTransactionRow.ProductTransaction.DepositId)
                    .FirstOrDefault();


                // Otherwise uses a deposit whose QualityDepositId points to the current deposit,
                // i.e. the deposit this quality deposit belongs to.
                if(transferToDeposit.IsNullOrZero())
                    transferToDeposit = await dbContext.Deposits.Where(x => !x.IsDeleted && x.QualityDepositId == existingPallet.DepositLocation.DepositId).Select(x => x.Id).FirstOrDefaultAsync();


                if (transferToDeposit.IsNullOrZero())
                {
                    palletStatus.AddError("Missing transferToDeposit for creating transfer from qualitydeposit to deposit");
                    return false;
                }


                // The transfer is saved before the later-movements check, and that check is made
                // against the destination deposit.
                if (!await TransferToDepositFromQualityDeposit(existingPallet, palletStatus, dbContext, transferToDeposit))
                {
                    return false;
                }

                if (!await PalletStatusFunctions.HasPalletStatusLaterMovementsAsync(existingPallet, dbContext, transferToDeposit.GetValueOrDefault()))
                {
                    if (await PalletStatusFunctions.Update(palletStatus, existingPallet, dbContext))
                    {
                        return true;
                    }

                    palletStatus.AddError("SaveChanges Error on Updating (transferToDepositFromQualityDeposit)");
                    return false;
                }

                palletStatus.AddError("Pallet has later movements");
                return false;
            }

            // Configuration-controlled lock: a confirmed pallet cannot be changed unless the
            // message puts it in quarantine.
            if (existingPallet.ConfirmationDateTime.HasValue
                && AppSettings.GetValue<bool>("Root.Advanced.Serialization.VelbeNor.Interfaces.DrOutput.PalletStatus.HasConfirmationDateTime")
                && !palletStatus.InQuarantine)
            {
                palletStatus.AddError("Pallet has confirmation date, cannot update");
                return false;
            }
            // Second lock: a confirmed pallet that already has an active pallet location is
            // blocked, again except for quarantine messages.
            if (existingPallet.ConfirmationDateTime.HasValue
                && AppSettings.GetValue<bool>("Root.Advanced.Serialization.VelbeNor.Interfaces.DrOutput.PalletStatus.HasPalletPalletLocations")
                && !palletStatus.InQuarantine)
            {
                if (await dbContext.PalletLocations.AnyAsync(x => x.PalletId == existingPallet.Id && !x.IsDeleted))
                {
                    palletStatus.AddError("Pallet has been located, cannot update");
                    return false;
                }
            }

            if (existingPallet.HasBeenDownloaded)
            {
                return await _manageDownloadedPallet(existingPallet, palletStatus, dbContext);
            }

            // A message that is not in stock with LocationStatus 99 is handled as a consumption on
            // the message's machine instead of an update.
            if (!palletStatus.IsInStock && palletStatus.LocationStatus == 99)
            {
                if (PalletStatusFunctions.CanConsume())
                {
                    var machine = await dbContext.Machines.FirstOrDefaultAsync(x => x.Code == palletStatus.MachineCode && !x.IsDeleted);

                    if (!await PalletStatusFunctions.Consume(machine.Id, palletStatus, dbContext))
                    {
                        palletStatus.AddError("SaveChanges Error on Unloading");
                        return false;
                    }

                    return true;
                }

                palletStatus.AddError("Cannot consume this pallet (missing TransactionType)");
                return false;
            }
            
            // Only a quantity decrease can lead to a split; when the pallet is not in a quality
            // deposit or has later movements, processing continues to the normal update.
            if ((decimal)palletStatus.Quantity < existingPallet.Quantity)
            {
                bool isPalletInQuarantine = (currentDepositType == depositQualityTypeId);
                bool hasLaterMovements = await PalletStatusFunctions.HasPalletStatusLaterMovementsAsync(existingPallet, dbContext, existingPallet.DepositLocation.DepositId);
                
                if (isPalletInQuarantine && !hasLaterMovements)
                {
                    // The split amount is the difference: a pallet of 100 reported at 80 splits
                    // off 20.
                    if (!await PalletStatusFunctions.SplitInQuarantine(existingPallet, palletStatus, existingPallet.Quantity - (decimal)palletStatus.Quantity, dbContext))
                    {
                        palletStatus.AddError($"Error in splitting pallet in quaratine");
                        return false;
                    }

                    return true;
                }
            }

            if (await PalletStatusFunctions.HasLaterMovements(existingPallet, dbContext))
            {
                palletStatus.AddError($"Pallet has later movements");
                return false;
            }

            if (await PalletStatusFunctions.Update(palletStatus, existingPallet, dbContext))
            {
                // After a successful update, a message that marks the pallet quarantined while it
                // is outside a quality deposit moves it to the quality deposit linked to its
                // current deposit.
                if (palletStatus.InQuarantine && currentDepositType != depositQualityTypeId)
                {
                    int? transferToDeposit = await dbContext.DepositLocations.Where(x => !x.IsDeleted && x.Id == existingPallet.DepositLocationId).Select(x => x.Deposit.QualityDepositId).FirstOrDefaultAsync();

                    if (!transferToDeposit.HasValue)
                    {
                        palletStatus.AddError("Missing QualityDeposit for creating transfer");
                        return false;
                    }



                    // A suspended inbound row must be confirmed before the transfer, and only when
                    // its issue date (or document date when there is no issue date) is after the
                    // LastProductsValues setting.
                    if (existingPallet.InboundProductTransactionRow.IsSuspended)
                    {
                        DateTime lastProductsValueDateTime = Convert.ToDateTime(dbContext.Settings.First(x => x.Name == "LastProductsValues" && x.SettingCategory.Name == "DepositInformations").Value);
                        DateTime inboundPalletCloseDatePreviousWarehouse = existingPallet.InboundProductTransactionRow.ProductTransaction.IssueDate ?? existingPallet.InboundProductTransactionRow.ProductTransaction.DocumentDate;
                        if (inboundPalletCloseDatePreviousWarehouse <= lastProductsValueDateTime)
                        {
                            palletStatus.AddError("Check warehouse close date");
                            return false;
                        }
                        if (!await TransformationHelpers.ConfirmPallet(existingPallet, dbContext))
                        {
                            palletStatus.AddError("Error on unsuspending pallet");
                            return false;
                        }
                    }

                    if (await PalletStatusFunctions.TransferTo(existingPallet, dbContext, transferToDeposit.Value))
                    {
                        // A save result of -1 is treated as failure; any other count counts as
                        // success.
                        if (await dbContext.SaveChangesAsync() == -1)
                        {
                            palletStatus.AddError("Cannot save transfer document to quality deposit");
                            return false;
                        }
                    }
                    else
                    {
                        palletStatus.AddError("Cannot create transfer to quality deposit document");
                        return false;
                    }
                }

                return true;
            }

            palletStatus.AddError($"SaveChanges Error on Updating");
            return false;
        }

        /// <summary>
        /// A downloaded pallet can only be handled when the message reports it back in stock: a
        /// consumption is deleted, a return is passed to ManageReturn, and everything else is
        /// rejected.
        /// </summary>
        private static async Task<bool> _manageDownloadedPallet(Pallet pallet, DRDataTransferOutPalletStatus palletStatus, ErpDatabaseContainer dbContext)
        {
            if (palletStatus.IsInStock)
            {
                if (await PalletStatusFunctions.IsConsumption(pallet))
                {
                    if (await PalletStatusFunctions.DeleteConsumption(pallet, dbContext))
                    {
                        return true;
                    }

                    palletStatus.AddError("savechanges error on consumption delete");
                    return false;
                }

                if (await PalletStatusFunctions.IsReturn(pallet))
                {
                    return await PalletStatusFunctions.ManageReturn(pallet, dbContext);
                }
            }

            palletStatus.AddError("Pallet is downloaded");
            return false;
        }

        /// <summary>
        /// Finds the order row routing with up to three lookups of decreasing precision. The first
        /// matches the computed sequence on the machine group. The second takes the highest
        /// sequence on that group. The last takes the highest sequence of the row on any machine.
        /// The first two run only when a machine group is given.
        /// </summary>
        private static async Task<ProductionOrderRowRouting> _getProductionOrderRowRouting(ErpDatabaseContainer dbContext, string orderNumber, int rowNumber, DRDataTransferOutPalletStatus palletStatus, int? machineGroupId = null)
        {
            ProductionOrderRowRouting productionOrderRowRouting = null;

            if (machineGroupId != null)
            {
                // The expected sequence comes from the message sequence plus the laminator and
                // corrugator offsets in _parseSequence.
                int dynaSquence = await _parseSequence(dbContext, palletStatus, orderNumber, rowNumber);

                productionOrderRowRouting = await dbContext.ProductionOrderRowRoutings
                    .Where(x => !x.IsDeleted 
                        && x.ProductionOrderRow.Order.DocumentNumber == orderNumber 
                        && x.ProductionOrderRow.RowNumber == rowNumber
                        && x.Sequence == dynaSquence
                        && x.Machine.MachineGroupId == machineGroupId)
                    .Include(x => x.ProductionOrderRow.Product.ProductGroup.Material)
                    .Include("ProductionOrderRow.Product.Boms.BomComponents.BomRouting.Machine")
                    .Include("ProductionOrderRow.Product.Boms.BomComponents.Product.ProductGroup.Material")
                    .FirstOrDefaultAsync();

                if (productionOrderRowRouting != null) return productionOrderRowRouting;
            }

            if (machineGroupId != null)
            {
                productionOrderRowRouting = await dbContext.ProductionOrderRowRoutings
                    .Where(x => !x.IsDeleted
                        && x.ProductionOrderRow.Order.DocumentNumber == orderNumber
                        && x.ProductionOrderRow.RowNumber == rowNumber
                        && x.Machine.MachineGroupId == machineGroupId)
                    .Include(x => x.ProductionOrderRow.Product.ProductGroup.Material)
                    .Include("ProductionOrderRow.Product.Boms.BomComponents.BomRouting.Machine")
                    .Include("ProductionOrderRow.Product.Boms.BomComponents.Product.ProductGroup.Material")
                    .OrderByDescending(x => x.Sequence)
                    .FirstOrDefaultAsync();

                if (productionOrderRowRouting != null) return productionOrderRowRouting;
            }

            // Final fallback ignores the machine, so a routing is found whenever the row has any
            // non-deleted routing.
            return await dbContext.ProductionOrderRowRoutings
                    .Where(x => !x.IsDeleted
                        && x.ProductionOrderRow.Order.DocumentNumber == orderNumber
                        && x.ProductionOrderRow.RowNumber == rowNumber)
                    .Include(x => x.ProductionOrderRow.Product.ProductGroup.Material)
                    .Include("ProductionOrderRow.Product.Boms.BomComponents.BomRouting.Machine")
                    .Include("ProductionOrderRow.Product.Boms.BomComponents.Product.ProductGroup.Material")
                    .OrderByDescending(x => x.Sequence)
                    .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Decides which product the pallet holds. On the last machine it is the order row's
        /// product. Otherwise the first search is for a BOM component routed on the machine group
        /// at the computed sequence, then one on the exact machine code, then the only routed
        /// component when there is exactly one. Results are post-processed for finished goods, and
        /// a final fallback takes the latest routed component with a different product.
        /// </summary>
        private static async Task<Product> _getProduct(ErpDatabaseContainer dbContext, DRDataTransferOutPalletStatus palletStatus, ProductionOrderRowRouting productionOrderRowRouting, Machine machine, int rowNumber)
        {
            BomComponent bomComponent;
            if (palletStatus.IsLastMachine)
            {
                // The row product is loaded by the Includes of _getProductionOrderRowRouting.
                return productionOrderRowRouting.ProductionOrderRow.Product;
            }

            int dynaSquence = await _parseSequence(dbContext, palletStatus, palletStatus.OrderNumber, rowNumber);

            bomComponent = await dbContext.Boms
                .Where(x => x.ProductId == productionOrderRowRouting.ProductionOrderRow.ProductId && !x.IsDeleted)
                .SelectMany(x => x.BomComponents)
                .Where(x => x.BomRoutingId != null && x.BomRouting.Machine.MachineGroupId == machine.MachineGroupId && x.BomRouting.Sequence == dynaSquence && !x.IsDeleted)
                .Include("BomRouting.Machine")
                .Include("Product.ProductGroup.Material")
                .FirstOrDefaultAsync();

            if (bomComponent == null)
            {
                bomComponent = await dbContext.Boms
                    .Where(x => x.ProductId == productionOrderRowRouting.ProductionOrderRow.ProductId && !x.IsDeleted)
                    .SelectMany(x => x.BomComponents)
                    .Where(x => x.BomRoutingId != null && x.BomRouting.Machine.Code == machine.Code && !x.IsDeleted)
                    .Include("BomRouting.Machine")
                    .Include("Product.ProductGroup.Material")
                    .FirstOrDefaultAsync();
            }

            if (bomComponent == null)
            {
                var singleBomComponents = dbContext.Boms
                    .Where(x => x.ProductId == productionOrderRowRouting.ProductionOrderRow.ProductId && !x.IsDeleted)
                    .SelectMany(x => x.BomComponents)
                    .Where(x => x.BomRoutingId != null && !x.IsDeleted);

                // Count runs as a separate query; the single component is then fetched again with
                // its related data.
                if (singleBomComponents.Count() == 1)
                {
                    bomComponent = await singleBomComponents.Include("BomRouting.Machine")
                        .Include("Product.ProductGroup.Material").FirstOrDefaultAsync();
                    if (bomComponent != null) return bomComponent.Product;
                }
            }

            if (bomComponent != null && bomComponent.ProductId.HasValue)
            {
                // A component that is not a finished good is itself the semi-finished product made
                // on this machine.
                if (bomComponent.Product.ProductGroup.Material.ProductTypeId != ProductGroupProductTypes.FinishedGood)
                {
                    return bomComponent.Product;
                }

                // For a finished-good component on a row with a successor row, the product named
                // by MultiBomAssemblyRowProductId is used when it exists.
                if (!productionOrderRowRouting.ProductionOrderRow.SuccessorProductionOrderRowId.IsNullOrZero() && !bomComponent.Product.MultiBomAssemblyRowProductId.IsNullOrZero())
                {
                    var finalProduct = dbContext.Products.Include(x => x.ProductGroup.Material)
                        .FirstOrDefault(x => (int?)x.Id == bomComponent.Product.MultiBomAssemblyRowProductId);
                    if (finalProduct != null)
                        return finalProduct;
                }

                // Same single-component shortcut as above, since a finished-good match may still
                // be the only routed component.
                var matchingBomComponents = dbContext.Boms
                    .Where(x => x.ProductId == productionOrderRowRouting.ProductionOrderRow.ProductId && !x.IsDeleted)
                    .SelectMany(x => x.BomComponents)
                    .Where(x => x.BomRoutingId != null && !x.IsDeleted);

                if (matchingBomComponents.Count() == 1)
                {
                    bomComponent = await matchingBomComponents.Include("BomRouting.Machine")
                        .Include("Product.ProductGroup.Material").FirstOrDefaultAsync();
                    if (bomComponent != null) return bomComponent.Product;
                }

                // Otherwise takes the product of the component one routing step earlier: a match
                // at sequence 3 returns the product routed at sequence 2.
                return await dbContext.Boms
                    .Where(x => x.ProductId == productionOrderRowRouting.ProductionOrderRow.ProductId && !x.IsDeleted)
                    .SelectMany(x => x.BomComponents)
                    .Where(x => x.BomRoutingId != null && x.BomRouting.Sequence == bomComponent.BomRouting.Sequence - 1 && !x.IsDeleted)
                    .Include("Product.ProductGroup.Material")
                    .Select(x => x.Product)
                    .FirstOrDefaultAsync();
            }

            if (bomComponent == null)
            {
                // With no match at all, takes the routed component with the highest sequence whose
                // product differs from the BOM's own product. A component found earlier without a
                // ProductId skips this block and gives null.
                bomComponent = await dbContext.Boms
                    .Where(x => x.ProductId == productionOrderRowRouting.ProductionOrderRow.ProductId && !x.IsDeleted)
                    .SelectMany(x => x.BomComponents)
                    .Where(x => x.BomRoutingId != null && !x.IsDeleted && x.ProductId != x.Bom.ProductId)
                    .Include("Product.ProductGroup.Material")
                    .OrderByDescending(x => x.BomRouting.Sequence)
                    .FirstOrDefaultAsync();

                if (bomComponent != null) return bomComponent.Product;
            }

            return null;
        }

        /// <summary>
        /// Returns the routing sequence expected for the pallet. It starts from the message
        /// sequence, adds the laminator offset, and adds 1 for non-sheet orders whose row has a
        /// corrugator step. Example: sequence 2 on a row with a corrugator routing gives 3. The
        /// result is 0 when the order row is not found.
        /// </summary>
        private static async Task<int> _parseSequence(ErpDatabaseContainer dbContext, DRDataTransferOutPalletStatus palletStatus, string orderNumber, int rowNumber)
        {
            var productionOrderRow = await dbContext.ProductionOrderRows
                .Where(x => x.RowNumber == rowNumber && x.Order.DocumentNumber == orderNumber && !x.IsDeleted)
                .Include(x => x.Order)
                .AsNoTracking()
                .FirstOrDefaultAsync();

            if (productionOrderRow == null)
                return 0;

            int newSequence = await _parseLaminatorSequence(palletStatus, productionOrderRow.Id, dbContext);


            // Sheet orders keep the laminator-adjusted sequence with no corrugator offset.
            if (productionOrderRow.Order.TypeId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.OrderTypes:Sheets"))
                return newSequence;

            var corrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");

            bool palletMachineIsCorrugator = await dbContext.ProductionOrderRowRoutings
                .Where(x => !x.IsDeleted &&
                    x.ProductionOrderRow.Order.DocumentNumber == orderNumber &&
                    x.ProductionOrderRow.RowNumber == rowNumber &&
                    x.Machine.MachineGroupId == corrugator)
                .AsNoTracking()
                .AnyAsync();

            if (palletMachineIsCorrugator)
            {
                return newSequence + 1;
            }

            return newSequence;
        }

        /// <summary>
        /// Adds an offset when PartNumber carries a third character naming a routing sequence above
        /// 1. Example: PartNumber "013" with message sequence 1, and earlier routings whose highest
        /// Sequence is 4, gives 5. PartNumbers rewritten to two digits by GetInitialChecksResult
        /// never get an offset.
        /// </summary>
        private static async Task<int> _parseLaminatorSequence(DRDataTransferOutPalletStatus palletStatus, int productionOrderRowId, ErpDatabaseContainer dbContext)
        {
            int newSequence = palletStatus.Sequence;

            // Right(1) reads the last character, so "013" gives routing sequence 3; a value of 1
            // or a non-digit adds nothing.
            if (palletStatus.PartNumber.Length > 2 && int.TryParse(palletStatus.PartNumber.Right(1), out int routingSequence) && routingSequence > 1)
            {
                newSequence += dbContext.ProductionOrderRowRoutings
                    .Where(x => x.ProductionOrderRowId == productionOrderRowId)
                    .Where(x => !x.IsDeleted)
                    .Where(x => x.RoutingSequence < routingSequence)
                    .Max(x => x.Sequence);
            }

            return newSequence;
        }

        /// <summary>
        /// Returns the deposit and location where a new pallet is booked. Regular pallets use the
        /// production location from _getProductionDepositIdAndLocationId. Quarantined pallets use
        /// the quality deposit linked to that production deposit, and otherwise the first
        /// UDC-handled quality deposit. (0, 0) means no deposit was found, and a zero location
        /// means the deposit has none.
        /// </summary>
        private static async Task<(int, int)> _getDepositIdAndLocationId(ErpDatabaseContainer dbContext, int machineId, bool isQuarantined, Product product)
        {
            var (depositId, depositLocationId) = await _getProductionDepositIdAndLocationId(dbContext, machineId, isQuarantined, product);
            if (!isQuarantined)
                return (depositId, depositLocationId);

            var linkedQualityDepositId = await dbContext.Deposits.Where(x => !x.IsDeleted && x.Id == depositId).Select(x => x.QualityDepositId).FirstOrDefaultAsync();

            if (!linkedQualityDepositId.IsNullOrZero())
            {
                // Only locations with a MachineId set in the linked quality deposit are used here.
                int? qualityDepositLocationId = await dbContext.DepositLocations.Where(x => x.DepositId == linkedQualityDepositId && !x.IsDeleted && x.MachineId != null).Select(x => x.Id).FirstOrDefaultAsync();
                if (!qualityDepositLocationId.IsNullOrZero())
                    return (linkedQualityDepositId.Value, qualityDepositLocationId.Value);
            }

            var depositQualityTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositTypes:Quality");

            var deposit = await dbContext.Deposits.Where(x => x.DepositTypeId == depositQualityTypeId && x.IsUdcHandled && !x.IsDeleted).FirstOrDefaultAsync();
            if (deposit == null)
                return (0, 0);

            // In the fallback quality deposit any active location is accepted; the result may be 0
            // when none exists.
            depositLocationId = await dbContext.DepositLocations.Where(x => x.DepositId == deposit.Id && !x.IsDeleted).Select(x => x.Id).FirstOrDefaultAsync();

            return (deposit.Id, depositLocationId);
        }

        /// <summary>
        /// Finished goods go to the default inbound location of the machine's "Post-Macchina"
        /// deposit, then to a finished-good location in that deposit, then to any finished-good
        /// location in an internal deposit. Any product still without a location falls back to the
        /// machine's own "Post-Macchina" location. Both ids are 0 when nothing matches.
        /// </summary>
        private static async Task<(int, int)> _getProductionDepositIdAndLocationId(ErpDatabaseContainer dbContext, int machineId, bool isQuarantined, Product product)
        {
            var depositInternalTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositTypes:Internal");

            var finishedGood = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositLocationTypes:FinishedGood");

            int depositLocationId = 0;
            DepositLocation depositLocation = null;
            if (product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.FinishedGood)
            {
                // The "Post-Macchina" location only identifies the deposit; the booking location
                // is chosen inside it below.
                int postMachineDepositId = await dbContext.DepositLocations.Where(x => x.MachineId == machineId && x.LocationTypeIdComboBoxItem.Name == "Post-Macchina" && !x.IsDeleted).Select(x => x.DepositId).FirstOrDefaultAsync();

                if (!((int?)postMachineDepositId).IsNullOrZero())
                {
                    var deposit = await dbContext.Deposits.Where(x => x.Id == postMachineDepositId && !x.IsDeleted).FirstOrDefaultAsync();
                    if (!deposit.DefaultInboundLocationId.IsNullOrZero())
                        depositLocation = await dbContext.DepositLocations.Include(x => x.Deposit).Where(x => x.Id == deposit.DefaultInboundLocationId && !x.IsDeleted).FirstOrDefaultAsync();

                    if (depositLocation == null)
                        depositLocation = await dbContext.DepositLocations.Include(x => x.Deposit).Where(x => x.LocationTypeId == finishedGood && x.DepositId == postMachineDepositId && !x.IsDeleted).FirstOrDefaultAsync();
                }

                if (depositLocation == null)
                    depositLocation = await dbContext.DepositLocations.Include(x => x.Deposit).Where(x => x.LocationTypeId == finishedGood && x.Deposit.DepositTypeId == depositInternalTypeId && !x.IsDeleted).FirstOrDefaultAsync();
            }

            if (depositLocation == null)
                depositLocation = await dbContext.DepositLocations.Where(x => x.MachineId == machineId && x.LocationTypeIdComboBoxItem.Name == "Post-Macchina" && !x.IsDeleted).FirstOrDefaultAsync();

            depositLocationId = depositLocation?.Id ?? 0;

            return (depositLocation?.DepositId ?? 0, depositLocationId);
        }

        /// <summary>
        /// Cancels the pallet with the message's SSCC. The same confirmation locks as UpdatePallet
        /// apply, but here without any quarantine exception, and the pallet must have no later
        /// movements.
        /// </summary>
        public static async Task<bool> DeletePallet(DRDataTransferOutPalletStatus palletStatus, ErpDatabaseContainer dbContext)
        {
            var pallet = await dbContext.Pallets.Where(x => x.Sscc == palletStatus.SSCCNumber)
                .Where(x => !x.IsDeleted)
                .Include(x => x.OutboundProductTransactionRow.ProductTransaction)
                .FirstOrDefaultAsync();

            if (pallet == null)
            {
                palletStatus.AddError("Cancelling a non existing pallet");
                return false;
            }

            if (pallet.ConfirmationDateTime.HasValue
                && AppSettings.GetValue<bool>("Root.Advanced.Serialization.VelbeNor.Interfaces.DrOutput.PalletStatus.HasConfirmationDateTime"))
            {
                palletStatus.AddError("Pallet has confirmation date, cannot update");
                return false;
            }
            if (pallet.ConfirmationDateTime.HasValue
                && AppSettings.GetValue<bool>("Root.Advanced.Serialization.VelbeNor.Interfaces.DrOutput.PalletStatus.HasPalletPalletLocations"))
            {
                if (await dbContext.PalletLocations.AnyAsync(x => x.PalletId == pallet.Id && !x.IsDeleted))
                {
                    palletStatus.AddError("Pallet has been located, cannot update");
                    return false;
                }
            }

            if (!await PalletStatusFunctions.HasLaterMovements(pallet, dbContext))
            {
                if (await PalletStatusFunctions.Delete(pallet, dbContext))
                {
                    return true;
                }

                palletStatus.AddError($"SaveChanges Error on Updating");
                return false;
            }


            palletStatus.AddError("Pallet has later movements");
            return false;
        }

        /// <summary>
        /// Moves a pallet out of a quality deposit to transferToDeposit and saves the transfer. The
        /// caller must pass a non-null deposit id and a pallet with its inbound transaction row
        /// loaded. A suspended inbound row is first confirmed, if its date allows it.
        /// </summary>
        public static async Task<bool> TransferToDepositFromQualityDeposit(Pallet pallet, DRDataTransferOutPalletStatus palletStatus, ErpDatabaseContainer dbContext, int? transferToDeposit)
        {
            if (pallet.InboundProductTransactionRow.IsSuspended)
            {
                DateTime lastProductsValueDateTime = Convert.ToDateTime(dbContext.Settings.First(x => x.Name == "LastProductsValues" && x.SettingCategory.Name == "DepositInformations").Value);
                DateTime inboundPalletCloseDatePreviousWarehouse = pallet.InboundProductTransactionRow.ProductTransaction.IssueDate ?? pallet.InboundProductTransactionRow.ProductTransaction.DocumentDate;
                // An issue or document date on or before the LastProductsValues setting blocks the
                // transfer.
                if (inboundPalletCloseDatePreviousWarehouse <= lastProductsValueDateTime)
                {
                    palletStatus.AddError("Check warehouse close date");
                    return false;
                }
                if (!await TransformationHelpers.ConfirmPallet(pallet, dbContext))
                {
                    palletStatus.AddError("Error on unsuspending pallet");
                    return false;
                }
            }

            // TransferTo only builds the document; the explicit save below writes it.
            if (await PalletStatusFunctions.TransferTo(pallet, dbContext, transferToDeposit.Value))
            {
                if (await dbContext.SaveChangesAsync() == -1)
                {
                    palletStatus.AddError("Cannot save transfer document to transferToDeposit");
                    return false;
                }
            }
            else
            {
                palletStatus.AddError("Cannot create transferToDeposit document");
                return false;
            }

            return true;
        }
    }
}
