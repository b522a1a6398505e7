using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace ERP.Database
{
    public partial class ErpDatabaseContainer
    {
        /// <summary>
        /// Stock per production-order row and product at the end of atDate: the main quantities of the live rows of live
        /// transactions dated up to that day, added or taken away as the transaction type moves the stock. Rows with no
        /// production-order row count under ProductionOrderRowId 0; groups whose stock is 0 are left out. Null filters
        /// take everything. The other arguments are options of the stock report that this computation does not use.
        /// </summary>
        public async Task<List<GetProductionOrderRowStocksResult>> GetProductionOrderRowStocksAsync(int? userId, DateTime atDate, int? productId, int? productGroupId, int? productCategoryId,
            bool flag1, bool flag2, int? productionOrderRowId, bool flag3, int? arg10, int? arg11, int? depositId, bool flag4, int arg14, int? arg15, List<int> ids, bool flag5, bool flag6) {
            var dayAfter = atDate.Date.AddDays(1);
            var rows = await ProductTransactionRows
                .Where(x => !x.IsDeleted && !x.ProductTransaction.IsDeleted && x.ProductTransaction.DocumentDate < dayAfter)
                .Where(x => depositId == null || x.ProductTransaction.DepositId == depositId)
                .Where(x => productId == null || x.ProductId == productId)
                .Where(x => productGroupId == null || x.Product.ProductGroupId == productGroupId)
                .Where(x => productCategoryId == null || x.Product.ProductCategoryId == productCategoryId)
                .Where(x => productionOrderRowId == null || x.ProductionOrderRowId == productionOrderRowId)
                .Select(x => new
                {
                    x.ProductId,
                    x.ProductionOrderRowId,
                    x.MainQuantity,
                    x.ProductTransaction.TransactionType.InventoryEffectType,
                    MeasureUnitCode = x.Product.MainMeasureUnit.ExternalCode,
                    OrderDocumentNumber = x.ProductionOrderRow.Order.DocumentNumber,
                })
                .ToListAsync();

            return rows
                .GroupBy(x => new { ProductionOrderRowId = x.ProductionOrderRowId ?? 0, x.ProductId })
                .Select(x => new GetProductionOrderRowStocksResult
                {
                    ProductId = x.Key.ProductId,
                    ProductionOrderRowId = x.Key.ProductionOrderRowId,
                    MeasureUnitCode = x.First().MeasureUnitCode,
                    OrderDocumentNumber = x.First().OrderDocumentNumber,
                    StocksReportTotalDepositsStock = x.Sum(y => y.InventoryEffectType == InventoryEffectTypes.Increase ? y.MainQuantity
                        : y.InventoryEffectType == InventoryEffectTypes.Decrease ? -y.MainQuantity : 0m),
                })
                .Where(x => x.StocksReportTotalDepositsStock != 0)
                .OrderBy(x => x.ProductionOrderRowId).ThenBy(x => x.ProductId)
                .ToList();
        }
    }

    /// <summary>One line of the stock per production-order row: the product's stock in its main measure unit.</summary>
    public class GetProductionOrderRowStocksResult
    {
        public int ProductId { get; set; }
        public int ProductionOrderRowId { get; set; }
        public string MeasureUnitCode { get; set; }
        public decimal StocksReportTotalDepositsStock { get; set; }
        public string OrderDocumentNumber { get; set; }
    }
}
