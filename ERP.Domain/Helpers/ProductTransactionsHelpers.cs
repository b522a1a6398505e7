using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    public static class ProductTransactionsHelpers
    {
        public static Task<bool> HasLaterMovementsAsync(ErpDatabaseContainer dbContext, ProductTransactionRowPallet productTransactionRowPallet) => throw new NotImplementedException("TODO-REAL");

        public static Task<bool> HasPalletStatusLaterMovementsAsync(ErpDatabaseContainer dbContext, ProductTransactionRowPallet productTransactionRowPallet, int depositId) => throw new NotImplementedException("TODO-REAL");

        public static Task<List<ProductTransactionRowPallet>> SplitAsync(ProductTransactionRowPallet productTransactionRowPallet, ProductTransactionRow productTransactionRow, List<decimal> quantities, ErpDatabaseContainer dbContext) => throw new NotImplementedException("TODO-REAL");

        public static Task DustCleanerAsync(this ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext) => throw new NotImplementedException("TODO-REAL");
    }
}
