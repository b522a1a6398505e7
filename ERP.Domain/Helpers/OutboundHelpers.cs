using System;
using System.Threading.Tasks;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    /// <summary>Outbound delivery notes built from a trip's rows.</summary>
    public static class OutboundHelpers
    {
        public static Task<ProductTransaction> GetProductTransaction(int transactionTypeId, Customer customer, int depositId, int destinationId, Trip trip, DateTime date, ErpDatabaseContainer dbContext) => throw new NotImplementedException("TODO-REAL");

        public static Task<ProductTransaction> GetProductTransaction(int transactionTypeId, Supplier supplier, int depositId, int plantId, Trip trip, DateTime date, ErpDatabaseContainer dbContext) => throw new NotImplementedException("TODO-REAL");

        public static Task<ProductTransactionRow> GetProductTransactionRow(ProductTransaction productTransaction, TripRow tripRow) => throw new NotImplementedException("TODO-REAL");

        public static Task AddToOutbound(this Pallet pallet, ErpDatabaseContainer dbContext, ProductTransactionRow productTransactionRow) => throw new NotImplementedException("TODO-REAL");
    }
}
