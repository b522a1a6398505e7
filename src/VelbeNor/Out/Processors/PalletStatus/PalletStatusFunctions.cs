/*
 * Turns DRDataTransferOutPalletStatus records into pallet and inventory movements in the ERP
 * database: producing, updating, deleting, consuming, returning, transferring and splitting
 * pallets into quarantine. Most writes attach a Pallet to, or detach it from, a
 * ProductTransactionRow through AddToTransformation or RemoveFromTransformation, then save at once
 * on the caller's context. Each public call therefore commits its own steps rather than one batch.
 * Transaction types, machines, deposits and combo box items are looked up from app settings and by
 * code, with 0 meaning not found. For multi-bom products, Produce consumes component pallets into
 * rows tagged with the pallet's SSCC in Description3, and Delete undoes the rows carrying that
 * tag.
 */
namespace CyroNor.VelbeNor.Out.Processors.PalletStatus
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using CyroNor.VelbeNor.Out.Classes;
    using ERP.Database;
    using ERP.Domain.Components;
    using ERP.Domain.Components.Notification;
    using ERP.Domain.ComboBoxItems;
    using ERP.Domain;
    using ERP.Domain.DatabaseContextManager;
    using ERP.Domain.Extensions;
    using ERP.Domain.Helpers;
    using ERP.Domain.Utilities;
    using ERP.Domain.Utilities.MathExtensions;

    /// <summary>
    /// Gestisce le funzionalità della classe DRDataTransferOutPalletStatus.
    /// </summary>
    public static class PalletStatusFunctions
    {
        /// <summary>
        /// Gets the quarantine deposit location type id.
        /// </summary>
        /// <value>
        /// The quarantine deposit location type id.
        /// </value>
        public static int QuarantineDepositLocationTypeId
        {
            get
            {
                // The setting is read on every access. The key is built with nameof and comes out
                // as Advanced.ComboBoxItemsIds.DepositLocationTypes:Quarantine.
                return AppSettings.GetValue<int>(nameof(Advanced) + "." + nameof(ComboBoxItemsIds) + "." + nameof(DepositLocationTypes) + ":" + nameof(DepositLocationTypes.Quarantine));
            }
        }

        /// <summary>
        /// Gets the consumption TransactionTypeId
        /// </summary>
        /// <param name="dbContext">DbContext</param>
        /// <returns>TransactionTypeId</returns>
        public static async Task<int> GetConsumptionTransactionTypeId(ErpDatabaseContainer dbContext)
        {
            // FirstOrDefaultAsync yields 0 when no transaction type has this code, so callers get
            // 0 rather than an exception and must treat 0 as not found.
            string transactionTypeCode = DRUtils.PalletStatusLocation99TransactionTypeCode;
            return await dbContext.TransactionTypes.Where(x => x.Code == transactionTypeCode).Select(x => x.Id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets the production TransactionTypeId
        /// </summary>
        /// <param name="dbContext">DbContext</param>
        /// <returns>TransactionTypeId</returns>
        public static async Task<int> GetProductionTransactionTypeId(ErpDatabaseContainer dbContext)
        {
            // Same lookup as the consumption one, keyed on the production code from DRUtils. An
            // unknown code gives 0.
            string transactionTypeCode = DRUtils.PalletStatusProductionTransactionTypeCode;
            return await dbContext.TransactionTypes.Where(x => x.Code == transactionTypeCode).Select(x => x.Id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets the transaction.
        /// </summary>
        /// <param name="palletStatus">The pallet status.</param>
        /// <returns>The pallet transaction enum.</returns>
        public static PalletTransactionEnum GetTransaction(DRDataTransferOutPalletStatus palletStatus)
        {
            // The cast does no range check: a Transaction value with no matching enum member still
            // converts and reaches the caller as an undefined enum value.
            return (PalletTransactionEnum)palletStatus.Transaction;
        }

        /// <summary>
        /// Checks if Anagrafica pallet has later movements.
        /// </summary>
        /// <param name="pallet">The pallet entity.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>The result.</returns>
        public static async Task<bool> HasLaterMovements(Pallet pallet, ErpDatabaseContainer dbContext)
        {
            // Finds the pallet's non-deleted link to its own inbound transaction row, read without
            // tracking. When no such link exists, the helper receives null.
            var inboundProductTransactionRowPallet = await dbContext.ProductTransactionRowPallets.Where(x => x.ProductTransactionRowId == pallet.InboundProductTransactionRowId && x.PalletId == pallet.Id && !x.IsDeleted).AsNoTracking().FirstOrDefaultAsync();
            return await ProductTransactionsHelpers.HasLaterMovementsAsync(dbContext, inboundProductTransactionRowPallet);
        }

        /// <summary>
        /// Checks if pallet has later movement for status in qualitydeposit and cquarantine.
        /// </summary>
        /// <param name="pallet">The pallet entity.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="qualityDepositId">the deposit id for qualitydeposit.</param>
        /// <returns>The result.</returns>
        public static async Task<bool> HasPalletStatusLaterMovementsAsync(Pallet pallet, ErpDatabaseContainer dbContext, int qualityDepositId = 0)
        {
            // Same lookup as HasLaterMovements. The helper also gets qualityDepositId, which is 0
            // when the caller passes none.
            var inboundProductTransactionRowPallet = await dbContext.ProductTransactionRowPallets.Where(x => x.ProductTransactionRowId == pallet.InboundProductTransactionRowId && x.PalletId == pallet.Id && !x.IsDeleted).AsNoTracking().FirstOrDefaultAsync();
            return await ProductTransactionsHelpers.HasPalletStatusLaterMovementsAsync(dbContext, inboundProductTransactionRowPallet, qualityDepositId);
        }

        /// <summary>
        /// Ricrea il pallet prima eliminato.
        /// </summary>
        /// <param name="pallet">Il pallet da resuscitare.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>
        /// Il pallet è stato aggiornato correttamente
        /// </returns>
        public static async Task<bool> Revive(Pallet pallet, ErpDatabaseContainer dbContext)
        {
            // The flag is set before the row lookup. When the inbound row is missing, the change
            // stays pending in the context and the method returns false without saving it.
            pallet.IsDeleted = false;
            var inboundProductTransactionRow = dbContext.ProductTransactionRows.Where(x => x.Id == pallet.InboundProductTransactionRowId).FirstOrDefault();
            if (inboundProductTransactionRow != null)
            {
                // Re-attaching to the inbound row with default arguments books it as a load. The
                // save result decides the return value.
                pallet.AddToTransformation(inboundProductTransactionRow, dbContext);
                return await dbContext.SaveChangesAsync() > 0;
            }

            return false;
        }

        /// <summary>
        /// Aggiorna i dati del pallet.
        /// </summary>
        /// <param name="palletStatus">Dati Pallet.</param>
        /// <param name="pallet">Il pallet da aggiornare.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>
        /// Il pallet è stato aggiornato correttamente
        /// </returns>
        public static async Task<bool> Update(DRDataTransferOutPalletStatus palletStatus, Pallet pallet, ErpDatabaseContainer dbContext)
        {
            // The pallet is detached from its inbound row first (isLoad true, managePallet false),
            // so the old quantity leaves the row before the new one is added. If that save writes
            // nothing, no date or quantity is touched and false is returned.
            var updated = await _removeFromProductTransactionRow(pallet.InboundProductTransactionRow, pallet, dbContext, true, false);
            if (updated)
            {
                // A DateTime.MinValue production time is stored as null through _parseDateTime.
                pallet.ProductionDateTime = _parseDateTime(palletStatus.ProductionTime);

                // FirstAsync throws when the pallet's production order row is missing. The product
                // type is read through the ordered product's group material.
                int productTypeInProductionOrderRow = await dbContext.ProductionOrderRows.Where(x => x.Id == pallet.ProductionOrderRowId).Select(x => x.Product.ProductGroup.Material.ProductTypeId).FirstAsync();
                decimal quantity = (decimal)palletStatus.Quantity;
                // For paper rolls the received quantity is multiplied by the production order row
                // quantity: 2 received with a row quantity of 500 becomes 1000.
                if (productTypeInProductionOrderRow == ProductGroupProductTypes.PaperRoll)
                {
                    decimal conversionFactor = await dbContext.ProductionOrderRows.Where(x => x.Id == pallet.ProductionOrderRowId).Select(x => x.Quantity).FirstAsync();
                    quantity *= conversionFactor;
                }

                // Roll cut products are scaled again by their weight factor. Continuing the
                // example, a factor of 0.25 turns 1000 into 250.
                var rollCutBom = await _isRollCutBomProduct(pallet.ProductId, dbContext);
                if (rollCutBom.Item1)
                {
                    quantity *= rollCutBom.Item2;
                }

                pallet.Quantity = quantity;
                // Convert.ToInt32 throws on a pallet number it cannot convert, after the pallet
                // has already been detached and saved.
                pallet.Sequence = Convert.ToInt32(palletStatus.PalletNumber);
                // The pallet goes back onto the same inbound row with its new quantity and
                // sequence. This save result is what Update returns.
                var result = await _addToProductTransactionRow(pallet.InboundProductTransactionRow, pallet, dbContext);
                if (result)
                {
                    // Trip rows are synced only after a successful re-attach. Their own save
                    // result does not change what Update returns.
                    var tripRowPalletIds = await _getToUpdateTripRowPallets(pallet, dbContext);
                    if (tripRowPalletIds.Any())
                    {
                        await _updateTripRowPallets(tripRowPalletIds, pallet.Quantity, dbContext);
                    }
                }

                return result;
            }

            return false;
        }

        /// <summary>
        /// Gets the trip row pallets of the pallet whose quantity differs from the pallet quantity.
        /// </summary>
        /// <param name="pallet">Il pallet.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>The trip row pallet ids.</returns>
        private static async Task<List<int>> _getToUpdateTripRowPallets(Pallet pallet, ErpDatabaseContainer dbContext)
        {
            // Compares against the pallet quantity already changed in memory by Update, so trip
            // row pallets that already match the new quantity are skipped.
            return await dbContext.TripRowPallets.Where(x => !x.IsDeleted && x.PalletId == pallet.Id && x.Quantity != pallet.Quantity).Select(x => x.Id).ToListAsync();
        }

        /// <summary>
        /// Updates the quantity of the trip row pallets.
        /// </summary>
        /// <param name="tripRowPalletIds">The trip row pallet ids.</param>
        /// <param name="newPalletQuantity">The new pallet quantity.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>Result.</returns>
        private static async Task<bool> _updateTripRowPallets(List<int> tripRowPalletIds, decimal newPalletQuantity, ErpDatabaseContainer dbContext)
        {
            // All listed trip row pallets are loaded in one query and set to the same quantity.
            var tripRowPallets = await dbContext.TripRowPallets.Where(x => tripRowPalletIds.Contains(x.Id)).ToListAsync();
            tripRowPallets.ForEach(x => x.Quantity = newPalletQuantity);
            // True only when SaveChanges reports exactly one written entry. Updating two rows in
            // one call returns false.
            return await dbContext.SaveChangesAsync() == 1;
        }

        /// <summary>
        /// Transferisce il prodotto da un deposito all'altro.
        /// </summary>
        /// <param name="pallet">Dati Pallet.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="toDepositId">The deposit to transfer to.</param>
        /// <returns>
        /// Il pallet è stato aggiornato correttamente
        /// </returns>
        public static async Task<bool> TransferTo(Pallet pallet, ErpDatabaseContainer dbContext, int toDepositId)
        {
            // Without a configured transfer transaction type code, nothing is transferred and
            // false is returned.
            string transactionTypeCode = AppSettings.GetValue<string>("Advanced.Serialization.VelbeNor.TransferToQualityDepositTransactionType");
            if (string.IsNullOrWhiteSpace(transactionTypeCode))
            {
                return false;
            }

            // Deleted transaction types are skipped, and 0 from FirstOrDefault means no match,
            // which also returns false.
            var transactionTypeId = dbContext.TransactionTypes.Where(x => !x.IsDeleted && x.Code == transactionTypeCode).Select(x => x.Id).FirstOrDefault();
            if (MathExtensions.IsNullOrZero(transactionTypeId))
            {
                return false;
            }

            // The source deposit is the deposit of the pallet's current location. A missing or
            // deleted location yields 0, which is passed on as is.
            var fromDepositId = dbContext.DepositLocations.Where(x => !x.IsDeleted && x.Id == pallet.DepositLocationId).Select(x => x.DepositId).FirstOrDefault();
            await pallet.TransferTo(toDepositId, fromDepositId, 1, dbContext, transactionTypeId);
            // The result does not depend on the outcome of the pallet's own TransferTo: once that
            // call completes, true is returned.
            return true;
        }

        /// <summary>
        /// Elimina il pallet.
        /// </summary>
        /// <param name="pallet">Dati Pallet.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>
        /// Il pallet è stato aggiornato correttamente
        /// </returns>
        public static async Task<bool> Delete(Pallet pallet, ErpDatabaseContainer dbContext)
        {
            // FirstAsync throws when the inbound row does not exist, before any change is made.
            var productTransactionRow = await dbContext.ProductTransactionRows.Where(x => x.Id == pallet.InboundProductTransactionRowId).FirstAsync();
            // For multi-bom products, the component rows tagged with this pallet's SSCC are undone
            // first. This releases the component pallets before the pallet itself leaves its
            // inbound row.
            if (await _isMultiBomProduct(pallet.ProductId, dbContext))
            {
                await _deleteMultiBomAssemblerProductTransactionRows(pallet, dbContext);
            }

            // Detaching uses the default load and manage flags. True means the save wrote at least
            // one entry.
            return await _removeFromProductTransactionRow(productTransactionRow, pallet, dbContext);
        }

        /// <summary>
        /// Applica a un pallet una giacenza per la quarentena.
        /// </summary>
        /// <param name="pallet">Il pallet don applicare la giacenza.</param>
        /// <param name="palletStatus">Dati dal PDA.</param>
        /// <param name="quantityToRemove">Qta da rimuovere dal pallet esistente (quantità rilassata).</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>
        /// Il pallet è stato aggiornato correttamente
        /// </returns>
        public static async Task<bool> SplitInQuarantine(Pallet pallet, DRDataTransferOutPalletStatus palletStatus, decimal quantityToRemove, ErpDatabaseContainer dbContext)
        {
            // The new pallets go to the deposit's default split location when one is set,
            // otherwise to the pallet's current location.
            var depositLocationId = dbContext.DepositLocations.Where(x => x.Id == pallet.DepositLocationId).Select(x => x.Deposit.DefaultSplitLocationId).FirstOrDefault() ?? pallet.DepositLocationId;
            var depositId = await dbContext.DepositLocations.Where(x => x.Id == depositLocationId).Select(x => x.DepositId).FirstOrDefaultAsync();

            // The split-in-quarantine transaction type is used for the unload. If it is 0, the
            // method stops with an error before anything is written.
            int consumptionTransactionTypeId = await TransformationHelpers.GetSplitInQuarantineTransactionTypeId(dbContext);
            if (MathExtensions.IsNullOrZero(consumptionTransactionTypeId))
            {
                palletStatus.AddError("Missing SplitInQuarantineTransactionTypeCode");
                return false;
            }

            int machineId = 0;
            // A configured machine code takes precedence over the one on the status record. When
            // no non-deleted machine matches, machineId stays 0 and is passed on.
            string machinecode = AppSettings.GetValue<string>("Advanced.Serialization.VelbeNor.Interfaces.DrOutput.PalletStatus.SplitInQuarantineMachineCode");
            if (string.IsNullOrWhiteSpace(machinecode))
            {
                machinecode = palletStatus.MachineCode;
            }

            machineId = await dbContext.Machines.Where(x => x.Code == machinecode && !x.IsDeleted).Select(x => x.Id).FirstOrDefaultAsync();

            // The unload transaction is obtained for the date part of the status timestamp, in the
            // deposit of the chosen location.
            ProductTransaction unloadProductTransaction = await TransformationHelpers.GetProductTransaction(consumptionTransactionTypeId, machineId, depositId, palletStatus.TimeStamp.Date, pallet.ProductId, dbContext);

            if (unloadProductTransaction == null)
            {
                palletStatus.AddError("Cannot create consume producttransaction in SplitInQuarantine");
                return false;
            }

            // A pallet without a production order row is passed with 0 as its order row id.
            var unloadProductTransactionRow = await TransformationHelpers.GetProductTransactionRow(unloadProductTransaction.Id, pallet.ProductionOrderRowId ?? 0, pallet.ProductId, dbContext);

            if (unloadProductTransactionRow == null)
            {
                palletStatus.AddError("Cannot create consume producttransactionrow in SplitInQuarantine");
                return false;
            }

            var outboundTreatmentId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound");
            var depositAccountType = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TransactionTypeAccountTypes:Deposit");
            // Searches earlier outbound movements of this pallet booked on a deposit account type
            // and held in the pallet's current deposit. The target DepositId of the first match
            // becomes the destination for the remainder.
            int? transferToDeposit = dbContext.ProductTransactionRowPallets.Where(x => !x.IsDeleted && x.PalletId == pallet.Id && x.ProductTransactionRow.ProductTransaction.HolderDepositId == pallet.DepositLocation.DepositId && x.ProductTransactionRow.ProductTransaction.TransactionType.TreatmentId == outboundTreatmentId && x.ProductTransactionRow.ProductTransaction.TransactionType.AccountTypeId == depositAccountType).Select(x => x.ProductTransactionRow.ProductTransaction.DepositId).FirstOrDefault();

            if (transferToDeposit.IsNullOrZero())
            {
                // Fallback: the first non-deleted deposit whose QualityDepositId is the pallet's
                // current deposit.
                transferToDeposit = await dbContext.Deposits.Where(x => !x.IsDeleted && x.QualityDepositId == pallet.DepositLocation.DepositId).Select(x => x.Id).FirstOrDefaultAsync();
            }

            // A null or zero result from both lookups stops the split before any pallet is
            // changed or saved.
            if (transferToDeposit.IsNullOrZero())
            {
                palletStatus.AddError("Missing transferToDeposit for creating transfer from qualitydeposit to deposit");
                return false;
            }

            // From here the original pallet is marked as unloaded into the split row. These
            // changes are written by the first SaveChanges below.
            pallet.HasBeenDownloaded = true;
            pallet.OutboundProductTransactionRowId = unloadProductTransactionRow.Id;

            // The first child holds the removed quantity and is booked on the unload row. With a
            // pallet of 100 and quantityToRemove 30, it gets 30.
            var unloadedPallet = new Pallet
            {
                Sscc = string.Empty,
                Barcode = string.Empty,
                ProductId = pallet.ProductId,
                ProductionOrderRowId = pallet.ProductionOrderRowId,
                DepositLocationId = depositLocationId,
                FatherPalletId = pallet.Id,
                Quantity = quantityToRemove,
                HasBeenPrinted = false,
                HasBeenDownloaded = true,
                ExternalReference = pallet.ExternalReference,
                CertificationId = pallet.CertificationId,
                InboundProductTransactionRowId = unloadProductTransactionRow.Id,
                OutboundProductTransactionRowId = null,
                IsDeleted = false,
            };

            // isLoad false attaches it to the unload row without booking a load. The save follows
            // separately below.
            unloadedPallet.AddToTransformation(unloadProductTransactionRow, dbContext, false);

            dbContext.Pallets.Add(unloadedPallet);

            // The save must come before the SSCC is built, because the SSCC is derived from the Id
            // the database assigns.
            if (dbContext.SaveChanges() == -1) // Save the loaded pallet here with a sscc must be generated for the pallet time after
            {
                palletStatus.AddError("Cannot save consume transformation/AddToTransformation in pallet SplitInQuarantine");
                return false;
            }

            // Barcode mirrors the SSCC, as for every pallet created in this method.
            unloadedPallet.Sscc = Utility.BuildSscc(unloadedPallet.Id);
            unloadedPallet.Barcode = unloadedPallet.Sscc;

            if (dbContext.SaveChanges() == -1) // Save the sscc updated loaded pallet
            {
                palletStatus.AddError("Cannot create sscc/save unloadedPallet sscc in SplitInQuarantine");
                return false;
            }

            // The second child holds the remainder, 100 - 30 = 70 in the example. It stays not
            // downloaded, with the same father, location and inbound row as the first.
            var storedPallet = new Pallet
            {
                Sscc = string.Empty,
                Barcode = string.Empty,
                ProductId = pallet.ProductId,
                ProductionOrderRowId = pallet.ProductionOrderRowId,
                DepositLocationId = depositLocationId,
                FatherPalletId = pallet.Id,
                Quantity = pallet.Quantity - quantityToRemove,
                HasBeenPrinted = false,
                HasBeenDownloaded = false,
                ExternalReference = pallet.ExternalReference,
                CertificationId = pallet.CertificationId,
                InboundProductTransactionRowId = unloadProductTransactionRow.Id,
                OutboundProductTransactionRowId = null,
                IsDeleted = false,
            };

            // Unlike the first child, it is not attached with AddToTransformation. Its movement
            // comes from the transfer below.
            dbContext.Pallets.Add(storedPallet);

            if (dbContext.SaveChanges() == -1) // Save the loaded pallet here with a sscc must be generated for the pallet time after
            {
                palletStatus.AddError("Cannot save storedPallet in SplitInQuarantine");
                return false;
            }

            // Same two-step save as for the first child: the Id exists only after the previous
            // save.
            storedPallet.Sscc = Utility.BuildSscc(storedPallet.Id);
            storedPallet.Barcode = storedPallet.Sscc;

            if (dbContext.SaveChanges() == -1) // Save the sscc updated loaded pallet
            {
                palletStatus.AddError("Cannot create sscc/save storedPallet in SplitInQuarantine");
                return false;
            }

            // TransferTo also needs the configured transfer transaction type. Without it the split
            // ends here with an error, after both children and the original pallet's changes are
            // already saved.
            if (!await TransferTo(storedPallet, dbContext, transferToDeposit.Value))
            {
                palletStatus.AddError("Cannot save transfer in SplitInQuarantine");
                return false;
            }

            // Both sync log directions are written for the stored pallet only. The unloaded child
            // gets no entry here.
            SyncDataLog.Write(dbContext, DrDataTransferClass.Out, storedPallet.Id, null, false, "SERVICES");
            SyncDataLog.Write(dbContext, DrDataTransferClass.In, storedPallet.Id, null, false, "SERVICES");

            return true;
        }

        /// <summary>
        /// Can the consume.
        /// </summary>
        /// <returns>The result.</returns>
        public static bool CanConsume()
        {
            // Consumption is possible only when the consumption transaction type code is
            // non-empty. GetConsumptionTransactionTypeId looks up that same code.
            return !string.IsNullOrEmpty(DRUtils.PalletStatusLocation99TransactionTypeCode);
        }

        /// <summary>
        /// Consumes the pallet.
        /// </summary>
        /// <param name="machineId">The machine id.</param>
        /// <param name="palletStatus">The pallet status.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>The result.</returns>
        public static async Task<bool> Consume(int machineId, DRDataTransferOutPalletStatus palletStatus, ErpDatabaseContainer dbContext)
        {
            // An unknown code yields 0 here, and 0 is passed to GetProductTransaction. CanConsume
            // checks the same code beforehand.
            int consumptionTransactionTypeId = await GetConsumptionTransactionTypeId(dbContext);
            // The pallet must be matched by SSCC, not deleted and not yet downloaded, otherwise
            // FirstAsync throws. The included location and inbound transaction are used right
            // below.
            Pallet pallet = await dbContext.Pallets.Include("DepositLocation").Include("InboundProductTransactionRow.ProductTransaction").Where(x => x.Sscc == palletStatus.SSCCNumber && !x.IsDeleted && !x.HasBeenDownloaded).FirstAsync();
            // A pallet whose inbound row is still suspended is confirmed before it is unloaded.
            if (pallet.InboundProductTransactionRow.IsSuspended)
            {
                await TransformationHelpers.ConfirmPallet(pallet, dbContext, false, null);
            }

            // The unload transaction is keyed on the pallet's current deposit and the date part of
            // the status timestamp.
            ProductTransaction unloadProductTransaction = await TransformationHelpers.GetProductTransaction(consumptionTransactionTypeId, machineId, pallet.DepositLocation.DepositId, palletStatus.TimeStamp.Date, pallet.ProductId, dbContext);
            ProductTransactionRow unloadProductTransactionRow = await TransformationHelpers.GetProductTransactionRow(unloadProductTransaction.Id, pallet.ProductionOrderRowId ?? 0, pallet.ProductId, dbContext);
            // isLoad false books the pallet on the unload row, and the save result is returned.
            return await _addToProductTransactionRow(unloadProductTransactionRow, pallet, dbContext, false);
        }

        /// <summary>
        /// Determines whether [is consumption] [the specified pallet].
        /// </summary>
        /// <param name="pallet">The pallet.</param>
        /// <returns>The result.</returns>
        public static async Task<bool> IsConsumption(Pallet pallet)
        {
            if (pallet != null)
            {
                // Opens its own context on the selected connection string only to read the
                // consumption type id. The pallet's outbound row and transaction must already be
                // reachable from the passed instance.
                using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    int consumptionTransactionTypeId = await GetConsumptionTransactionTypeId(dbContext);
                    // True only when the outbound transaction carries the consumption type. A null
                    // pallet gives false.
                    if (pallet.OutboundProductTransactionRow.ProductTransaction.TransactionTypeId == consumptionTransactionTypeId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the consumption.
        /// </summary>
        /// <param name="pallet">The pallet.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>The result.</returns>
        public static async Task<bool> DeleteConsumption(Pallet pallet, ErpDatabaseContainer dbContext)
        {
            // The outbound row must exist, or FirstAsync throws. Removal uses isLoad false,
            // undoing what Consume added.
            var productTransactionRow = await dbContext.ProductTransactionRows.Where(x => x.Id == pallet.OutboundProductTransactionRowId).FirstAsync();
            return await _removeFromProductTransactionRow(productTransactionRow, pallet, dbContext, isLoad: false, managePallet: true);
        }

        /// <summary>
        /// Determines whether [is return] [the specified pallet].
        /// </summary>
        /// <param name="pallet">The pallet.</param>
        /// <returns>The result.</returns>
        public static async Task<bool> IsReturn(Pallet pallet)
        {
            if (pallet != null)
            {
                using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    int consumptionTransactionTypeId = await GetConsumptionTransactionTypeId(dbContext);
                    // The opposite test of IsConsumption: any other outbound transaction type
                    // counts as a return. A null pallet still gives false.
                    if (pallet.OutboundProductTransactionRow.ProductTransaction.TransactionTypeId != consumptionTransactionTypeId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Manages the return.
        /// </summary>
        /// <param name="pallet">The pallet.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>The result.</returns>
        public static async Task<bool> ManageReturn(Pallet pallet, ErpDatabaseContainer dbContext)
        {
            int quarantineLocationTypeId = QuarantineDepositLocationTypeId;
            // Looks for a non-deleted quarantine-type location in the pallet's current deposit.
            // When none is found, the pallet keeps its location.
            int quarantineLocationId = await dbContext.DepositLocations.Where(x => x.LocationTypeId == quarantineLocationTypeId && !x.IsDeleted && x.DepositId == pallet.DepositLocation.DepositId).Select(x => x.Id).FirstOrDefaultAsync();
            if (!MathExtensions.IsNullOrZero(quarantineLocationId))
            {
                pallet.ChangeLocation(quarantineLocationId, 0);
            }

            // Records the return as unmanaged, with no deposit or transaction type chosen yet.
            // OutboundProductTransactionRowId.Value throws when the pallet has no outbound row.
            var backInStockPallet = new BackInStockPallet
            {
                PalletId = pallet.Id,
                OutboundProductTransactionRowId = pallet.OutboundProductTransactionRowId.Value,
                Managed = false,
                DepositId = null,
                TransactionTypeId = null
            };

            dbContext.BackInStockPallets.Add(backInStockPallet);
            // Notifications are sent only when the save affects at least one entry.
            if (await dbContext.SaveChangesAsync() > 0)
            {
                // Runs only when OutputProcessorsUtils.IsMilalor() is true. Each call sends the
                // same text, built from the SSCC and the shipment's document number, and the calls
                // differ only in their second argument.
                if (OutputProcessorsUtils.IsMilalor())
                {
                    NotificationManager.SendNotification(1, 1, pallet.Sscc + " back in stock", "Shipped with document " + pallet.OutboundProductTransactionRow.ProductTransaction.DocumentNumber, false, null, false, true);
                    NotificationManager.SendNotification(1, 1119, pallet.Sscc + " back in stock", "Shipped with document " + pallet.OutboundProductTransactionRow.ProductTransaction.DocumentNumber, false, null, false, true);
                    NotificationManager.SendNotification(1, 1128, pallet.Sscc + " back in stock", "Shipped with document " + pallet.OutboundProductTransactionRow.ProductTransaction.DocumentNumber, false, null, false, true);
                    NotificationManager.SendNotification(1, 1135, pallet.Sscc + " back in stock", "Shipped with document " + pallet.OutboundProductTransactionRow.ProductTransaction.DocumentNumber, false, null, false, true);
                    NotificationManager.SendNotification(1, 1110, pallet.Sscc + " back in stock", "Shipped with document " + pallet.OutboundProductTransactionRow.ProductTransaction.DocumentNumber, false, null, false, true);
                    NotificationManager.SendNotification(1, 1111, pallet.Sscc + " back in stock", "Shipped with document " + pallet.OutboundProductTransactionRow.ProductTransaction.DocumentNumber, false, null, false, true);
                    NotificationManager.SendNotification(1, 1115, pallet.Sscc + " back in stock", "Shipped with document " + pallet.OutboundProductTransactionRow.ProductTransaction.DocumentNumber, false, null, false, true);
                    NotificationManager.SendNotification(1, 1114, pallet.Sscc + " back in stock", "Shipped with document " + pallet.OutboundProductTransactionRow.ProductTransaction.DocumentNumber, false, null, false, true);
                    NotificationManager.SendNotification(1, 1117, pallet.Sscc + " back in stock", "Shipped with document " + pallet.OutboundProductTransactionRow.ProductTransaction.DocumentNumber, false, null, false, true);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Produces the specified pallet status.
        /// </summary>
        /// <param name="palletStatus">The pallet status.</param>
        /// <param name="machineId">The machine id.</param>
        /// <param name="depositId">The deposit id.</param>
        /// <param name="depositLocationId">The deposit location id.</param>
        /// <param name="productId">The product id.</param>
        /// <param name="productionOrderRowId">The production order row id.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>The result.</returns>
        public static async Task<bool> Produce(DRDataTransferOutPalletStatus palletStatus, int machineId, int depositId, int depositLocationId, int productId, int productionOrderRowId, ErpDatabaseContainer dbContext)
        {
            // The suspended flag comes from DRUtils and is passed to both the transaction lookup
            // and the row lookup.
            bool isSuspended = DRUtils.PalletStatusProduceIsSuspended;
            int productionTransactionTypeId = await GetProductionTransactionTypeId(dbContext);
            // The transaction is keyed on production type, machine, deposit, the date part of the
            // production time and product.
            ProductTransaction productTransaction = await TransformationHelpers.GetProductTransaction(productionTransactionTypeId, machineId, depositId, palletStatus.ProductionTime.Date, productId, dbContext, true, isSuspended);
            ProductTransactionRow productTransactionRow = await TransformationHelpers.GetProductTransactionRow(productTransaction.Id, productionOrderRowId, productId, dbContext, true, isSuspended);

            // Quantity conversion matches Update: paper rolls are multiplied by the order row
            // quantity, then roll cut products by their weight factor.
            int productTypeInProductionOrderRow = await dbContext.ProductionOrderRows.Where(x => x.Id == productionOrderRowId).Select(x => x.Product.ProductGroup.Material.ProductTypeId).FirstAsync();
            decimal quantity = (decimal)palletStatus.Quantity;
            if (productTypeInProductionOrderRow == ProductGroupProductTypes.PaperRoll)
            {
                decimal conversionFactor = await dbContext.ProductionOrderRows.Where(x => x.Id == productionOrderRowId).Select(x => x.Quantity).FirstAsync();
                quantity *= conversionFactor;
            }

            var rollCutBom = await _isRollCutBomProduct(productId, dbContext);
            if (rollCutBom.Item1)
            {
                quantity *= rollCutBom.Item2;
            }

            // SSCC and barcode both take the status SSCC. The certification is copied from the
            // production row.
            Pallet pallet = new Pallet
            {
                Sscc = palletStatus.SSCCNumber,
                Barcode = palletStatus.SSCCNumber,
                ProductId = productId,
                ProductionOrderRowId = productionOrderRowId,
                CertificationId = productTransactionRow.CertificationId,
                DepositLocationId = depositLocationId,
                Quantity = quantity,
                HasBeenPrinted = true,
                HasBeenDownloaded = false,
                IsDeleted = false,
                InboundProductTransactionRowId = productTransactionRow.Id,
                Sequence = Convert.ToInt32(palletStatus.PalletNumber),
                ProductionDateTime = _parseDateTime(palletStatus.ProductionTime)
            };

            // Quarantine data is set only when a group is given. Failing to resolve the group or
            // type adds an error, but the pallet is still produced.
            if (!string.IsNullOrWhiteSpace(palletStatus.QuarantineGroup))
            {
                await SetQuarantineGroupAndType(palletStatus, pallet, dbContext);
                if (pallet.QuarantineGroupId == 0 || pallet.QuarantineTypeId == 0)
                {
                    palletStatus.AddError($"Error elaborating {palletStatus.SSCCCounter}: - Cannot set QuarantineType/QuarantineGroup");
                }
            }

            // Component pallets of a multi-bom product are consumed before the pallet itself is
            // saved, in rows tagged with this pallet's SSCC.
            if (await _isMultiBomProduct(productId, dbContext))
            {
                await _addMultiBomAssemblerProductTransactionRows(palletStatus, depositId, pallet, dbContext);
            }

            // The pallet is attached as a load to the production row and saved. That save result
            // is returned regardless of quarantine errors.
            return await _addToProductTransactionRow(productTransactionRow, pallet, dbContext);
        }

        /// <summary>
        /// _s the parse date time.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>The result.</returns>
        private static DateTime? _parseDateTime(DateTime dateTime)
        {
            // DateTime.MinValue, the default of an unset DateTime, maps to null.
            if (dateTime == DateTime.MinValue)
            {
                return null;
            }

            return dateTime;
        }

        /// <summary>
        /// Sets the quarantine group and type.
        /// </summary>
        /// <param name="palletStatus">The pallet status.</param>
        /// <param name="pallet">The pallet.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>The result.</returns>
        public static async Task SetQuarantineGroupAndType(DRDataTransferOutPalletStatus palletStatus, Pallet pallet, ErpDatabaseContainer dbContext)
        {
            // Group items are matched by exact name within the combo box described as
            // QuarantineGroups. A missing item is created.
            var quarantineGroupId = dbContext.ComboBoxItems.Where(x => !x.IsDeleted && x.ComboBox.Description == "QuarantineGroups" && x.Name == palletStatus.QuarantineGroup).Select(x => x.Id).FirstOrDefault();
            if (MathExtensions.IsNullOrZero(quarantineGroupId))
            {
                quarantineGroupId = await _createComboboxItem("QuarantineGroups", palletStatus.QuarantineGroup, dbContext);
            }

            // A creation that returns 0 leaves the pallet's group unchanged. Produce reports an
            // error when the group is still 0.
            if (!MathExtensions.IsNullOrZero(quarantineGroupId) && pallet.QuarantineGroupId != quarantineGroupId)
            {
                pallet.QuarantineGroupId = quarantineGroupId;
            }

            // The type name joins group and code with a dash, so group A with code 7 looks up A-7.
            // When a new type is created, QuarantineName becomes its resource key.
            var comapreString = palletStatus.QuarantineGroup + "-" + palletStatus.QuarantineCode;
            var quarantineTypeId = dbContext.ComboBoxItems.Where(x => !x.IsDeleted && x.ComboBox.Description == "QuarantineTypes" && x.Name == comapreString).Select(x => x.Id).FirstOrDefault();
            if (MathExtensions.IsNullOrZero(quarantineTypeId))
            {
                quarantineTypeId = await _createComboboxItem("QuarantineTypes", comapreString, dbContext, palletStatus.QuarantineName);
            }

            if (!MathExtensions.IsNullOrZero(quarantineTypeId) && pallet.QuarantineTypeId != quarantineTypeId)
            {
                pallet.QuarantineTypeId = quarantineTypeId;
            }

            // Saves the created items and anything else pending in the context. A pallet not yet
            // added, as in Produce, keeps the new ids only in memory until its own save.
            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Creates a ComboBoxItem.
        /// </summary>
        /// <param name="comboboxName">The combobox name.</param>
        /// <param name="comboboxItemName">The item name.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="translatedName">The translated name.</param>
        /// <returns>The result.</returns>
        private static async Task<int> _createComboboxItem(string comboboxName, string comboboxItemName, ErpDatabaseContainer dbContext, string translatedName = "")
        {
            var comboBoxItem = new ComboBoxItem()
            {
                ComboBoxId = dbContext.ComboBoxes.Where(x => x.Description == comboboxName).FirstOrDefault().Id,
                Name = comboboxItemName,
                NameResourceKey = string.IsNullOrWhiteSpace(translatedName) ? comboboxItemName : translatedName,
                SortIndex = dbContext.ComboBoxItems.Where(x => !x.IsDeleted && x.ComboBox.Description == comboboxName).Max(x => x.SortIndex).GetValueOrDefault(0) + 1,
            };

            dbContext.ComboBoxItems.Add(comboBoxItem);
            // After a save that does not report -1, the newly assigned Id is returned. Otherwise 0
            // is returned.
            if (await dbContext.SaveChangesAsync() != -1)
            {
                return comboBoxItem.Id;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Determines whether [is multi bom product] [the specified product identifier].
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>Result.</returns>
        private static async Task<bool> _isMultiBomProduct(int productId, ErpDatabaseContainer dbContext)
        {
            int multiBomMachineId = await _getMultiBomMachineId(dbContext);
            // The machine lookup runs first. The result is true only when a non-deleted multi-bom
            // exists for the product and an assembler machine id is found.
            return await dbContext.MultiBoms.Where(x => x.ProductId == productId && !x.IsDeleted).AsNoTracking().AnyAsync() && !MathExtensions.IsNullOrZero(multiBomMachineId);
        }

        /// <summary>
        /// Determines whether the product is a roll cut bom product and gets its weight factor.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>Whether it is a roll cut bom product and its weight factor.</returns>
        private static async Task<(bool, decimal)> _isRollCutBomProduct(int productId, ErpDatabaseContainer dbContext)
        {
            // Only the first non-deleted bom for the product is checked, with its detail loaded.
            Bom bom = await dbContext.Boms.Where(x => x.ProductId == productId && !x.IsDeleted).Include("BomDetail").AsNoTracking().FirstOrDefaultAsync();
            if (bom != null && bom.Type == 5)
            {
                // A bom of Type 5 yields true with factor ConaiWeight / 1000, so 250 gives 0.25.
                // Every other case returns false with 0, which callers ignore.
                return (true, bom.BomDetail.ConaiWeight / 1000m);
            }

            return (false, 0m);
        }

        /// <summary>
        /// Gets the multi bom machine identifier.
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        /// <returns>Machine id.</returns>
        private static async Task<int> _getMultiBomMachineId(ErpDatabaseContainer dbContext)
        {
            // The machine group id comes from Advanced.ComboBoxItemsIds.MachineGroups:Assembler.
            // The machine must also have code MNT and not be deleted, otherwise 0 is returned.
            int machineGroupId = AppSettings.GetValue<int>(nameof(Advanced) + "." + nameof(ComboBoxItemsIds) + "." + nameof(MachineGroups) + ":" + nameof(MachineGroups.Assembler));
            return await dbContext.Machines.Where(x => x.MachineGroupId == machineGroupId && x.Code == "MNT" && !x.IsDeleted).Select(x => x.Id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Deletes the multi bom assembler product transaction rows.
        /// </summary>
        /// <param name="pallet">The pallet.</param>
        /// <param name="dbContext">The database context.</param>
        private static async Task _deleteMultiBomAssemblerProductTransactionRows(Pallet pallet, ErpDatabaseContainer dbContext)
        {
            // Limits the search to rows of the same production order as the pallet. FirstAsync
            // throws if the pallet's order row is missing.
            int productionOrderId = await dbContext.ProductionOrderRows.Where(x => x.Id == pallet.ProductionOrderRowId).AsNoTracking().Select(x => x.ProductionOrderId).FirstAsync();
            // Component rows are found by Description3 holding this pallet's SSCC, the tag written
            // by _feedMultiBomComponentQuantity.
            var productTransactionRows = await dbContext.ProductTransactionRows.Where(x => x.ProductionOrderRowId != null && x.Description3 == pallet.Sscc && x.ProductionOrderRow.ProductionOrderId == productionOrderId && !x.IsDeleted).Include("ProductTransactionRowPallets.Pallet").ToListAsync();
            foreach (var productTransactionRow in productTransactionRows)
            {
                // ToList takes a copy of the links before any removal, so removals and their saves
                // cannot disturb the enumeration.
                foreach (var productTransactionRowPallet in productTransactionRow.ProductTransactionRowPallets.Where(x => !x.IsDeleted).ToList())
                {
                    // isLoad false matches how the components were attached, releasing each
                    // component pallet.
                    await _removeFromProductTransactionRow(productTransactionRow, productTransactionRowPallet.Pallet, dbContext, isLoad: false, managePallet: true);
                }

                // The row is marked deleted after its pallets are removed. The final save writes
                // these flags.
                productTransactionRow.IsDeleted = true;
            }

            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Adds the multi bom assembler product transaction rows.
        /// </summary>
        /// <param name="palletStatus">The pallet status.</param>
        /// <param name="depositId">The deposit id.</param>
        /// <param name="pallet">The pallet.</param>
        /// <param name="dbContext">The database context.</param>
        private static async Task _addMultiBomAssemblerProductTransactionRows(DRDataTransferOutPalletStatus palletStatus, int depositId, Pallet pallet, ErpDatabaseContainer dbContext)
        {
            // FirstAsync throws without a non-deleted multi-bom. Produce rules this out by calling
            // _isMultiBomProduct first.
            MultiBom multiBom = await dbContext.MultiBoms.Where(x => x.ProductId == pallet.ProductId && !x.IsDeleted).Include("MultiBomComponents.Bom").AsNoTracking().FirstAsync();

            int multiBomMachineId = await _getMultiBomMachineId(dbContext);
            int productionTransactionTypeId = await GetProductionTransactionTypeId(dbContext);
            // One production transaction on the assembler machine is shared by all components of
            // this pallet.
            ProductTransaction productTransaction = await TransformationHelpers.GetProductTransaction(productionTransactionTypeId, multiBomMachineId, depositId, palletStatus.ProductionTime.Date, pallet.ProductId, dbContext, true);

            // Each non-deleted component gets its own row, fed from the available component
            // pallets.
            foreach (var multiBomComponent in multiBom.MultiBomComponents.Where(x => !x.IsDeleted))
            {
                await _addMultiBomComponentProductTransactionRow(productTransaction.Id, palletStatus.ProductionTime.Date, pallet, multiBomComponent, dbContext);
            }
        }

        /// <summary>
        /// Adds the multi bom component product transaction row.
        /// </summary>
        /// <param name="productTransactionId">The product transaction identifier.</param>
        /// <param name="productionDate">The production date.</param>
        /// <param name="pallet">The pallet.</param>
        /// <param name="multiBomComponent">The multi bom component.</param>
        /// <param name="dbContext">The database context.</param>
        private static async Task _addMultiBomComponentProductTransactionRow(int productTransactionId, DateTime productionDate, Pallet pallet, MultiBomComponent multiBomComponent, ErpDatabaseContainer dbContext)
        {
            // The needed quantity rounds up: a pallet of 121 with ratio 0.25 needs 30.25, which
            // becomes 31.
            decimal necessaryQuantity = Math.Ceiling(pallet.Quantity * multiBomComponent.Ratio);
            await _feedMultiBomComponentQuantity(productionDate, productTransactionId, pallet, multiBomComponent, necessaryQuantity, dbContext);
        }

        /// <summary>
        /// Gets the multi bom component pallets.
        /// </summary>
        /// <param name="productionDate">The production date.</param>
        /// <param name="pallet">The pallet.</param>
        /// <param name="multiBomComponent">The multi bom component.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>Result.</returns>
        private static async Task<List<Pallet>> _getMultiBomComponentPallets(DateTime productionDate, Pallet pallet, MultiBomComponent multiBomComponent, ErpDatabaseContainer dbContext)
        {
            int productionOrderId = await dbContext.ProductionOrderRows.Where(x => x.Id == pallet.ProductionOrderRowId).AsNoTracking().Select(x => x.ProductionOrderId).FirstAsync();
            // Candidates must share the assembled pallet's production order and deposit. Both
            // lookups throw when their row is missing.
            int depositId = await dbContext.DepositLocations.Where(x => x.Id == pallet.DepositLocationId).AsNoTracking().Select(x => x.DepositId).FirstAsync();
            // Pallets qualify when they carry the component's product, are not downloaded or
            // deleted, and have no outbound row. They must also have been loaded on or before the
            // production date and have no movement dated after it.
            return await dbContext.Pallets.Where(x => x.ProductId == multiBomComponent.Bom.ProductId && !x.HasBeenDownloaded && !x.IsDeleted && x.OutboundProductTransactionRowId == null && x.InboundProductTransactionRow != null && x.ProductionOrderRow.ProductionOrderId == productionOrderId && x.DepositLocation.DepositId == depositId && x.InboundProductTransactionRow.ProductTransaction.DocumentDate <= productionDate && !x.ProductTransactionRowPallets.Any(xx => !xx.IsDeleted && xx.ProductTransactionRow.ProductTransaction.DocumentDate > productionDate)).ToListAsync();
        }

        /// <summary>
        /// Feeds the multi bom component quantity.
        /// </summary>
        /// <param name="productionDate">The production date.</param>
        /// <param name="productTransactionId">The product transaction id.</param>
        /// <param name="pallet">The pallet.</param>
        /// <param name="multiBomComponent">The multi bom component.</param>
        /// <param name="necessaryQuantity">Necessary quantity.</param>
        /// <param name="dbContext">The database context.</param>
        private static async Task _feedMultiBomComponentQuantity(DateTime productionDate, int productTransactionId, Pallet pallet, MultiBomComponent multiBomComponent, decimal necessaryQuantity, ErpDatabaseContainer dbContext)
        {
            var availablePallets = await _getMultiBomComponentPallets(productionDate, pallet, multiBomComponent, dbContext);
            if (availablePallets.Any())
            {
                var toDownloadPallets = new List<Pallet>();

                // Whole pallets are taken in list order while they fit the remaining need. Needing
                // 100 from 40, 30 and 50 takes 40 and 30, leaves 30 needed and keeps 50 available.
                // Looping over a copy lets the loop remove from the list itself.
                foreach (Pallet p in availablePallets.ToList())
                {
                    if (p.Quantity <= necessaryQuantity)
                    {
                        toDownloadPallets.Add(p);
                        availablePallets.Remove(p);
                        necessaryQuantity -= p.Quantity;

                        // An exact match stops the scan early.
                        if (necessaryQuantity == 0)
                        {
                            break;
                        }
                    }
                }

                // The row's production order row comes from a leftover pallet when one exists,
                // else from a taken one. At least one list is non-empty, because availablePallets
                // started non-empty.
                int productionOrderRowId = availablePallets.Any() ? availablePallets.First().ProductionOrderRowId.Value : toDownloadPallets.First().ProductionOrderRowId.Value;
                ProductTransactionRow productTransactionRow = await TransformationHelpers.AddProductTransactionRow(multiBomComponent.Bom.ProductId, productionOrderRowId, productTransactionId, dbContext);
                // Tags the row with the assembled pallet's SSCC so
                // _deleteMultiBomAssemblerProductTransactionRows can find it.
                productTransactionRow.Description3 = pallet.Sscc;
                // A remaining need is covered by splitting the first larger pallet. In the
                // example, 50 is split into 30 and 20, and the first part joins the pallets to
                // download.
                if (necessaryQuantity > 0 && availablePallets.Any(x => x.Quantity > necessaryQuantity))
                {
                    var availablePallet = availablePallets.First(x => x.Quantity > necessaryQuantity);
                    List<ProductTransactionRowPallet> productTransactionRowPallets = await ProductTransactionsHelpers.SplitAsync(new ProductTransactionRowPallet()
                    {
                        Pallet = availablePallet,
                        ProductTransactionRowId = productTransactionRow.Id
                    }, productTransactionRow, new List<decimal>()
                    {
                        necessaryQuantity, availablePallet.Quantity - necessaryQuantity
                    }, dbContext);
                    // The split source is marked downloaded onto this row and saved. Its children
                    // without an SSCC then get one built from their new Ids and are saved again.
                    availablePallet.HasBeenDownloaded = true;
                    availablePallet.OutboundProductTransactionRowId = productTransactionRow.Id;
                    await dbContext.SaveChangesAsync();
                    foreach (var bom in availablePallet.ChildrenPallets.Where(x => !x.IsDeleted && x.Sscc == string.Empty))
                    {
                        bom.Sscc = bom.Barcode = Utility.BuildSscc(bom.Id);
                    }

                    await dbContext.SaveChangesAsync();
                    availablePallets.Remove(availablePallet);
                    var p = productTransactionRowPallets.First().Pallet;
                    toDownloadPallets.Add(p);
                }

                // Each chosen pallet is attached with isLoad false and saved one by one, followed
                // by a final save.
                foreach (var palletToAdd in toDownloadPallets)
                {
                    await _addToProductTransactionRow(productTransactionRow, palletToAdd, dbContext, false);
                }

                await dbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Adds the product transaction row
        /// </summary>
        /// <param name="productTransactionRow">The product transaction row.</param>
        /// <param name="pallet">The pallet being downloaded.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="isLoad">True if the pallet is for loading transaction.</param>
        /// <returns>The result.</returns>
        private static async Task<bool> _addToProductTransactionRow(ProductTransactionRow productTransactionRow, Pallet pallet, ErpDatabaseContainer dbContext, bool isLoad = true)
        {
            // isLoad defaults to true for production and update. Consumption and component feeding
            // pass false.
            pallet.AddToTransformation(productTransactionRow, dbContext, isLoad);
            // Success means SaveChanges wrote the pallet and its movement.
            return await dbContext.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// Removes the pallet from the transaction row.
        /// </summary>
        /// <param name="productTransactionRow">The product transaction row.</param>
        /// <param name="pallet">The pallet.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="isLoad">True is the pallet load transaction.</param>
        /// <param name="managePallet">True if the pallet should be managed.</param>
        /// <returns>The result.</returns>
        private static async Task<bool> _removeFromProductTransactionRow(ProductTransactionRow productTransactionRow, Pallet pallet, ErpDatabaseContainer dbContext, bool isLoad = true, bool managePallet = true)
        {
            // Every caller relies on this immediate save. Zero written entries reports failure.
            pallet.RemoveFromTransformation(productTransactionRow, dbContext, isLoad, managePallet);
            return await dbContext.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// Opens the sales order row.
        /// </summary>
        /// <param name="productionOrderRowId">The production order row id.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns>The result.</returns>
        public static async Task<bool> OpenSalesOrderRow(int productionOrderRowId, ErpDatabaseContainer dbContext)
        {
            // Starts at 1, so a disabled setting, a zero order row id, or a missing or already
            // open sales row counts as success.
            int result = 1;
            bool activationOverDelivery = AppSettings.GetValue<bool>("Advanced.Serialization.VelbeNor.Interfaces.DrOutput.PalletStatus.ShouldReOpenSalesOrderRowIfProductionOccurs");
            if (activationOverDelivery && !MathExtensions.IsNullOrZero(productionOrderRowId))
            {
                var productionOrderRow = await dbContext.ProductionOrderRows.Where(x => x.Id == productionOrderRowId).FirstOrDefaultAsync();
                // The sales order row is matched by using the production order id as sales order
                // id and the same row number. Only rows of a locked, non-deleted order qualify.
                var salesOrderRow = await dbContext.SalesOrderRows.Where(x => x.SalesOrderId == productionOrderRow.ProductionOrderId && x.RowNumber == productionOrderRow.RowNumber && x.Order.IsLocked && !x.IsDeleted).FirstOrDefaultAsync();
                if (salesOrderRow != null && salesOrderRow.IsClosed)
                {
                    salesOrderRow.IsClosed = false;
                    // Reopening saves at once. The method returns true only if exactly one entry
                    // was written.
                    result = await dbContext.SaveChangesAsync();
                }
            }

            return result == 1;
        }
    }
}
