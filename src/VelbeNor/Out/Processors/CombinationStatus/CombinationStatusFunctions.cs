/*
 * Applies a corrugator combination status report to the ERP database. Schedule and Produce both
 * upsert one combination status record per production order row and run, keyed by the run
 * reference that _getRunId derives. Produce then books the output into a daily product transaction
 * for the machine. Paper-roll products whose product group has IsUdcHandled set also get a single
 * pallet per run, and all other products only get a row quantity. Unschedule removes every record
 * of a run. One caller-supplied context carries all of this, and each step saves before the next
 * one reads what it wrote.
 */
using ERP.Domain.Utilities.MathExtensions;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.VelbeNor.Out.Classes;
using CyroNor.VelbeNor.Out.Classes.enums;
using ERP.Database;
using Quality = ERP.Database.Quality;
using ERP.Domain.Helpers;
using System.Collections.Generic;
using ERP.Domain.ComboBoxItems;
using ERP.Domain.Extensions;
using ERP.Domain.Components;
using System.Data.SqlClient;
using System.Data;

namespace CyroNor.VelbeNor.Out.Processors.CombinationStatus
{
    public static class CombinationStatusFunctions
    {
        /// <summary>
        /// The id is read from settings on every access, not cached. _getProductTransaction uses it
        /// to pick a machine's post-machine deposit location.
        /// </summary>
        public static int PostMachineDepositLocationTypeId => AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositLocationTypes:PostMachine");

        /// <summary>
        /// This is a plain cast with no range check, so a status number that the enum does not
        /// define comes back as an undefined enum value.
        /// </summary>
        public static CombinationStatusStatus GetStatus(DRDataTransferOutCombinationStatus combinationStatus)
        {
            return (CombinationStatusStatus)combinationStatus.Status;
        }

        public static async Task<bool> Unschedule(string fileName, DRDataTransferOutCombinationStatus combinationStatus,
            ErpDatabaseContainer dbContext)
        {
            // The context flag is cleared only around this removal and saving, and is set back
            // after SaveChangesAsync. If the save throws, the flag stays cleared on this context.
            dbContext.ShouldSoftDelete = false;
            var runId = _getRunId(combinationStatus.RunID);
            // This matches on the run reference alone, so the records of every production order
            // row in the run are removed together.
            var orderRows = await dbContext.ProductionOrderRowRoutingCombinationStatus.Where(x => x.VelbeNorRunReference == runId).ToListAsync();
            if (orderRows.Any())
            {
                dbContext.ProductionOrderRowRoutingCombinationStatus.RemoveRange(orderRows);
            }

            var changes = await dbContext.SaveChangesAsync();
            dbContext.ShouldSoftDelete = true;

            // Success here means SaveChangesAsync did not return -1, so a run with no records
            // still reports true.
            return changes != -1;
        }

        /// <summary>
        /// Only the combination status record is written, with no product transaction. The result
        /// is false only when _produceOrSchedule returns null.
        /// </summary>
        public static async Task<bool> Schedule(int productionOrderRowId, string fileName,
            DRDataTransferOutCombinationStatusCombinationOrderStatus orderStatus,
            DRDataTransferOutCombinationStatus combinationStatus,
            ErpDatabaseContainer dbContext)
        {
            var productionOrderRowRoutingCombinationStatus =
                await _produceOrSchedule(productionOrderRowId, fileName, orderStatus, combinationStatus, dbContext);

            if (productionOrderRowRoutingCombinationStatus is not null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The record is saved first and then handed to _createProductTransaction. If the
        /// transaction step returns false, the saved record stays in place and Produce still
        /// returns false.
        /// </summary>
        public static async Task<bool> Produce(int productionOrderRowId, string fileName,
            DRDataTransferOutCombinationStatusCombinationOrderStatus orderStatus,
            DRDataTransferOutCombinationStatus combinationStatus,
            ErpDatabaseContainer dbContext)
        {
            var productionOrderRowRoutingCombinationStatus =
                await _produceOrSchedule(productionOrderRowId, fileName, orderStatus, combinationStatus, dbContext);

            if (productionOrderRowRoutingCombinationStatus is not null)
            {
                if (await _createProductTransaction(productionOrderRowRoutingCombinationStatus, dbContext))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Records are keyed by order row and run reference, so a repeated report for the same run
        /// overwrites the earlier values instead of adding a second record. The method returns null
        /// only when SaveChangesAsync returns -1.
        /// </summary>
        private static async Task<ProductionOrderRowRoutingCombinationStatus> _produceOrSchedule(int productionOrderRowId, string fileName,
            DRDataTransferOutCombinationStatusCombinationOrderStatus orderStatus,
            DRDataTransferOutCombinationStatus combinationStatus,
            ErpDatabaseContainer dbContext)
        {
            int runId = _getRunId(combinationStatus.RunID);
            var entity = await dbContext.ProductionOrderRowRoutingCombinationStatus.Where(x =>
                x.ProductionOrderRowId == productionOrderRowId && x.VelbeNorRunReference == runId).FirstOrDefaultAsync();
            if (entity == null)
            {
                entity = new ProductionOrderRowRoutingCombinationStatus()
                {
                    ProductionOrderRowId = productionOrderRowId
                };

                dbContext.ProductionOrderRowRoutingCombinationStatus.Add(entity);
            }

            // Fields are filled before the single save, so new and existing entities get the same
            // values.
            await _populateCombinationStatus(orderStatus, combinationStatus, entity, fileName, dbContext);
            var changes = await dbContext.SaveChangesAsync();

            return changes == -1 ? null : entity;
        }

        private static async Task _populateCombinationStatus(DRDataTransferOutCombinationStatusCombinationOrderStatus orderStatus, DRDataTransferOutCombinationStatus combinationStatus,
            ProductionOrderRowRoutingCombinationStatus entity, string fileName, ErpDatabaseContainer dbContext)
        {
            // _getQuality never returns null. Without a paper composition it returns an empty
            // Quality, and the entity then gets flute definition 0 and null paper ids.
            var quality = await _getQuality(combinationStatus, dbContext);

            // A machine code with no active match stores MachineId 0. Every later lookup in this
            // file filters on MachineId, so such a record finds no machine materials or deposit
            // location.
            entity.MachineId =
                await dbContext.Machines.Where(x => x.Code == combinationStatus.MachineCode && x.IsDeleted == false)
                    .Select(x => x.Id).FirstOrDefaultAsync();
            entity.TimeStamp = combinationStatus.TimeStamp;
            entity.FileName = fileName;
            entity.Sequence = 0;
            // These are explicit casts from the report's numeric values into the entity's int and
            // decimal fields.
            entity.ProgramNumber = (int)combinationStatus.ProgramNumber;
            // This is the same scaled value that Schedule, Produce and Unschedule look records up
            // by, for example RunID 42 stored as 4200.
            entity.VelbeNorRunReference = _getRunId(combinationStatus.RunID);
            entity.RunNumber = (int)combinationStatus.RunNumber;
            entity.BoardGrade = combinationStatus.BoardGrade;
            entity.RollSize = (int)combinationStatus.Rollsize;
            entity.MetersScheduled = (decimal)combinationStatus.MetersScheduled;
            entity.MetersProduced = (decimal)combinationStatus.MetersProduced;
            if (quality != null)
            {
                entity.FluteDefinitionId = quality.FluteId ?? 0;
                entity.OuterlinerId = quality.OuterlinerId;
                entity.Flute1Id = quality.Flute1Id;
                entity.Innerliner1Id = quality.Innerliner1Id;
                entity.Flute2Id = quality.Flute2Id;
                entity.Innerliner2Id = quality.Innerliner2Id;
                entity.Flute3Id = quality.Flute3Id;
                entity.Innerliner3Id = quality.Innerliner3Id;
            }
            entity.SheetWidth = (int)orderStatus.SheetWidth;
            entity.SheetLength = (int)orderStatus.SheetLength;
            entity.Outs = (int)orderStatus.Outs;
            // Unlike the casts above, Convert.ToInt32 throws on overflow, and a fractional source
            // value is rounded to the nearest integer (ties to even) instead of truncated.
            entity.SheetsScheduled = Convert.ToInt32(orderStatus.SheetsScheduled);
            entity.SheetsProduced = Convert.ToInt32(orderStatus.SheetsProduced);
            entity.SheetsWaste = Convert.ToInt32(orderStatus.SheetsWaste);
        }

        private static async Task<Quality> _getQuality(DRDataTransferOutCombinationStatus combinationStatus,
            ErpDatabaseContainer dbContext)
        {
            // An empty Quality is returned, not null, so the caller's null check never skips the
            // assignments.
            var quality = new Quality();
            if (combinationStatus.PaperComposition == null)
            {
                return quality;
            }

            // This query runs synchronously with FirstOrDefault, and an unknown or deleted flute
            // code gives 0.
            quality.FluteId =
                dbContext.FluteDefinitions
                    .Where(x => x.Code == combinationStatus.PaperComposition.FluteType.Trim() && x.IsDeleted == false)
                    .Select(x => x.Id).FirstOrDefault();
            quality.OuterlinerId = await _getPaperType(combinationStatus.PaperComposition.OuterLiner, dbContext);
            quality.Flute1Id = await _getPaperType(combinationStatus.PaperComposition.Flute1, dbContext);
            quality.Innerliner1Id = await _getPaperType(combinationStatus.PaperComposition.InnerLiner1, dbContext);
            quality.Flute2Id = await _getPaperType(combinationStatus.PaperComposition.Flute2, dbContext);
            quality.Innerliner2Id = await _getPaperType(combinationStatus.PaperComposition.InnerLiner2, dbContext);
            quality.Flute3Id = await _getPaperType(combinationStatus.PaperComposition.Flute3, dbContext);
            quality.Innerliner3Id = await _getPaperType(combinationStatus.PaperComposition.InnerLiner3, dbContext);
            return quality;
        }

        /// <summary>
        /// A null, blank or unmatched code gives null, never 0. The code is trimmed first, so
        /// surrounding spaces in the report do not block a match.
        /// </summary>
        private static async Task<int?> _getPaperType(string paperCode, ErpDatabaseContainer dbContext)
        {
            string trimmedPaperCode = paperCode?.Trim();
            if (!string.IsNullOrEmpty(trimmedPaperCode))
            {
                var paperTypeId = await dbContext.PaperTypes.Where(x => x.Code == trimmedPaperCode && x.IsDeleted == false)
                .AsNoTracking().Select(x => x.Id).FirstOrDefaultAsync();
                // The projected id is 0 when no paper type matches, and that 0 is turned into null
                // here.
                if (!paperTypeId.IsNullOrZero())
                {
                    return paperTypeId;
                }
            }
            return null;
        }

        /// <summary>
        /// The movement-treatment id is read from settings on every access. Both transaction paths
        /// use it to check that the machine outputs the material under combination status
        /// treatment.
        /// </summary>
        static int _combinationStatusId => AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineMaterialsMovementTreatments:CombinationStatus");

        /// <summary>
        /// The order row's finished product is looked up first, and FirstAsync throws if the row
        /// does not exist. A BOM component product on a routing is then searched in three widening
        /// steps: the record's machine, then its machine group, then the configured corrugator
        /// group. If none is found the method returns false. Otherwise the found product decides
        /// between the pallet path and the sheet path.
        /// </summary>
        private static async Task<bool> _createProductTransaction(ProductionOrderRowRoutingCombinationStatus combinationStatus,
            ErpDatabaseContainer dbContext)
        {
            var finishedProductId =
                await dbContext.ProductionOrderRows.Where(x => x.Id == combinationStatus.ProductionOrderRowId).Select(x => x.ProductId)
                    .FirstAsync();

            var productId =
                await dbContext.BomComponents
                    .Where(x =>
                        !(x.IsDeleted)
                        && x.BomRoutingId != null
                        && x.Bom.ProductId == finishedProductId
                        && x.BomRouting.MachineId == combinationStatus.MachineId
                    )
                    .Select(x => x.ProductId.Value).FirstOrDefaultAsync();

            // A result of 0 means no component matched on the exact machine, so the search widens
            // to any machine in the same group.
            if (productId == 0)
            {
                var machineGroupId = await dbContext.Machines
                    .Where(x => x.Id == combinationStatus.MachineId)
                    .Select(x => x.MachineGroupId).FirstOrDefaultAsync();

                productId = 
                    await dbContext.BomComponents
                        .Where(x => 
                            !(x.IsDeleted)
                            && x.BomRoutingId != null
                            && x.Bom.ProductId == finishedProductId
                            && x.BomRouting.Machine.MachineGroupId == machineGroupId)
                        .Select(x => x.ProductId.Value).FirstOrDefaultAsync();
            }

            // This is the last fallback, to the corrugator machine group from settings, for
            // machines whose own group has no matching routing.
            if (productId == 0)
            {
                var machineGroupId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");

                productId =
                    await dbContext.BomComponents
                        .Where(x =>
                            !(x.IsDeleted)
                            && x.BomRoutingId != null
                            && x.Bom.ProductId == finishedProductId
                            && x.BomRouting.Machine.MachineGroupId == machineGroupId)
                        .Select(x => x.ProductId.Value).FirstOrDefaultAsync();
            }

            if (productId == 0)
            {
                return false;
            }

            // These are the product types treated as paper rolls.
            var productTypePaperRolls = new List<int>()
            {
                ProductGroupProductTypes.PaperRoll,
                ProductGroupProductTypes.CutPaperRoll,
                ProductGroupProductTypes.PrintedPaperRoll
            };

            // The pallet path is taken only when the product is of a paper-roll type and its group
            // has IsUdcHandled set. DefaultIfEmpty(false) makes a product of any other type fall
            // to the sheet path instead of throwing.
            return await dbContext.Products.Where(x =>
                x.Id == productId
                && productTypePaperRolls.Contains(x.ProductGroup.Material.ProductTypeId)).Select(x => x.ProductGroup.IsUdcHandled)
                    .DefaultIfEmpty(false).FirstOrDefaultAsync()
                        ? await _createPaperRollProductTransaction(productId, combinationStatus, dbContext)
                        : await _createSheetsProductTransaction(productId, combinationStatus, dbContext);
        }

        /// <summary>
        /// The quantity is a weight derived from meters produced, and each run keeps a single
        /// pallet linked to its transaction row. A first report creates the pallet, and later
        /// reports overwrite its quantity.
        /// </summary>
        private static async Task<bool> _createPaperRollProductTransaction(int productId, ProductionOrderRowRoutingCombinationStatus combinationStatus,
            ErpDatabaseContainer dbContext)
        {
            var product =
                await dbContext.Products.Include("ProductGroup.Material")
                    .Where(x => x.Id == productId)
                    .FirstOrDefaultAsync();

            // A machine that is not set up to output this material with combination status
            // treatment is not an error. The method returns true and books nothing.
            if (
                !await dbContext.MachinesMaterials
                    .Where(x =>
                        x.MachineId == combinationStatus.MachineId
                        && x.MaterialId == product.ProductGroup.MaterialId
                        && x.MovementTreatmentId == _combinationStatusId
                        && !x.IsInputMaterial
                        && !x.IsDeleted
                    )
                    .AsNoTracking()
                    .AnyAsync()
            )
            {
                return true;
            }

            // The row's quantity is passed as 0 here and on creation, and the real weight is
            // written to it only on the existing-pallet path below.
            var productTransactionRow = await _getExistentTransactionRow(product, combinationStatus, 0, dbContext);

            if (productTransactionRow == null)
            {
                var productTransaction = await _getProductTransaction(combinationStatus, dbContext);
                if (productTransaction == null)
                {
                    return false;
                }

                productTransactionRow = await _getProductTransactionRow(productTransaction, product, combinationStatus, 0, dbContext);
            }

            if (productTransactionRow == null)
            {
                return false;
            }

            // The weight comes from the meters produced that were stored on the record, not from
            // sheet counts.
            decimal quantity = PalletExtensions.GetWeightFromLinearMeters(productId, combinationStatus.MetersProduced);
            // A later report of the same run carries the run's whole weight, so the pallet the run
            // already made takes it, instead of a new pallet on top of it.
            var runPallet = await dbContext.Pallets.Where(x => x.InboundProductTransactionRowId == productTransactionRow.Id && !x.IsDeleted).FirstOrDefaultAsync();
            if (runPallet != null)
            {
                // The quantity is replaced, not added, on the pallet, on its links to this row and
                // on the row itself.
                runPallet.Quantity = quantity;
                (await dbContext.ProductTransactionRowPallets.Where(x => x.PalletId == runPallet.Id && x.ProductTransactionRowId == productTransactionRow.Id && !x.IsDeleted).ToListAsync()).ForEach(x => x.Quantity = quantity);
                productTransactionRow.MainQuantity = quantity;
                await dbContext.SaveChangesAsync();
                return true;
            }

            // The pallet goes to the default inbound location of the transaction's deposit. The
            // lookup gives 0 when that location is missing or deleted.
            int depositLocationId = await _getDepositLocation(productTransactionRow.ProductTransaction.DepositId, dbContext);
            var newPallet = new Pallet()
            {
                Sscc = string.Empty,
                Barcode = string.Empty,
                ProductId = productId,
                ProductionOrderRowId = combinationStatus.ProductionOrderRowId,
                CertificationId = productTransactionRow.CertificationId,
                DepositLocationId = depositLocationId,
                Quantity = quantity,
                HasBeenPrinted = false,
                HasBeenDownloaded = false,
                IsDeleted = false,
                InboundProductTransactionRowId = productTransactionRow.Id,
                Sequence = 0,
                ProductionDateTime = _parseDateTime(combinationStatus.TimeStamp)
            };

            // The pallet is saved before its SSCC is built, because Utility.BuildSscc takes the
            // database-assigned pallet Id. Between the two saves, Sscc and Barcode are empty
            // strings.
            PalletExtensions.AddToTransformation(newPallet, productTransactionRow, dbContext, true);
            await dbContext.SaveChangesAsync();
            var code = Utility.BuildSscc(newPallet.Id, false);
            newPallet.Sscc = code;
            newPallet.Barcode = code;
            await dbContext.SaveChangesAsync();

            return true;
        }

        private static async Task<int> _getDepositLocation(int depositId, ErpDatabaseContainer dbContext)
        {
            var deposit = await dbContext.Deposits
                .Where(x => x.Id == depositId && !x.IsDeleted)
                .FirstOrDefaultAsync();

            return await dbContext.DepositLocations
                 .Where(x => x.Id == deposit.DefaultInboundLocationId && !x.IsDeleted)
                 .Select(x => x.Id)
                 .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Restituisce la data o null se è il valore di default
        /// </summary>
        private static DateTime? _parseDateTime(DateTime dateTime)
        {
            return dateTime == DateTime.MinValue
                        ? (DateTime?)null
                        : dateTime;
        }

        /// <summary>
        /// Sheet products get no pallet, and the row quantity is good sheets, meaning produced
        /// minus waste. For example, 1,000 produced and 30 waste gives 970. A later report of the
        /// same run overwrites that number in the existing row.
        /// </summary>
        private static async Task<bool> _createSheetsProductTransaction(int productId, ProductionOrderRowRoutingCombinationStatus combinationStatus,
            ErpDatabaseContainer dbContext)
        {
            var product =
                await dbContext.Products.Include("ProductGroup.Material").Where(x => x.Id == productId)
                    .FirstOrDefaultAsync();

            // As on the paper-roll path, a machine not configured for this output material returns
            // true with nothing booked.
            if (
                !await dbContext.MachinesMaterials.AsNoTracking()
                    .Where(x =>
                        x.MachineId == combinationStatus.MachineId
                        && x.MaterialId == product.ProductGroup.MaterialId
                        && x.MovementTreatmentId == _combinationStatusId
                        && !x.IsInputMaterial
                        && !x.IsDeleted
                    )
                    .AnyAsync()
            )
            {
                return true;
            }

            var productTransactionRow = await _getExistentTransactionRow(product, combinationStatus, combinationStatus.SheetsProduced - combinationStatus.SheetsWaste, dbContext);
            if (productTransactionRow == null)
            {
                var productTransaction = await _getProductTransaction(combinationStatus, dbContext);
                if (productTransaction == null)
                {
                    return false;
                }

                // The created row is not checked, and the result is true once a transaction was
                // found or created.
                await _getProductTransactionRow(productTransaction, product, combinationStatus, combinationStatus.SheetsProduced - combinationStatus.SheetsWaste, dbContext);
            }

            return true;
        }

        /// <summary>
        /// With depositId null or 0, as every call here leaves it, the deposit comes from the first
        /// active post-machine location of the record's machine. If there is no such location, the
        /// method returns null and the caller reports false.
        /// </summary>
        private static async Task<ProductTransaction> _getProductTransaction(ProductionOrderRowRoutingCombinationStatus combinationStatus,
            ErpDatabaseContainer dbContext, int? depositId = 0)
        {
            int transactionTypeId = await TransformationHelpers.GetTransactionTypeId(dbContext);

            if (depositId.IsNullOrZero())
            {
                if (depositId.IsNullOrZero())
                {
                    var locationTypeId = PostMachineDepositLocationTypeId;
                    depositId = dbContext.DepositLocations
                            .Where(x => x.MachineId == combinationStatus.MachineId && x.LocationTypeId == locationTypeId && !x.IsDeleted)
                            .FirstOrDefault()?.DepositId ?? 0;
                }

                if (depositId.IsNullOrZero())
                {
                    return null;
                }
            }

            // The document date is the report's timestamp cut to its day. All reports of one day,
            // machine, transaction type and deposit therefore share one transaction.
            var date = new DateTime(combinationStatus.TimeStamp.Year, combinationStatus.TimeStamp.Month, combinationStatus.TimeStamp.Day);

            // The existing transaction is loaded with its rows included, because
            // _getProductTransactionRow numbers a new row from that collection.
            if (await dbContext.ProductTransactions.AnyAsync(x =>
                    x.DocumentDate == date && x.MachineId == combinationStatus.MachineId &&
                    x.TransactionTypeId == transactionTypeId
                    && x.DepositId == depositId && x.IsDeleted == false))
            {
                return await dbContext.ProductTransactions.Include("ProductTransactionRows").Where(x =>
                    x.DocumentDate == date && x.MachineId == combinationStatus.MachineId &&
                    x.TransactionTypeId == transactionTypeId
                    && x.DepositId == depositId && x.IsDeleted == false).FirstAsync();
            }

            var entity = new ProductTransaction()
            {
                TransactionTypeId =
                     transactionTypeId,
                DocumentDate = date,
                DepositId = depositId ?? 0,
                MachineId = combinationStatus.MachineId
            };
            // The document number is computed before the entity is added and saved. The save gives
            // the transaction its Id before any row refers to it.
            entity.DocumentNumber = await TransformationHelpers.GetDocumentNumber(entity);

            dbContext.ProductTransactions.Add(entity);
            await dbContext.SaveChangesAsync();

            return entity;
        }

        /// <summary>
        /// RowNumber continues after the rows that are not pallet movements, so three such rows
        /// give the new row number 4. ExternalEventId stores the run reference, which lets
        /// _getExistentTransactionRow find this row on later reports of the same run.
        /// </summary>
        private static async Task<ProductTransactionRow> _getProductTransactionRow(ProductTransaction productTransaction,
            Product product, ProductionOrderRowRoutingCombinationStatus combinationStatus, decimal quantity, ErpDatabaseContainer dbContext)
        {
            var productTransactionRow = new ProductTransactionRow
            {
                ProductTransaction = productTransaction,
                RowNumber = productTransaction.ProductTransactionRows.Where(x => !x.IsPalletMovement).Count() + 1,
                ProductId = product.Id,
                Description1 = product.Description1,
                Description2 = product.Description2,
                Description3 = product.Description3,
                Dimension1 = product.Dimension1 ?? 0,
                Dimension2 = product.Dimension2 ?? 0,
                Dimension3 = product.Dimension3 ?? 0,
                MainMeasureUnitId = product.MainMeasureUnitId,
                AlternativeMeasureUnitId = product.AlternativeMeasureUnitId,
                MainQuantity = quantity,
                Grammage = product.Grammage,
                ProductCategoryId = product.ProductCategoryId,
                ConaiId = product.ConaiId,
                ProductionOrderRowId = combinationStatus.ProductionOrderRowId,
                ExternalEventId = combinationStatus.VelbeNorRunReference,
                CreationDate = DateTime.Now,
            };

            // The alternative quantity is converted from the main quantity using the product's
            // dimensions and grammage, and is then rounded to the product group's decimal places.
            MeasureUnitsHelpers.TryConvert(product.Id, product.MainMeasureUnitId,
                product.AlternativeMeasureUnitId, productTransactionRow.Dimension1,
                productTransactionRow.Dimension2, product.Grammage ?? 0, quantity,
                out decimal alternativeQuantity);
            productTransactionRow.AlternativeQuantity = Math.Round(alternativeQuantity, product.ProductGroup.DecimalsNumber);

            productTransaction.ProductTransactionRows.Add(productTransactionRow);
            // The row is saved at once so it has an Id for the pallet link that the paper-roll
            // path sets.
            await dbContext.SaveChangesAsync();

            return productTransactionRow;
        }

        // istanzo un metodo con il parametro quantity
        private static async Task<ProductTransactionRow> _getExistentTransactionRow(Product product,
            ProductionOrderRowRoutingCombinationStatus combinationStatus, decimal quantity, ErpDatabaseContainer dbContext)
        {
            // A row belongs to the same run when order row, run reference and product all match.
            // The transaction is included because the paper-roll path reads its DepositId.
            var productTransactionRow = await dbContext.ProductTransactionRows.Where(x =>
                x.ProductionOrderRowId == combinationStatus.ProductionOrderRowId
                && x.ExternalEventId == combinationStatus.VelbeNorRunReference && x.ProductId == product.Id
                && x.IsDeleted == false).Include("ProductTransaction").FirstOrDefaultAsync();

            if (productTransactionRow == null)
            {
                return null;
            }

            // The quantity overwrites the old value rather than adding to it, so each report
            // carries the full running total. Both unit quantities are recomputed and saved.
            productTransactionRow.MainQuantity = quantity;
            MeasureUnitsHelpers.TryConvert(product.Id, product.MainMeasureUnitId,
                product.AlternativeMeasureUnitId, productTransactionRow.Dimension1,
                productTransactionRow.Dimension2, product.Grammage ?? 0, quantity,
                out decimal alternativeQuantity);
            productTransactionRow.AlternativeQuantity = Math.Round(alternativeQuantity, product.ProductGroup.DecimalsNumber);
            await dbContext.SaveChangesAsync();
            return productTransactionRow;
        }

        /// <summary>
        /// For example, RunID 42 gives reference 4200. Convert.ToInt32 throws for ids above
        /// Int32.MaxValue, and ids above about 21.4 million no longer fit in an int once multiplied
        /// by 100.
        /// </summary>
        public static int _getRunId(ulong velbeNorRunId)
        {
            //legacy method - multiplied by 100 to unify with ERP numbering
            return Convert.ToInt32(velbeNorRunId) * 100;
        }
    }
}
