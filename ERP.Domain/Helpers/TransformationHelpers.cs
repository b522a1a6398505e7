using System;
using System.Threading.Tasks;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    /// <summary>The production and transformation transactions that plant reports and warehouse declarations write.</summary>
    public static class TransformationHelpers
    {
        public static Task<int> GetTransactionTypeId(ErpDatabaseContainer dbContext) => throw new NotImplementedException("TODO-REAL");

        public static Task<string> GetDocumentNumber(this ProductTransaction productTransaction) => throw new NotImplementedException("TODO-REAL");

        public static Task<int> GetOrderStatusTransactionTypeId(this ErpDatabaseContainer dbContext, bool isProductMachineOutput) => throw new NotImplementedException("TODO-REAL");

        public static Task<int> GetSplitInQuarantineTransactionTypeId(ErpDatabaseContainer dbContext) => throw new NotImplementedException("TODO-REAL");

        public static Task<bool> ConfirmPallet(Pallet pallet, ErpDatabaseContainer dbContext, bool save = true, int? productTransactionRowId = null) => throw new NotImplementedException("TODO-REAL");

        public static Task<ProductTransaction> GetProductTransaction(int transactionTypeId, int machineId, int depositId, DateTime date, int productId, ErpDatabaseContainer dbContext, bool create = false, bool isSuspended = false) => throw new NotImplementedException("TODO-REAL");

        public static Task<ProductTransactionRow> GetProductTransactionRow(int productTransactionId, int productionOrderRowId, int productId, ErpDatabaseContainer dbContext, bool create = false, bool isSuspended = false, bool save = false) => throw new NotImplementedException("TODO-REAL");

        public static Task<ProductTransactionRow> AddProductTransactionRow(int productId, int productionOrderRowId, int productTransactionId, ErpDatabaseContainer dbContext) => throw new NotImplementedException("TODO-REAL");
    }
}
