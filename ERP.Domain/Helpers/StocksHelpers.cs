using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    /// <summary>Stock of a product in a deposit, from the rows of the live documents: a type that increases the
    /// inventory adds its rows to the document's deposit, one that decreases it takes them away, and a transfer's
    /// holder deposit (HolderDepositId) gets the opposite of its deposit.</summary>
    public static class StocksHelpers
    {
        /// <summary>The stock at the end of a day, of one production order row's goods or (0) of all.</summary>
        public static Task<decimal> _getStockBalanceAsync(int productionOrderRowId, int productId, int depositId, DateTime date, ErpDatabaseContainer dbContext)
            => _getStockAsync(dbContext, productId, depositId, productionOrderRowId == 0 ? (int?)null : productionOrderRowId, null, null, date.Date.AddDays(1), false);

        /// <summary>The stock now, in the main or alternative unit, narrowed to a machine's rows, a product category
        /// and a production order row where given.</summary>
        public static Task<decimal> GetProductCurrentStockAsync(bool inAlternativeUnit, ErpDatabaseContainer dbContext, int productId, int? machineId, int? productCategoryId, int depositId, int? productionOrderRowId = null)
            => _getStockAsync(dbContext, productId, depositId, productionOrderRowId, machineId, productCategoryId, null, inAlternativeUnit);

        private static async Task<decimal> _getStockAsync(ErpDatabaseContainer dbContext, int productId, int depositId, int? productionOrderRowId, int? machineId, int? productCategoryId, DateTime? before, bool inAlternativeUnit) {
            var rows = dbContext.ProductTransactionRows
                .Where(x => !x.IsDeleted && x.ProductId == productId && !x.ProductTransaction.IsDeleted
                    && (x.ProductTransaction.DepositId == depositId || x.ProductTransaction.HolderDepositId == depositId));
            if (productionOrderRowId.HasValue) rows = rows.Where(x => x.ProductionOrderRowId == productionOrderRowId);
            if (machineId.HasValue) rows = rows.Where(x => x.MachineId == machineId);
            if (productCategoryId.HasValue) rows = rows.Where(x => x.ProductCategoryId == productCategoryId);
            if (before.HasValue) {
                DateTime end = before.Value;
                rows = rows.Where(x => x.ProductTransaction.DocumentDate < end);
            }

            var movements = await rows
                .Select(x => new {
                    x.MainQuantity,
                    x.AlternativeQuantity,
                    x.ProductTransaction.DepositId,
                    x.ProductTransaction.TransactionType.InventoryEffectType
                })
                .ToListAsync();

            decimal stock = 0;
            foreach (var movement in movements) {
                int sign = movement.InventoryEffectType == InventoryEffectTypes.Increase ? 1 : movement.InventoryEffectType == InventoryEffectTypes.Decrease ? -1 : 0;
                if (movement.DepositId != depositId) sign = -sign;
                stock += sign * (inAlternativeUnit ? movement.AlternativeQuantity : movement.MainQuantity);
            }

            return stock;
        }
    }
}
