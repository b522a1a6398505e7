using System;
using System.Threading.Tasks;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    /// <summary>Pallet movements: loads and unloads of transformations, transfers, locations.</summary>
    public static class PalletExtensions
    {
        public static Task AddToTransformation(this Pallet pallet, ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext, bool isLoad = true) => throw new NotImplementedException("TODO-REAL");

        public static Task RemoveFromTransformation(this Pallet pallet, ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext, bool isLoad, bool managePallet) => throw new NotImplementedException("TODO-REAL");

        public static Task TransferTo(this Pallet pallet, int toDepositId, int fromDepositId, int quantityMode, ErpDatabaseContainer dbContext, int transactionTypeId) => throw new NotImplementedException("TODO-REAL");

        public static void ChangeLocation(this Pallet pallet, int locationId, int userId) => throw new NotImplementedException("TODO-REAL");

        public static decimal GetWeightFromLinearMeters(int productId, decimal meters) => throw new NotImplementedException("TODO-REAL");
    }
}
