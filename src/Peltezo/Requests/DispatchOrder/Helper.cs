/*
 * Builds a dispatch-order JSON body from one ERP product transaction, posts it to the
 * dispatch-order route of the remote API, and records the returned guid against that transaction.
 * CreateOrUpdate calls _buildBody. _buildBody loads the transaction with DefaultIncludes and
 * gathers its live rows plus those of linked transactions for the same customer. Each row becomes
 * one line, or one line per production-order-row group of its pallets. Row failures of type
 * PeltezoExceptions are collected across all rows and thrown together, so one call reports every
 * bad row. Only a 200 or 201 reply with data counts as success.
 */
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;

using CyroNor.Peltezo.Objects.DispatchOrder;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CyroNor.Peltezo;
using ERP.Domain;
using RestSharp;

namespace CyroNor.Peltezo.Requests.DispatchOrder
{
    /// <summary>
    /// All members are static and each build opens its own database context, so separate calls
    /// share no data.
    /// </summary>
    public class Helper
    {

        /// <summary>
        /// These are the eager-load paths that _getProductTransaction passes to Include. They cover
        /// the navigation properties the body and line builders read, such as
        /// Delivery.SalesOrderRow.Order for the sale-order reference and
        /// Pallet.ProductionOrderRow.Order for pallet lot names. The getter builds a new list on
        /// each access.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>
        {
            "Customer",
            "Deposit",
            "PaymentMethod",
            "Currency",
            "Deadline",
            "ProductTransactionRows.InvoiceMeasureUnit",
            "ProductTransactionRows.Delivery.SalesOrderRow.Order",
            "ProductTransactionRows.ProductTransactionRowPallets.Pallet.ProductionOrderRow.Order"
        };

        /// <summary>
        /// Returns the API's Response or throws PeltezoExceptions. Errors collected while building
        /// keep their list. Any other build exception becomes one "Error Building Body" entry with
        /// its message. A status other than 200 OK or 201 Created becomes "Api Error" with the
        /// code, content and description.
        /// </summary>
        public static async Task<Response> CreateOrUpdate(int productTransactionId)
        {
            var request = new RestRequest(RoutesManager.DispatchOrder, Method.Post);

            Body body;

            try
            {
                body = await _buildBody(productTransactionId);
            }
            catch (Exception e)
            {
                if (e is PeltezoExceptions)
                {
                    throw new PeltezoExceptions((e as PeltezoExceptions).Exceptions);
                }

                throw new PeltezoExceptions("Error Building Body", e.Message);
            }

            request.AddJsonBody(body);


            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);

            if ((response.StatusCode != HttpStatusCode.OK) && (response.StatusCode != HttpStatusCode.Created))
            {
                throw new PeltezoExceptions("Api Error",
                    $"{response.StatusCode} - {response.Content} {response.StatusDescription}");
            }

            // The guid is stored only when the reply carries data; a 200 or 201 without a
            // deserialized body skips storing and fails at the next check.
            if (response.Data != null)
                BaseHelper.StoreGuid(productTransactionId, response.Data.guid, "ProductTransactions");

            if (response.Data == null)
                throw new PeltezoExceptions("Response Data Error", $"{response.StatusCode}");

            return response.Data;
        }

        private static async Task<Body> _buildBody(int id)
        {
            // The context stays open until every line is built, because the row builders receive
            // it and read navigation properties of the loaded entities.
            using (var dbContext =
                   new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager
                       .SelectedConnectionString))
            {
                var productTransaction =
                    await _getProductTransaction(dbContext, id);

                // CustomerId.Value throws when the transaction has no customer, and a missing
                // transaction makes these property reads throw; CreateOrUpdate reports both as
                // "Error Building Body". jalvovikId joins business unit and id, so unit BU1 and id
                // 42 give "BU1-42". Both dates come from DocumentDate in yyyy-MM-dd form.
                var purchaseOrderBody = new Body
                {
                    guid = await BaseHelper.GetGuidFromId(productTransaction.Id, "ProductTransactions"),
                    jalvovikId =
                        $"{BaseHelper.GetBusinessUnit()}-{productTransaction.Id}",
                    customerGuid = await Api.GetCustomerGuid(productTransaction.CustomerId.Value),
                    requestDate = productTransaction.DocumentDate.ToString("yyyy-MM-dd"),
                    deliveryDate = productTransaction.DocumentDate.ToString("yyyy-MM-dd"),
                    warehouseCode = productTransaction.Deposit.ExternalCode.Trim(),
                    businessUnit = BaseHelper.GetBusinessUnit(),
                    jalvovikRemissionNote = productTransaction.DocumentNumber.Trim(),
                    jalvovikSalesType = productTransaction.Deadline.Description.Trim(),
                    transactionCurrency = productTransaction.Currency.Code.Trim(),
                    lines = new List<DispatchOrderLine>()
                };

                var rowsExceptions = new List<PeltezoException>();

                List<ProductTransactionRow> productTransactionRows = await _getProductTransactionRows(dbContext, productTransaction);

                // Each row is tried on its own, so one bad row does not stop the rest; only
                // PeltezoExceptions are gathered, and other exception types leave the loop at
                // once.
                foreach (var productTransactionRow in productTransactionRows)
                {
                    try
                    {
                        // A row with live pallets becomes one line per production order row its
                        // pallets came from. For example, pallets of 10 and 15 from row 5 and a
                        // pallet of 20 from row 7 give lines of 25 and 20. The continue keeps the
                        // row from also producing a whole-row line.
                        if (productTransactionRow.ProductTransactionRowPallets
                            .Where(x => !x.IsDeleted).Any())
                        {
                            // The grouping leaves out deleted pallets, so every group has a live
                            // pallet for First inside _buildRowBody.
                            foreach (var partial in productTransactionRow.ProductTransactionRowPallets.Where(x => !x.IsDeleted).GroupBy(x => x.Pallet.ProductionOrderRowId))
                            {
                                // The reference flag is true only when the customer's
                                // OrderAdmissionId is 252, and it decides whether
                                // jalvovikPurchaseOrder gets the customer reference.
                                purchaseOrderBody.lines.Add(await _buildRowBody(productTransactionRow, dbContext, partial,
                                    productTransaction.Customer.OrderAdmissionId.GetValueOrDefault() == 252 && productTransaction.Customer.OrderAdmissionId.HasValue));
                            }

                            continue;
                        }

                        // Without live pallets, the row is sent as a single line carrying its
                        // invoice quantity.
                        var line = await _buildRowBody(productTransactionRow, dbContext,
                           productTransaction.Customer.OrderAdmissionId.GetValueOrDefault() == 252 && productTransaction.Customer.OrderAdmissionId.HasValue);
                        purchaseOrderBody.lines.Add(line);
                    }
                    catch (PeltezoExceptions e)
                    {
                        rowsExceptions.AddRange(e.Exceptions);
                    }
                }

                // Errors are thrown only after every row was tried, so a partially built body is
                // never returned.
                if (rowsExceptions.Any())
                {
                    throw new PeltezoExceptions(rowsExceptions);
                }
                
                return purchaseOrderBody;
            }
        }

        /// <summary>
        /// Applies every DefaultIncludes path and returns the first transaction with this id, or
        /// null when none exists.
        /// </summary>
        private static async Task<ProductTransaction> _getProductTransaction(ErpDatabaseContainer dbContext, int id)
        {
            var queryable = dbContext.ProductTransactions.Where(x => x.Id == id);

            foreach (var include in DefaultIncludes)
            {
                queryable = queryable.Include(include);
            }

            return await queryable.Where(x => x.Id == id).FirstOrDefaultAsync();
        }
        
        /// <summary>
        /// Returns the transaction's non-deleted rows ordered by RowNumber, followed by the rows of
        /// its linked transaction, found recursively. A same-customer chain A, B, C therefore
        /// yields A's rows, then B's, then C's. The chain stops where IsNullOrZero reports no link,
        /// or where the linked transaction has another CustomerId, in which case its rows are left
        /// out.
        /// </summary>
        private static async Task<List<ProductTransactionRow>> _getProductTransactionRows(ErpDatabaseContainer dbContext, ProductTransaction productTransaction)
        {
            var productTransactionRows = productTransaction.ProductTransactionRows
                .Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber).ToList();
            
            if (!productTransaction.LinkedProductTransactionId.IsNullOrZero())
            {
                // Loading through _getProductTransaction gives the linked transaction the same
                // includes, so its rows can be built like the main ones.
                var linkedProductTransaction = await _getProductTransaction(dbContext, productTransaction.LinkedProductTransactionId.Value);

                if (linkedProductTransaction.CustomerId != productTransaction.CustomerId)
                {
                    return productTransactionRows;
                }

                List<ProductTransactionRow> productTransactionRows2 = await _getProductTransactionRows(dbContext, linkedProductTransaction);

                if (productTransactionRows2.Any())
                {
                    productTransactionRows.AddRange(productTransactionRows2);
                }
            }

            return productTransactionRows;
        }

        /// <summary>
        /// Builds one line for a whole row without pallets. Both prices are InvoiceValuePerUnit
        /// times ExchangeRateValue, with missing values counting as 0, rounded to 4 places; for
        /// example, 1.234567 × 2 = 2.469134 becomes 2.4691.
        /// </summary>
        private static async Task<DispatchOrderLine> _buildRowBody(ProductTransactionRow productTransactionRow,
            ErpDatabaseContainer dbContext, bool shouldSendReference = false)
        {
            // The sale-order reference is the order's DocumentNumber, a dot, and RowNumber + 1
            // padded to two digits, so SO100 with RowNumber 0 gives "SO100.01". It is null without
            // a delivery or a sales order row. lotName reuses that text only when the order
            // IsLocked. jalvovikPurchaseOrder is filled only when shouldSendReference is set,
            // falling back to empty text.
            var line = new DispatchOrderLine
            {
                productGuid = await Api.GetProductGuid(productTransactionRow.ProductId, true),
                unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid(productTransactionRow.InvoiceMeasureUnit.ExternalCode),
                priceTransactionCurrency = Math.Round(productTransactionRow.InvoiceValuePerUnit.GetValueOrDefault() *
                                                      productTransactionRow.ExchangeRateValue.GetValueOrDefault(), 4),
                priceCompanyCurrency = Math.Round(productTransactionRow.InvoiceValuePerUnit.GetValueOrDefault() *
                                                  productTransactionRow.ExchangeRateValue.GetValueOrDefault(), 4),
                quantity = productTransactionRow.InvoiceQuantity.GetValueOrDefault(),
                jalvovikSaleOrder = productTransactionRow.DeliveryId.HasValue && productTransactionRow.Delivery.SalesOrderRow != null
                    ? $"{productTransactionRow.Delivery.SalesOrderRow.Order.DocumentNumber}.{productTransactionRow.Delivery.SalesOrderRow.RowNumber + 1:00}"
                    : null,
                jalvovikPurchaseOrder = productTransactionRow.DeliveryId.HasValue
                                        && productTransactionRow.Delivery.SalesOrderRow != null && shouldSendReference
                    ? (_getCustomerReference(productTransactionRow.Delivery)?.Trim() ?? string.Empty)
                    : null,
                lotName = productTransactionRow.DeliveryId.HasValue && productTransactionRow.Delivery.SalesOrderRow != null &&
                          productTransactionRow.Delivery.SalesOrderRow.Order.IsLocked
                    ? $"{productTransactionRow.Delivery.SalesOrderRow.Order.DocumentNumber}.{productTransactionRow.Delivery.SalesOrderRow.RowNumber + 1:00}"
                    : null
            };

            return line;
        }

        /// <summary>
        /// Builds one line for pallets sharing a ProductionOrderRowId. The quantity is the sum of
        /// the live pallets' quantities rather than the row's invoice quantity, and prices round to
        /// 5 places, so 2.469134 becomes 2.46913.
        /// </summary>
        private static async Task<DispatchOrderLine> _buildRowBody(ProductTransactionRow productTransactionRow,
            ErpDatabaseContainer dbContext, IGrouping<int?, ProductTransactionRowPallet> partial, bool shouldSendReference = false)
        {
            // The lot name comes from the production order row of the group's first live pallet,
            // in the same document.row format; a null ProductionOrderRow gives a null lot name.
            ProductionOrderRow productionOrderRow = partial.First(x => !x.IsDeleted).Pallet.ProductionOrderRow;

            string lotName =  productionOrderRow != null
                ? $"{productionOrderRow.Order.DocumentNumber}.{productionOrderRow.RowNumber + 1:00}"
                : null;

            var line = new DispatchOrderLine
            {
                productGuid = await Api.GetProductGuid(productTransactionRow.ProductId, true),
                unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid(productTransactionRow.InvoiceMeasureUnit.ExternalCode),
                priceTransactionCurrency = Math.Round(productTransactionRow.InvoiceValuePerUnit.GetValueOrDefault() *
                                                      productTransactionRow.ExchangeRateValue.GetValueOrDefault(), 5),
                priceCompanyCurrency = Math.Round(productTransactionRow.InvoiceValuePerUnit.GetValueOrDefault() *
                                                  productTransactionRow.ExchangeRateValue.GetValueOrDefault(), 5),
                quantity = partial.Where(x => !x.IsDeleted).Sum(x => x.Pallet.Quantity),
                jalvovikSaleOrder = productTransactionRow.DeliveryId.HasValue && productTransactionRow.Delivery.SalesOrderRow != null
                    ? $"{productTransactionRow.Delivery.SalesOrderRow.Order.DocumentNumber}.{productTransactionRow.Delivery.SalesOrderRow.RowNumber + 1:00}"
                    : null,
                jalvovikPurchaseOrder = productTransactionRow.DeliveryId.HasValue
                                        && productTransactionRow.Delivery.SalesOrderRow != null && shouldSendReference
                    ? (_getCustomerReference(productTransactionRow.Delivery)?.Trim() ?? string.Empty)
                    : null,
                lotName = lotName
            };

            return line;
        }

        /// <summary>
        /// Takes the first non-null reference from the delivery, its sales order row or that row's
        /// order. It then appends " / " plus the row reference, " - " plus the date as dd/MM/yyyy,
        /// and " / " plus a non-empty call-off, with delivery values winning over the row's. For
        /// example, PO77, row 3 and call-off C9 give "PO77 / 3 / C9". Callers pass only deliveries
        /// with a sales order row, which the fallbacks dereference.
        /// </summary>
        private static string _getCustomerReference(Delivery delivery)
        {
            string reference = delivery.CustomerReference ?? delivery.SalesOrderRow.CustomerReference ??
                                              delivery.SalesOrderRow.Order.CustomerReference;

            if ((delivery.CustomerReferenceRow ?? delivery.SalesOrderRow.CustomerReferenceRow) != null)
            {
                reference += " / " + (delivery.CustomerReferenceRow ?? delivery.SalesOrderRow.CustomerReferenceRow);
            }
            
            if ((delivery.CustomerReferenceDate ?? delivery.SalesOrderRow.CustomerReferenceDate) != null)
            {
                reference += $" - {(delivery.CustomerReferenceDate ?? delivery.SalesOrderRow.CustomerReferenceDate):dd/MM/yyyy}";
            }

            if (delivery.CallOffReference != null && delivery.CallOffReference != "")
            {
                reference += " / " + delivery.CallOffReference;
            }

            return reference;
        }
    }
}
