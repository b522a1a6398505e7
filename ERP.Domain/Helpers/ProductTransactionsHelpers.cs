using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    public static class ProductTransactionsHelpers
    {
        /// <summary>True when the pallet moved again after the given movement (its inbound one): a live movement of the
        /// pallet recorded after it. False for no movement.</summary>
        public static async Task<bool> HasLaterMovementsAsync(ErpDatabaseContainer dbContext, ProductTransactionRowPallet productTransactionRowPallet) {
            if (productTransactionRowPallet == null) return false;
            int palletId = productTransactionRowPallet.PalletId ?? 0;
            int id = productTransactionRowPallet.Id;
            return await dbContext.ProductTransactionRowPallets
                .AnyAsync(x => x.PalletId == palletId && x.Id > id && !x.IsDeleted && !x.ProductTransactionRow.IsDeleted);
        }

        /// <summary>As HasLaterMovementsAsync, not counting the transfers that brought the pallet into the deposit
        /// (depositId) where it now stands, as a quality deposit.</summary>
        public static async Task<bool> HasPalletStatusLaterMovementsAsync(ErpDatabaseContainer dbContext, ProductTransactionRowPallet productTransactionRowPallet, int depositId) {
            if (productTransactionRowPallet == null) return false;
            int palletId = productTransactionRowPallet.PalletId ?? 0;
            int id = productTransactionRowPallet.Id;
            return await dbContext.ProductTransactionRowPallets
                .AnyAsync(x => x.PalletId == palletId && x.Id > id && !x.IsDeleted && !x.ProductTransactionRow.IsDeleted
                    && !(x.ProductTransactionRow.ProductTransaction.HolderDepositId == depositId));
        }

        /// <summary>
        /// Splits the pallet of a movement into new pallets of the given quantities, children of it (FatherPalletId)
        /// with an empty SSCC until they have an id, that come in on the row. Returns their movements on the row, in the
        /// order of the quantities; the row's quantity does not change. The caller saves.
        /// </summary>
        public static async Task<List<ProductTransactionRowPallet>> SplitAsync(ProductTransactionRowPallet productTransactionRowPallet, ProductTransactionRow productTransactionRow, List<decimal> quantities, ErpDatabaseContainer dbContext) {
            Pallet source = productTransactionRowPallet.Pallet ?? await dbContext.Pallets.FirstAsync(x => x.Id == productTransactionRowPallet.PalletId);
            var movements = new List<ProductTransactionRowPallet>();
            foreach (decimal quantity in quantities) {
                var child = new Pallet {
                    Sscc = string.Empty,
                    Barcode = string.Empty,
                    ProductId = source.ProductId,
                    ProductionOrderRowId = source.ProductionOrderRowId,
                    DepositLocationId = source.DepositLocationId,
                    CertificationId = source.CertificationId,
                    ExternalReference = source.ExternalReference,
                    ProductionDateTime = source.ProductionDateTime,
                    Quantity = quantity,
                    InboundProductTransactionRow = productTransactionRow
                };
                source.ChildrenPallets.Add(child);
                var movement = new ProductTransactionRowPallet {
                    Pallet = child,
                    ProductTransactionRow = productTransactionRow,
                    Quantity = quantity
                };
                dbContext.ProductTransactionRowPallets.Add(movement);
                movements.Add(movement);
            }

            return movements;
        }

        /// <summary>Clears the dust off a row's quantities: rounds them to the decimals of the product's group.</summary>
        public static async Task DustCleanerAsync(this ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext) {
            int productId = productTransactionRow.ProductId;
            int? decimals = await dbContext.Products.Where(x => x.Id == productId).Select(x => (int?)x.ProductGroup.DecimalsNumber).FirstOrDefaultAsync();
            if (!decimals.HasValue) return;
            productTransactionRow.MainQuantity = Math.Round(productTransactionRow.MainQuantity, decimals.Value, MidpointRounding.AwayFromZero);
            productTransactionRow.AlternativeQuantity = Math.Round(productTransactionRow.AlternativeQuantity, decimals.Value, MidpointRounding.AwayFromZero);
        }
    }
}
