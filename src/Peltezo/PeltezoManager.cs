/*
 * Pulls goods receptions from the Peltezo service into ERP product transactions and later confirms
 * them back to the service. ImportInbounds finds open purchase orders that have a stored guid,
 * authenticates, and asks the service for stock on each order one at a time. It groups the
 * returned reception lists and hands each group to CreateInbound, which builds a
 * ProductTransaction from the purchase order and its rows; CreateInbound does not save it.
 * ConfirmInbound takes the id of a stored transaction, finds the purchase order guid through the
 * transaction's first row, and posts a confirmation. Each method opens its own database context.
 */
using CyroNor.Peltezo.Objects.PurchaseOrder;
using CyroNor.Peltezo.Requests;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Helpers;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace CyroNor.Peltezo
{
    public class PeltezoManager
    {
        #region properties
        /// <summary>
        /// Settings are read from AppSettings on every access, so a changed setting applies on the
        /// next read.
        /// </summary>
        public static string Domain => ERP.Domain.Components.AppSettings.GetValue("CyroNor.Peltezo.Domain");
        public static string Username => ERP.Domain.Components.AppSettings.GetValue("CyroNor.Peltezo.Username");
        public static string Password => ERP.Domain.Components.AppSettings.GetValue("CyroNor.Peltezo.Password");
        public static bool IsCustomerEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.Customer.IsEnabled");
        public static bool IsSupplierEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.Supplier.IsEnabled");
        public static bool IsDispatchOrderEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.DispatchOrder.IsEnabled");
        public static bool IsSpecialDispatchOrderEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.DispatchOrder.IsEnabled");
        /// <summary>
        /// Returns true without reading any setting.
        /// </summary>
        public static bool IsConsumeEgressEnabled => true;
        public static bool IsGenericEgressEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.GenericEgress.IsEnabled");
        public static bool IsGenericIngressEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.GenericIngress.IsEnabled");
        public static bool IsProductEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.Product.IsEnabled");
        public static bool IsProductionOrderEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.ProductionOrder.IsEnabled");
        public static bool IsPurchaseOrderEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.PurchaseOrder.IsEnabled");
        public static bool IsScrapIngressEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.ScrapIngress.IsEnabled");
        public static bool IsWareHouseTransferOrderEnabled => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Peltezo.WareHouseTransferOrder.IsEnabled");
        #endregion
        /// <summary>
        /// Returns an empty list when no order is pending, when authentication fails, or when no
        /// order has anything to receive. errorAction is passed through to CreateInbound, which
        /// uses it to report unmatched lines.
        /// </summary>
        public static async Task<List<ProductTransaction>> ImportInbounds(int transactionTypeId, Action<string> errorAction)
        {
            var result = new List<ProductTransaction>();
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // An order counts as open while it is not deleted and at least one of its rows is
                // not closed.
                var purchaseOrderModel = dbContext.PurchaseOrders.Where(x => !x.IsDeleted && x.PurchaseOrderRows.Any(y => !y.IsClosed));

                // The reception-service guid lives in an additional field named PeltezoGuid on the
                // PurchaseOrders table, and orders without one are skipped.
                var pendingPurchaseOrders = purchaseOrderModel
                                                    .Select(x => new
                                                    {
                                                        Guid = (string)dbContext.AdditionalFields
                                                                           .Where(y => !y.IsDeleted && y.RecordId == x.Id && y.AdditionalFieldDefinition.Name == "PeltezoGuid" && "PurchaseOrders" == y.AdditionalFieldDefinition.Table.Name)
                                                                           .Select(y => y.Value).FirstOrDefault(),
                                                        x.Id,
                                                        x.DocumentNumber,
                                                    })
                                                      .Where(x => x.Guid != null).ToList();
                // Authentication is only attempted when at least one order has a guid to query.
                if (pendingPurchaseOrders.Any())
                {
                    var authenticationResponse = await Requests.Authentication.Helper.Authenticate();
                    // Both the response and the client's own authenticated flag must hold, or
                    // nothing is fetched and the empty list is returned.
                    if (authenticationResponse != null && PeltezoClient.IsAuthenticated)
                    {
                        List<(int, StockResponse)> stocks = new List<(int, StockResponse)>();

                        foreach (var po in pendingPurchaseOrders)
                        {
                            // One request per order, awaited in sequence; a null result or nothing
                            // to receive drops the order.
                            var stock = await Requests.PurchaseOrder.Helper.TryGetStock(po.Guid);

                            if (stock != null && stock.isThereSomethingToReceive)
                            {
                                stocks.Add((po.Id, stock));
                            }
                        }

                        if (stocks.Any())
                        {
                            // Reception lists from every order are flattened and grouped by name,
                            // warehouse code and reception datetime. The purchase order id of the
                            // group's first element is used for the whole group, so if two orders
                            // each return a list "R1" with the same warehouse and datetime, every
                            // line in that group is matched against the first order only.
                            foreach (var i in stocks.SelectMany(x => x.Item2.receptionLists.Select(y => new { PurchaseOrderId = x.Item1, ReceptionList = y })).GroupBy(x => new { x.ReceptionList.name, x.ReceptionList.receptionWarehouseCode, x.ReceptionList.receptionDatetime }).ToList())
                            {
                                var productTransaction = CreateInbound(i.First().PurchaseOrderId, i.Select(x => x.ReceptionList).ToList(), transactionTypeId, errorAction);
                                // A null result means a line could not be matched to a purchase
                                // order row, so that group yields no transaction.
                                if (productTransaction != null)
                                {
                                    result.Add(productTransaction);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the header from the purchase order and one row per reception line across all
        /// lists in the group. It returns null as soon as any line's sku has no matching row, and
        /// any exception is rethrown as a plain Exception carrying only the original message.
        /// </summary>
        public static ProductTransaction CreateInbound(int purchaseOrderId, List<ReceptionList> receptionLists, int transactionTypeId, Action<string> errorAction)
        {
            try
            {

                ProductTransaction productTransaction = new ProductTransaction();

                using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    var purchaseOrder = dbContext.PurchaseOrders.Where(x => !x.IsDeleted && x.Id == purchaseOrderId).Include("PurchaseOrderRows").FirstOrDefault();

                    productTransaction.StateId = 14;
                    productTransaction.TransactionTypeId = transactionTypeId;
                    // All lists in a group share the same name, so the first one's name serves as
                    // the document number.
                    productTransaction.DocumentNumber = receptionLists.First().name;
                    productTransaction.SupplierId = purchaseOrder.SupplierId;
                    productTransaction.PaymentMethodId = purchaseOrder.PaymentMethodId;
                    productTransaction.DeadlineId = purchaseOrder.DeadlineId;
                    productTransaction.CarriageTypeId = purchaseOrder.CarriageTypeId;
                    productTransaction.TransportTypeId = purchaseOrder.TransportTypeId;
                    productTransaction.Discount1 = purchaseOrder.Discount1;
                    productTransaction.Discount2 = purchaseOrder.Discount2;
                    productTransaction.CurrencyId = purchaseOrder.CurrencyId;
                    productTransaction.UserId = 1;
                    productTransaction.ExchangeRateValue = purchaseOrder.ExchangeRateValue;

                    // When the service datetime parses, its date part fills DocumentDate and
                    // IssueDate and the full value fills IssueDateTime; otherwise today's date and
                    // the current time are used.
                    if (DateTime.TryParse(receptionLists.First().receptionDatetime, out var datetime))
                    {
                        productTransaction.DocumentDate = datetime.Date;
                        productTransaction.IssueDate = datetime.Date;
                        productTransaction.IssueDateTime = datetime;
                    }
                    else
                    {
                        productTransaction.DocumentDate = DateTime.Today;
                        productTransaction.IssueDate = DateTime.Today;
                        productTransaction.IssueDateTime = DateTime.Now;
                    }

                    productTransaction.IsDeleted = false;

                    int rowNumber = 1;

                    // Lines from every reception list in the group are handled as one sequence.
                    foreach (var linea in receptionLists.SelectMany(x => x.receptionListLines))
                    {

                        var productTransactionRow = new ProductTransactionRow();

                        // The row is matched by product code equal to the line's sku within this
                        // purchase order; if several rows share the product, the first one
                        // returned is used.
                        var purchaseOrderRow = dbContext.PurchaseOrderRows.Include(nameof(PurchaseOrder)).Include("Product").Where(x => !x.IsDeleted && x.Product.Code == linea.sku && x.PurchaseOrderId == purchaseOrderId).FirstOrDefault();

                        // A single unmatched line abandons the whole transaction. When errorAction
                        // is given, it reports the order's document number and supplier name, or
                        // only the order id when the order itself is not found.
                        if (purchaseOrderRow == null)
                        {
                            if (errorAction != null)
                            {
                                var document = dbContext.PurchaseOrders.Where(x => x.Id == purchaseOrderId).Select(x => new { x.DocumentNumber, x.Supplier.Name1 }).FirstOrDefault();

                                if (document != null)
                                {
                                    errorAction.Invoke($"{document.DocumentNumber} - {document.Name1} - {linea.sku} :linea pedido de compra inexistente / no encontrada");
                                }
                                else
                                {
                                    errorAction.Invoke($"{purchaseOrderId} - {linea.sku} :linea pedido de compra inexistente / no encontrada");
                                }

                                return null;
                            }

                            return null;
                        }

                        // Set on every row, always from the same purchase order, so the last
                        // assignment matches the first.
                        productTransaction.DepositId = purchaseOrderRow.PurchaseOrder.DepositId;

                        productTransactionRow.PurchaseOrderRowId = purchaseOrderRow.Id;
                        productTransactionRow.RowNumber = purchaseOrderRow.RowNumber;
                        productTransactionRow.ProductCategoryId = purchaseOrderRow.ProductCategoryId;
                        productTransactionRow.ProductId = purchaseOrderRow.ProductId;
                        productTransactionRow.IsDeleted = false;
                        productTransactionRow.Description1 = purchaseOrderRow.Description1;
                        productTransactionRow.Description2 = purchaseOrderRow.Description2;
                        productTransactionRow.Description3 = purchaseOrderRow.Description3;
                        productTransactionRow.Dimension1 = purchaseOrderRow.Dimension1;
                        productTransactionRow.Dimension2 = purchaseOrderRow.Dimension2;
                        productTransactionRow.Dimension3 = purchaseOrderRow.Dimension3;
                        productTransactionRow.Grammage = purchaseOrderRow.Grammage ?? 0;
                        productTransactionRow.VatId = purchaseOrderRow.VatId;
                        productTransactionRow.MainMeasureUnitId = purchaseOrderRow.MainMeasureUnitId;
                        productTransactionRow.AlternativeMeasureUnitId = purchaseOrderRow.AlternativeMeasureUnitId;
                        productTransactionRow.InvoiceMeasureUnitId = purchaseOrderRow.InvoiceMeasureUnitId;
                        // The service's received quantity is taken as being in the row's invoice
                        // unit.
                        productTransactionRow.InvoiceQuantity = linea.receivedQuantity;


                        // Converts the invoice quantity to the main unit using the product, the
                        // dimensions and the grammage. InvoiceMeasureUnitId.Value requires the
                        // purchase order row to have an invoice unit; a null there throws.
                        MeasureUnitsHelpers.TryConvert(productTransactionRow.ProductId, productTransactionRow.InvoiceMeasureUnitId.Value, productTransactionRow.MainMeasureUnitId, productTransactionRow.Dimension1, productTransactionRow.Dimension2, productTransactionRow.Grammage.Value, productTransactionRow.InvoiceQuantity.Value, out decimal mainQuantity);
                        productTransactionRow.MainQuantity = mainQuantity;

                        // The same conversion is repeated toward the alternative unit.
                        MeasureUnitsHelpers.TryConvert(productTransactionRow.ProductId, productTransactionRow.InvoiceMeasureUnitId.Value, productTransactionRow.AlternativeMeasureUnitId, productTransactionRow.Dimension1, productTransactionRow.Dimension2, productTransactionRow.Grammage.Value, productTransactionRow.InvoiceQuantity.Value, out decimal alternativeQuantity);
                        productTransactionRow.AlternativeQuantity = alternativeQuantity;

                        productTransactionRow.InvoiceValuePerUnit = linea.purchasePriceUnit;
                        // Total invoice value divided by the main quantity, rounded to 7 places.
                        // For example, 10 boxes at 12.00 with a main quantity of 120 pieces give
                        // 120.00 / 120 = 1.0000000. A main quantity of 0 makes the decimal
                        // division throw, and the catch below rethrows that as a plain Exception.
                        productTransactionRow.ValuePerUnit = Math.Round(productTransactionRow.InvoiceValuePerUnit.Value * productTransactionRow.InvoiceQuantity.Value / productTransactionRow.MainQuantity, 7);
                        // Every imported row is created suspended.
                        productTransactionRow.IsSuspended = true;
                        // The difference between the order-currency unit cost and the purchase
                        // price, for example 12.50 - 12.00 = 0.50 per unit.
                        productTransactionRow.PreExpensePerUnit = linea.purchaseOrderCurrencyUnitCost - linea.purchasePriceUnit;
                        productTransaction.ProductTransactionRows.Add(productTransactionRow);
                        rowNumber++;
                    }
                }
                return productTransaction;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Returns true only when the service answers 200 OK. Failed authentication, any exception,
        /// and any other status code all give false.
        /// </summary>
        public static async Task<bool> ConfirmInbound(int id)
        {
            try
            {
                var authenticationResponse = await Requests.Authentication.Helper.Authenticate();

                if (authenticationResponse != null && PeltezoClient.IsAuthenticated)
                {
                    using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                    {
                        // The row to purchase order chain is loaded eagerly because the guid
                        // lookup reads the first row's PurchaseOrderRow.PurchaseOrderId. A missing
                        // transaction or one with no rows throws here and ends up as false.
                        var productTransaction = dbContext.ProductTransactions.Include("ProductTransactionRows.PurchaseOrderRow.PurchaseOrder").Where(x => x.Id == id).FirstOrDefault();

                        // The guid is resolved from the additional field on the PurchaseOrders
                        // table, the same field ImportInbounds used to query stock.
                        var guid = await BaseHelper.GetGuidFromId(productTransaction.ProductTransactionRows.First().PurchaseOrderRow.PurchaseOrderId, "PurchaseOrders");

                        // POSTs to the purchase order route followed by the guid and
                        // "stock/confirmation/".
                        var request = new RestRequest($"{RoutesManager.PurchaseOrder + guid}/stock/confirmation/", Method.Post);

                        // The body carries the transaction's document number, which CreateInbound
                        // set from the reception list name, so the service can match the
                        // confirmation to its reception.
                        request.AddJsonBody(new InboundConfirmation(productTransaction.DocumentNumber));

                        // Uses the shared client that Authenticate has just logged in.
                        RestResponse response = await PeltezoClient.Get().ExecuteAsync(request);

                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
            catch
            {
                // Any failure, whether from the database, the guid lookup or the network, is
                // reported only as false.
                return false;
            }
            return false;
        }
    }
}
