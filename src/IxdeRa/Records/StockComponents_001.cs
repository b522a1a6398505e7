/*
 * Reads the product transaction rows whose ids are given and turns each into an IN_Table record
 * whose fields are all text. It runs in two stages: first a database query picks the raw values,
 * then the in-memory loop formats them as strings. The database container lives only for the
 * length of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using ERP.Database;
using ERP.Domain;

namespace CyroNor.IxdeRa.Records
{
    public class StockComponents_001
    {
        /// <summary>
        /// Ids with no matching row are skipped, and duplicate ids add nothing. Output order
        /// follows the query, not the input list.
        /// </summary>
        public static async Task<List<IN_Table>> Parse(List<int> productTransactionRowIds)
        {

            using (var container = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                List<IN_Table> result = new List<IN_Table>();

                // ToList runs the query and loads all rows before the formatting below. This keeps
                // the format calls out of the database query.
                foreach (var item in container.ProductTransactionRows.Where(x => productTransactionRowIds.Contains(x.Id)).Select(x =>
                    new
                    {
                        Field1 = x.Product.Code,
                        Field2 = x.MainQuantity * 1000m,
                        Field3 = x.ProductTransaction.DocumentDate,
                        Field4 = x.SupplierLot ?? string.Empty,
                        Field5 = x.ValuePerUnit,
                        Field6 = x.PurchaseOrderRow != null ? x.PurchaseOrderRow.PurchaseOrder.DocumentNumber : string.Empty,
                        Field6_2 = x.PurchaseOrderRow != null ? x.PurchaseOrderRow.RowNumber : 0,
                        Field7 = "B",
                        Field8 = string.Empty,
                        Field9 = x.Product.Description1,
                        Field10 = string.Empty,
                        Field11 = x.ExpirationDate
                    }).ToList())
                {
                    // For example, MainQuantity 2.5 becomes "2500". Document "PO12" with row 7
                    // gives "PO12.07". A missing value per unit or expiration date becomes an
                    // empty string.
                    result.Add(
                        new IN_Table()
                        {
                            Field1 = item.Field1,
                            Field2 = item.Field2.ToString("F0"),
                            Field3 = item.Field3.ToString("ddMMyyyyHHmmss"),
                            Field4 = item.Field4,
                            Field5 = item.Field5?.ToString("N2") ?? string.Empty,
                            Field6 = !string.IsNullOrWhiteSpace(item.Field6) ? $"{item.Field6}.{item.Field6_2.ToString("00")}" : string.Empty,
                            Field7 = item.Field7,
                            Field8 = item.Field8,
                            Field9 = item.Field9,
                            Field10 = item.Field10,
                            Field11 = item.Field11?.ToString("dd/MM/yyyy") ?? string.Empty
                        }
                    );
                }

                return result;
            }

        }

    }
}
