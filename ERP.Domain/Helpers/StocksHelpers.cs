using System;
using System.Threading.Tasks;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    public static class StocksHelpers
    {
        public static Task<decimal> _getStockBalanceAsync(int mode, int productId, int depositId, DateTime date, ErpDatabaseContainer dbContext) => throw new NotImplementedException("TODO-REAL");

        public static Task<decimal> GetProductCurrentStockAsync(bool inAlternativeUnit, ErpDatabaseContainer dbContext, int productId, int? productionOrderRowRoutingId, int? locationId, int depositId, int? productionOrderRowId = null) => throw new NotImplementedException("TODO-REAL");
    }
}
