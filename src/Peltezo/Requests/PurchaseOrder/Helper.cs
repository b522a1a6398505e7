/*
 * Sends a purchase order from the ERP database to the Peltezo API, and reads or confirms stock for
 * an order already there. CreateOrUpdate gets its JSON body from _buildBody. _buildBody loads the
 * order with its related entities and reads the "Puerto" additional field. It then maps each
 * non-deleted row through _buildRowBody in row-number order, gathering row failures and throwing
 * them together. After an OK, Created or Conflict response, the returned guid is stored against
 * the order id under "PurchaseOrders", the same key _buildBody reads the guid from. The stock
 * calls address the order by that guid, and their Try variants turn any exception into null or
 * false.
 */
using CyroNor.Peltezo.Objects.PurchaseOrder;
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ERPDatabaseEntityFramework = ERP.Database;
using PO = CyroNor.Peltezo.Objects.PurchaseOrder;

namespace CyroNor.Peltezo.Requests.PurchaseOrder
{
    public class Helper
    {
        /// <summary>
        /// Each access returns a new list. Every entry is an Include path, so those relations load
        /// in the same query as the order.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>
        {
            "Deposit",
            "PaymentMethod",
            "Currency",
            "Deadline",
            "TransportType",
            "CarriageType",
            "PurchaseOrderRows.InvoiceMeasureUnit",
            "PurchaseOrderReason"
        };

        /// <summary>
        /// Builds the body, posts it, stores the returned guid and returns the response data. Build
        /// failures, unexpected status codes and empty data all surface as PeltezoExceptions.
        /// </summary>
        public static async Task<Response> CreateOrUpdate(int purchaseOrderId)
        {

            var request = new RestRequest(RoutesManager.PurchaseOrder, Method.Post);

            Body body;
            try
            {
                body = await _buildBody(purchaseOrderId);
            }
            catch (Exception ex)
            {
                // Per-row failures arrive as one PeltezoExceptions, and this rewrap keeps every
                // row's entry separate for the caller.
                if (ex is PeltezoExceptions)
                    throw new PeltezoExceptions((ex as PeltezoExceptions).Exceptions);
                // Any other exception, such as a database or lookup failure, is reduced to its
                // message under "Error Building Body".
                throw new PeltezoExceptions("Error Building Body",  ex.Message);
            }
            request.AddJsonBody(body);

            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);

            // Conflict counts as success together with OK and Created, so it goes on to guid
            // storage instead of throwing.
            if (response.StatusCode != System.Net.HttpStatusCode.OK && response.StatusCode != System.Net.HttpStatusCode.Created && response.StatusCode != System.Net.HttpStatusCode.Conflict)
                throw new PeltezoExceptions("Api Error", $"{response.StatusCode} - {response.Content} {response.StatusDescription}");

            // The guid is stored only when data came back. With null data nothing is stored and
            // the check below throws.
            if(response.Data != null)
            
                BaseHelper.StoreGuid(purchaseOrderId, response.Data.guid, "PurchaseOrders");

            if (response.Data == null)
                throw new PeltezoExceptions("Response Data Error", $"{response.StatusCode}");

            return response.Data;
        }

        static async Task<Body> _buildBody(int id)
        {
            using (var dbContext = new ERPDatabaseEntityFramework.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var query = dbContext.PurchaseOrders.Where(x => x.Id == id);

                // Include returns a new query rather than changing the old one, so the result must
                // be reassigned each time or no relation would load.
                DefaultIncludes.ForEach(include =>
                {
                    query = query.Include(include);
                });

                var purchaseOrder = await query.FirstOrDefaultAsync(x => x.Id == id);

                // Takes the "Puerto" value recorded for this order id, limited to field
                // definitions that belong to the PurchaseOrders table.
                var puerto = await dbContext.AdditionalFields.Where(x => x.RecordId == purchaseOrder.Id && x.AdditionalFieldDefinition.Name == "Puerto" && x.AdditionalFieldDefinition.Table.Name == "PurchaseOrders")
                                                .Select(x => x.Value)
                                                .FirstOrDefaultAsync();

                // A missing value becomes string.Empty, so agreedPlaceIncoterm is sent as an empty
                // string rather than null.
                puerto = string.IsNullOrEmpty(puerto) ? string.Empty : puerto;

                // deliveryDate is the latest DeliveryDate among non-deleted rows, formatted
                // year-month-day. If every row is deleted, Max throws, and CreateOrUpdate reports
                // that as "Error Building Body".
                var purchaseOrderBody = new PO.Body
                {
                    guid = await BaseHelper.GetGuidFromId(purchaseOrder.Id, "PurchaseOrders"),
                    jalvovikId = $"{BaseHelper.GetBusinessUnit()}-{purchaseOrder.Id}",
                    providerGuid = await Api.GetSupplierGuid(purchaseOrder.SupplierId),
                    originDocument = $"{purchaseOrder.PurchaseRequestReference} - {purchaseOrder.PurchaseRequestReferenceDate:dd/MM/yyyy}",
                    jalvovikDocumentNumber = purchaseOrder.DocumentNumber.Trim(),
                    incoterm = purchaseOrder.CarriageType.Code.Trim(),
                    transportType = purchaseOrder.TransportType.Description.Trim(),
                    originOfPlace = purchaseOrder.Deposit.Description.Trim(),
                    agreedPlaceIncoterm = puerto?.Trim(),
                    businessUnit = BaseHelper.GetBusinessUnit(),
                    deliveryDate = purchaseOrder.PurchaseOrderRows.Where(x => x.IsDeleted == false)
                                                .Select(x => x.DeliveryDate)
                                                .Max()
                                                .ToString("yyyy-MM-dd"),
                    warehouseDestCode = purchaseOrder.Deposit.ExternalCode.Trim(),
                    accountPaymentTermName = purchaseOrder.PaymentMethod.Description.Trim(),
                    purchaseType = purchaseOrder.Deadline.Description.Trim(),
                    notes = string.Empty,
                    currency = purchaseOrder.Currency.Code.Trim(),
                    purchaseOrderLines = new List<PurchaseOrderLine>(),
                };

                // Failures from all rows are collected, so one bad row does not hide the others.
                // Every row is tried before anything is thrown.
                var rowsExceptions = new List<PeltezoException>();

                // Because rows are ordered by RowNumber, purchaseOrderLines follows the order's
                // own row sequence.
                foreach (var row in purchaseOrder.PurchaseOrderRows.Where(x => x.IsDeleted == false).OrderBy(x => x.RowNumber))
                {
                    // Only PeltezoExceptions are collected here. Any other exception leaves the
                    // loop at once and reaches CreateOrUpdate as "Error Building Body".
                    try
                    {
                        var body = await _buildRowBody(row, dbContext);
                        purchaseOrderBody.purchaseOrderLines.Add(body);
                    }
                    catch (PeltezoExceptions ex)
                    {
                        rowsExceptions.AddRange(ex.Exceptions);

                    }
                }

                // All row failures go out in one PeltezoExceptions, which CreateOrUpdate rewraps
                // with the same list.
                if (rowsExceptions.Any())
                {

                    throw new PeltezoExceptions(rowsExceptions);
                }

                return purchaseOrderBody;
            }
        }

        /// <summary>
        /// priceUnit prefers the exchanged per-unit value and falls back to InvoiceValuePerUnit
        /// when that value is null or zero. For example, exchanged 0 and invoice 12.5 give 12.5,
        /// while exchanged 10 gives 10.
        /// </summary>
        private static async Task<PurchaseOrderLine> _buildRowBody(ERPDatabaseEntityFramework.PurchaseOrderRow purchaseOrderRow, ERPDatabaseEntityFramework.ErpDatabaseContainer dbContext)
        {

            return new PurchaseOrderLine
            {
                unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid(purchaseOrderRow.InvoiceMeasureUnit.ExternalCode.Trim()),
                quantity = purchaseOrderRow.InvoiceQuantity,
                priceUnit = purchaseOrderRow.ExchangedInvoiceValuePerUnit.IsNullOrZero() ? purchaseOrderRow.InvoiceValuePerUnit : purchaseOrderRow.ExchangedInvoiceValuePerUnit.GetValueOrDefault(),
                comments = string.Empty,
                productGuid = await Api.GetProductGuid(purchaseOrderRow.ProductId, true),
            };
        }

        /// <summary>
        /// The route is the purchase-order route, the guid and "/stock/". Any status other than 200
        /// throws a plain Exception carrying the response body.
        /// </summary>
        public static async Task<StockResponse> GetStock(string guid)
        {
            var request = new RestRequest(RoutesManager.PurchaseOrder + guid + "/stock/", Method.Get);
            var response = await PeltezoClient.Get().ExecuteAsync<StockResponse>(request);
            if(response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception("Some Error Occured "+response.Content);
            }

            return response.Data;
        }

        /// <summary>
        /// Returns null for any failure, whether network, status or deserialization, so callers
        /// cannot tell the causes apart.
        /// </summary>
        public static async Task<StockResponse> TryGetStock(string guid)
        {
            try
            {
                return await GetStock(guid);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false on any exception. true comes only from a 200 response in
        /// CreateStockConfirmation.
        /// </summary>
        public static async Task<bool> TryCreateStockConfirmation(string guid, List<string> documentNumbers)
        {
            try
            {
                return await CreateStockConfirmation(guid, documentNumbers);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static async Task<bool> CreateStockConfirmation(string guid, List<string> documentNumbers)
        {
            var request = new RestRequest(RoutesManager.PurchaseOrder + guid + "/stock/confirmation/", Method.Post);
            // The document numbers are serialized as a JSON array, which is the whole request
            // body.
            request.AddJsonBody(documentNumbers);
            var response = await PeltezoClient.Get().ExecuteAsync(request);
            if(response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception("Some Error Occured "+response.Content+" "+response.StatusDescription);
            }

            return true;
        }
    }
}
