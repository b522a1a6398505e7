using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.Utilities;

namespace ERP.Domain.Helpers
{
    /// <summary>The production and transformation transactions that plant reports and warehouse declarations write.</summary>
    public static class TransformationHelpers
    {
        /// <summary>The transaction type of what the corrugator produces (0 when the code names none).</summary>
        public static Task<int> GetTransactionTypeId(ErpDatabaseContainer dbContext) => _getTransactionTypeIdAsync(dbContext, DRUtils.CombinationStatusTransactionTypeCode);

        /// <summary>The next document number of the transaction's type in the year of its date: one more than the
        /// highest number already given (deleted documents included), "1" for the first.</summary>
        public static async Task<string> GetDocumentNumber(this ProductTransaction productTransaction) {
            int transactionTypeId = productTransaction.TransactionTypeId;
            var yearStart = new DateTime(productTransaction.DocumentDate.Year, 1, 1);
            var nextYearStart = yearStart.AddYears(1);
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                List<string> numbers = await dbContext.ProductTransactions
                    .Where(x => x.TransactionTypeId == transactionTypeId && x.DocumentDate >= yearStart && x.DocumentDate < nextYearStart)
                    .Select(x => x.DocumentNumber)
                    .ToListAsync();
                int last = numbers.Select(x => int.TryParse(x, out int number) ? number : 0).DefaultIfEmpty(0).Max();
                return (last + 1).ToString();
            }
        }

        /// <summary>The transaction type of what a machine puts out (isProductMachineOutput) or takes in, as the
        /// order status reports it (0 when the code names none).</summary>
        public static Task<int> GetOrderStatusTransactionTypeId(this ErpDatabaseContainer dbContext, bool isProductMachineOutput)
            => _getTransactionTypeIdAsync(dbContext, isProductMachineOutput ? DRUtils.OrderStatusOutputTransactionTypeCode : DRUtils.OrderStatusInputTransactionTypeCode);

        /// <summary>The transaction type of a pallet split off in quarantine (0 when the code names none).</summary>
        public static Task<int> GetSplitInQuarantineTransactionTypeId(ErpDatabaseContainer dbContext) => _getTransactionTypeIdAsync(dbContext, DRUtils.PalletStatusSplitInQuarantineTransactionTypeCode);

        /// <summary>
        /// Confirms a pallet produced as suspended: moves it from its suspended inbound row to a confirmed row (the given
        /// one, or the row of the day's confirmed document of the same type, machine and deposit) and saves. A pallet
        /// whose inbound row is not suspended stays where it is. setConfirmationDateTime also stamps the pallet's
        /// confirmation date. False when the pallet has no inbound row or the given row does not exist.
        /// </summary>
        public static async Task<bool> ConfirmPallet(Pallet pallet, ErpDatabaseContainer dbContext, bool setConfirmationDateTime = true, int? productTransactionRowId = null) {
            ProductTransactionRow inboundRow = pallet.InboundProductTransactionRow
                ?? await dbContext.ProductTransactionRows.FirstOrDefaultAsync(x => x.Id == pallet.InboundProductTransactionRowId);
            if (inboundRow == null) return false;

            if (inboundRow.IsSuspended) {
                ProductTransactionRow confirmedRow;
                if (productTransactionRowId.HasValue) {
                    confirmedRow = await dbContext.ProductTransactionRows.FirstOrDefaultAsync(x => x.Id == productTransactionRowId.Value && !x.IsDeleted);
                }
                else {
                    ProductTransaction inbound = inboundRow.ProductTransaction
                        ?? await dbContext.ProductTransactions.FirstAsync(x => x.Id == inboundRow.ProductTransactionId);
                    ProductTransaction confirmed = await GetProductTransaction(inbound.TransactionTypeId, inbound.MachineId ?? 0, inbound.DepositId, inbound.DocumentDate, pallet.ProductId, dbContext);
                    confirmedRow = await GetProductTransactionRow(confirmed.Id, pallet.ProductionOrderRowId ?? 0, pallet.ProductId, dbContext);
                }

                if (confirmedRow == null) return false;
                pallet.RemoveFromTransformation(inboundRow, dbContext, true, false);
                pallet.AddToTransformation(confirmedRow, dbContext, true);
            }

            if (setConfirmationDateTime) pallet.ConfirmationDateTime = DateTime.Now;
            await dbContext.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// The document of the day (date's day) of a type on a machine (0 for none) and deposit whose live rows are all
        /// suspended or all confirmed as isSuspended asks; when there is none, or createNew asks for a document of its
        /// own, a new one, saved so that it has its id. A document holds rows of any product.
        /// </summary>
        public static async Task<ProductTransaction> GetProductTransaction(int transactionTypeId, int machineId, int depositId, DateTime date, int productId, ErpDatabaseContainer dbContext, bool createNew = false, bool isSuspended = false) {
            int? machine = machineId == 0 ? (int?)null : machineId;
            DateTime day = date.Date;
            DateTime nextDay = day.AddDays(1);
            if (!createNew) {
                ProductTransaction existing = await dbContext.ProductTransactions
                    .Where(x => !x.IsDeleted && x.TransactionTypeId == transactionTypeId && x.MachineId == machine && x.DepositId == depositId
                        && x.DocumentDate >= day && x.DocumentDate < nextDay
                        && !x.ProductTransactionRows.Any(r => !r.IsDeleted && r.IsSuspended != isSuspended))
                    .OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();
                if (existing != null) return existing;
            }

            var productTransaction = new ProductTransaction {
                TransactionTypeId = transactionTypeId,
                MachineId = machine,
                DepositId = depositId,
                DocumentDate = day
            };
            productTransaction.DocumentNumber = await productTransaction.GetDocumentNumber();
            dbContext.ProductTransactions.Add(productTransaction);
            await dbContext.SaveChangesAsync();
            return productTransaction;
        }

        /// <summary>
        /// The live row of a document for a product and production order row (0 for none), suspended or not as
        /// isSuspended asks; when there is none, or createNew asks for a row of its own, a new empty row, saved so that
        /// it has its id. save also saves the context when the row already existed.
        /// </summary>
        public static async Task<ProductTransactionRow> GetProductTransactionRow(int productTransactionId, int productionOrderRowId, int productId, ErpDatabaseContainer dbContext, bool createNew = false, bool isSuspended = false, bool save = false) {
            int? productionOrderRow = productionOrderRowId == 0 ? (int?)null : productionOrderRowId;
            if (!createNew) {
                ProductTransactionRow existing = await dbContext.ProductTransactionRows
                    .Where(x => !x.IsDeleted && x.ProductTransactionId == productTransactionId && x.ProductId == productId
                        && x.ProductionOrderRowId == productionOrderRow && x.IsSuspended == isSuspended)
                    .OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();
                if (existing != null) {
                    if (save) await dbContext.SaveChangesAsync();
                    return existing;
                }
            }

            ProductTransactionRow row = await _addRowAsync(productTransactionId, productId, productionOrderRow, dbContext);
            row.IsSuspended = isSuspended;
            await dbContext.SaveChangesAsync();
            return row;
        }

        /// <summary>A new empty row of a product in a document, saved so that it has its id.</summary>
        public static async Task<ProductTransactionRow> AddProductTransactionRow(int productId, int productionOrderRowId, int productTransactionId, ErpDatabaseContainer dbContext) {
            ProductTransactionRow row = await _addRowAsync(productTransactionId, productId, productionOrderRowId == 0 ? (int?)null : productionOrderRowId, dbContext);
            await dbContext.SaveChangesAsync();
            return row;
        }

        private static async Task<ProductTransactionRow> _addRowAsync(int productTransactionId, int productId, int? productionOrderRowId, ErpDatabaseContainer dbContext) {
            ProductTransaction productTransaction = await dbContext.ProductTransactions.FirstAsync(x => x.Id == productTransactionId);
            Product product = await dbContext.Products.FirstAsync(x => x.Id == productId);
            int rowCount = await dbContext.ProductTransactionRows.CountAsync(x => x.ProductTransactionId == productTransactionId && !x.IsPalletMovement);
            ProductTransactionRow row = NewRow(productTransaction, product, productionOrderRowId, rowCount + 1);
            dbContext.ProductTransactionRows.Add(row);
            return row;
        }

        /// <summary>A new empty row of a product in a document (not added to any context), numbered rowNumber.</summary>
        internal static ProductTransactionRow NewRow(ProductTransaction productTransaction, Product product, int? productionOrderRowId, int rowNumber) {
            return new ProductTransactionRow {
                ProductTransaction = productTransaction,
                RowNumber = rowNumber,
                ProductId = product.Id,
                Description1 = product.Description1,
                Description2 = product.Description2,
                Description3 = product.Description3,
                Dimension1 = product.Dimension1 ?? 0,
                Dimension2 = product.Dimension2 ?? 0,
                Dimension3 = product.Dimension3,
                Grammage = product.Grammage,
                MainMeasureUnitId = product.MainMeasureUnitId,
                AlternativeMeasureUnitId = product.AlternativeMeasureUnitId,
                ProductCategoryId = product.ProductCategoryId,
                ConaiId = product.ConaiId,
                CertificationId = product.CertificationId,
                ProductionOrderRowId = productionOrderRowId,
                MachineId = productTransaction.MachineId,
                CreationDate = DateTime.Now,
                UpdatedAt = DateTime.Now
            };
        }

        private static async Task<int> _getTransactionTypeIdAsync(ErpDatabaseContainer dbContext, string code) {
            if (string.IsNullOrWhiteSpace(code)) return 0;
            return await dbContext.TransactionTypes.Where(x => x.Code == code && !x.IsDeleted).Select(x => x.Id).FirstOrDefaultAsync();
        }
    }
}
