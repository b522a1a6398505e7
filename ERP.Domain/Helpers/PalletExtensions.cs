using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    /// <summary>Pallet movements: loads and unloads of transformations, transfers, locations. Every movement of a
    /// pallet on a row is a ProductTransactionRowPallet, and the row's quantity is the sum of what moved on it. The
    /// changes are left in the context for the caller to save.</summary>
    public static class PalletExtensions
    {
        /// <summary>
        /// Puts the pallet on a row: as its inbound row (isLoad: the pallet comes in, a new pallet joins the context)
        /// or as its outbound row (the pallet goes out and is downloaded). The row's quantity grows by the pallet's.
        /// Runs at once; the task is complete when it returns.
        /// </summary>
        public static Task AddToTransformation(this Pallet pallet, ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext, bool isLoad = true) {
            if (isLoad) {
                pallet.InboundProductTransactionRow = productTransactionRow;
            }
            else {
                pallet.OutboundProductTransactionRow = productTransactionRow;
                pallet.HasBeenDownloaded = true;
            }

            dbContext.ProductTransactionRowPallets.Add(new ProductTransactionRowPallet {
                Pallet = pallet,
                ProductTransactionRow = productTransactionRow,
                Quantity = pallet.Quantity
            });
            productTransactionRow.MainQuantity += pallet.Quantity;
            productTransactionRow.UpdatedAt = DateTime.Now;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes the pallet off a row: its movements there are deleted and the row's quantity drops by what they
        /// moved. managePallet also undoes what the row meant for the pallet: off its inbound row (isLoad) the pallet
        /// is deleted, off its outbound row it is back in stock. Runs at once; the task is complete when it returns.
        /// </summary>
        public static Task RemoveFromTransformation(this Pallet pallet, ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext, bool isLoad, bool managePallet) {
            int palletId = pallet.Id;
            int rowId = productTransactionRow.Id;
            dbContext.ProductTransactionRowPallets.Where(x => x.PalletId == palletId && x.ProductTransactionRowId == rowId && !x.IsDeleted).Load();
            var movements = dbContext.ProductTransactionRowPallets.Local
                .Where(x => !x.IsDeleted && (x.Pallet == pallet || x.PalletId == palletId) && (x.ProductTransactionRow == productTransactionRow || x.ProductTransactionRowId == rowId))
                .ToList();

            decimal quantity = movements.Any() ? movements.Sum(x => x.Quantity) : pallet.Quantity;
            movements.ForEach(x => x.IsDeleted = true);
            productTransactionRow.MainQuantity -= quantity;
            productTransactionRow.UpdatedAt = DateTime.Now;

            if (managePallet) {
                if (isLoad) {
                    pallet.IsDeleted = true;
                }
                else {
                    pallet.OutboundProductTransactionRow = null;
                    pallet.OutboundProductTransactionRowId = null;
                    pallet.HasBeenDownloaded = false;
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Transfers the pallet (its quantity times factor) from one deposit to another on the day's transfer document
        /// of the type (DepositId the deposit it leaves, HolderDepositId the one it reaches), and moves it to the
        /// destination's default inbound location, or its first location.
        /// </summary>
        public static async Task TransferTo(this Pallet pallet, int toDepositId, int fromDepositId, int factor, ErpDatabaseContainer dbContext, int transactionTypeId) {
            decimal quantity = pallet.Quantity * factor;
            DateTime day = DateTime.Today;
            DateTime nextDay = day.AddDays(1);
            ProductTransaction productTransaction = await dbContext.ProductTransactions
                .Where(x => !x.IsDeleted && x.TransactionTypeId == transactionTypeId && x.DepositId == fromDepositId && x.HolderDepositId == toDepositId
                    && x.MachineId == null && x.DocumentDate >= day && x.DocumentDate < nextDay)
                .OrderBy(x => x.Id)
                .FirstOrDefaultAsync();
            if (productTransaction == null) {
                productTransaction = new ProductTransaction {
                    TransactionTypeId = transactionTypeId,
                    DepositId = fromDepositId,
                    HolderDepositId = toDepositId,
                    DocumentDate = day
                };
                productTransaction.DocumentNumber = await productTransaction.GetDocumentNumber();
                dbContext.ProductTransactions.Add(productTransaction);
            }

            int? productionOrderRowId = pallet.ProductionOrderRowId;
            ProductTransactionRow row = productTransaction.ProductTransactionRows
                .FirstOrDefault(x => !x.IsDeleted && x.ProductId == pallet.ProductId && x.ProductionOrderRowId == productionOrderRowId);
            if (row == null) {
                Product product = await dbContext.Products.FirstAsync(x => x.Id == pallet.ProductId);
                int rowNumber = productTransaction.ProductTransactionRows.Count(x => !x.IsPalletMovement) + 1;
                row = TransformationHelpers.NewRow(productTransaction, product, productionOrderRowId, rowNumber);
                productTransaction.ProductTransactionRows.Add(row);
            }

            dbContext.ProductTransactionRowPallets.Add(new ProductTransactionRowPallet {
                Pallet = pallet,
                ProductTransactionRow = row,
                Quantity = quantity
            });
            row.MainQuantity += quantity;
            row.UpdatedAt = DateTime.Now;

            int? locationId = await dbContext.Deposits.Where(x => x.Id == toDepositId).Select(x => x.DefaultInboundLocationId).FirstOrDefaultAsync();
            if (locationId == null) {
                locationId = await dbContext.DepositLocations.Where(x => x.DepositId == toDepositId && !x.IsDeleted).OrderBy(x => x.Id).Select(x => (int?)x.Id).FirstOrDefaultAsync();
            }

            if (locationId != null) {
                pallet.DepositLocationId = locationId;
                pallet.DepositLocation = await dbContext.DepositLocations.FirstAsync(x => x.Id == locationId);
            }
        }

        /// <summary>Moves the pallet to another location (userId: who moves it, 0 for the system).</summary>
        public static void ChangeLocation(this Pallet pallet, int locationId, int userId) {
            pallet.DepositLocationId = locationId;
        }

        /// <summary>The weight (kilograms) of a length (meters) of a paper roll product: its width (Dimension1, in
        /// millimeters) times its grammage (grams per square meter). 0 for an unknown product.</summary>
        public static decimal GetWeightFromLinearMeters(int productId, decimal meters) {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                var product = dbContext.Products.Where(x => x.Id == productId).Select(x => new { x.Dimension1, x.Grammage }).FirstOrDefault();
                if (product == null) return 0;
                return meters * (product.Dimension1 ?? 0) / 1000m * (product.Grammage ?? 0) / 1000m;
            }
        }
    }
}
