/*
 * Builds a dispatch order from a stored stock transaction and posts it to the service.
 * CreateOrUpdate asks _buildBody for the payload. _buildBody loads the transaction with its
 * related records, maps the header fields, and turns each non-deleted row into an item. Building a
 * row first upserts that row's product through Api.CreateOrUpdateProduct, so one order costs one
 * HTTP call per row plus the final post. Errors reach the caller as EllarixExceptions.
 */
using RestSharp;
using System;
using System.Threading.Tasks;
using CyroNor.Ellarix.Objects.DispatchOrder;
using ERP.Database;
using System.Linq;
using System.Data.Entity;
using static CyroNor.Ellarix.Requests.RoutesManager;
using ERP.Domain;
using System.Collections.Generic;

namespace CyroNor.Ellarix.Requests.DispatchOrder
{
    public class Helper
    {
        /// <summary>
        /// Navigation paths eager-loaded with the transaction; the row builder reads
        /// InvoiceMeasureUnit through the last one. A new list is built on each access.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>{ "Customer", "Deposit", "PaymentMethod", "Currency", "Deadline", "SalesAgent", "ProductTransactionRows.InvoiceMeasureUnit"};
        
        public static async Task<CyroNor.Ellarix.Objects.DispatchOrder.Response> CreateOrUpdate(int productTransactionId)
        {
            var request = new RestRequest(RoutesManager.DispatchOrder, Method.Post);
            
            Body body;
            
            try 
            {
                body = await _buildBody(productTransactionId);
            } 
            catch(Exception ex) 
            {
                // Errors already in list form are rewrapped with the same entries. Anything else,
                // such as a null related record hit during mapping, becomes a single "Error
                // Building Body" entry carrying its message.
                if(ex is EllarixExceptions)
                    throw new EllarixExceptions((ex as EllarixExceptions).Exceptions);
                else 
                    throw new EllarixExceptions("Error Building Body", ex.Message);
            }

            request.AddJsonBody(body);

            var result = await EllarixClient.Get().ExecuteAsync<CyroNor.Ellarix.Objects.DispatchOrder.Response>(request);

            // The checks run in order: a status other than 200 or 201 fails with the raw body,
            // then a parsed result of "error" fails with the service message, then a missing body
            // fails with the status. For example, a 201 whose JSON has result "error" and message
            // "x" throws Api Error "x".
            if (result.StatusCode != System.Net.HttpStatusCode.OK && result.StatusCode != System.Net.HttpStatusCode.Created)
                throw new EllarixExceptions("Api Error", $"{result.StatusCode} - {result.Content} {result.StatusDescription}");

            if (result.Data != null && result.Data.result == "error")
                throw new EllarixExceptions("Api Error", result.Data.message ?? "");

            if (result.Data == null)
                throw new EllarixExceptions("Response Data Error", $"{result.StatusCode}");

            return result.Data;
        }

        private static async Task<Body> _buildBody(int id)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) 
            {
                ProductTransaction productTransaction = await _getProductTransaction(dbContext, id);

                // The deposit's external code fills the origin branch, the sales point and the
                // origin deposit alike. The date is sent as yyyy-MM-dd, a missing user id as 0 and
                // a missing destination as null.
                Body productTransactionRoot = new Body 
                {
                    p_payload = new CyroNor.Ellarix.Objects.DispatchOrder.PPayload () 
                    {
                        cTipo = "V",
                        trto = 1,
                        suc_orig = productTransaction.Deposit.ExternalCode,
                        
                        id_persona = productTransaction.UserId ?? 0,
                        ncta = productTransaction.Customer.ExternalCode ,
                        nsuc_entrega = productTransaction.Destination?.ExternalCode ,
                        fecha = productTransaction.DocumentDate.ToString("yyyy-MM-dd"),
                        pto_vta = productTransaction.Deposit.ExternalCode,
                        nro_doc = productTransaction.DocumentNumber,
                        deposito_origen = productTransaction.Deposit.ExternalCode,
                        deposito_destino = null,
                        referencia = "",
                        observaciones = "",
                        fecha_descarga = null,
                        valor_declarado = 0,
                        cta_comitente = null,
                        cd_pago = productTransaction.PaymentMethod.ExternalCode ,
                        vendedor = productTransaction.SalesAgent.Code ,
                        cd_bonificacion = productTransaction.Deadline.ExternalCode ,
                        moneda_fac = productTransaction.Currency.Code ,

                        items = new List<Objects.DispatchOrder.Item>()
                    }
                };


                List<EllarixException> rowsExceptions = new List<EllarixException>();

                List<ProductTransactionRow> productTransactionRows = await _getProductTransactionRows(dbContext, productTransaction);

                // A failing row does not stop the loop: its EllarixExceptions entries are
                // collected and the remaining rows are still tried, so one error reports every bad
                // row. Other exception types leave the loop at once.
                foreach(var ptr in productTransactionRows)
                {
                    try
                    {
                        Objects.DispatchOrder.Item productTransactionRowBody = await _buildRowBody(ptr, dbContext);
                        productTransactionRoot.p_payload.items.Add(productTransactionRowBody);
                    }
                    catch(EllarixExceptions ex)
                    {
                        rowsExceptions.AddRange(ex.Exceptions);
                    }
                }
            
                // The payload is returned only when no row failed.
                if (rowsExceptions.Any())
                    throw new EllarixExceptions(rowsExceptions);

                return productTransactionRoot;
            }
        }

        /// <summary>
        /// The includes are chained onto the id filter one by one. FirstOrDefaultAsync yields null
        /// for an unknown id, and the first dereference in _buildBody then throws.
        /// </summary>
        private static async Task<ProductTransaction> _getProductTransaction(ErpDatabaseContainer dbContext, int id)
        {
                IQueryable<ProductTransaction> queryToProductTransaction = dbContext.ProductTransactions.Where(x => x.Id == id);

                foreach (string include in DefaultIncludes)
                    queryToProductTransaction = queryToProductTransaction.Include(include);

                return await queryToProductTransaction.Where(x => x.Id == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Rows come from the already loaded collection, in memory. Soft-deleted rows are skipped
        /// and the rest are sorted by RowNumber, which also becomes each item's rg.
        /// </summary>
        private static async Task<List<ProductTransactionRow>> _getProductTransactionRows(ErpDatabaseContainer dbContext, ProductTransaction productTransaction)
        {
            return productTransaction.ProductTransactionRows
                .Where(x => x.IsDeleted == false)
                .OrderBy(x => x.RowNumber)
                .ToList();
        }
        /// <summary>
        /// The article code returned by the product upsert becomes the item code. A missing
        /// quantity or unit price goes out as 0, and the price currency is the transaction's
        /// currency.
        /// </summary>
        private static async Task<Objects.DispatchOrder.Item> _buildRowBody(ProductTransactionRow productTransactionRow, ErpDatabaseContainer dbContext)
        {
            string result = await Api.CreateOrUpdateProduct(productTransactionRow.ProductId);
            return new Objects.DispatchOrder.Item { 
                rg = productTransactionRow.RowNumber, 
                cod_artic = result, 
                nom_art = productTransactionRow.Description1, 
                cod_um = productTransactionRow.InvoiceMeasureUnit.ExternalCode, 
                nom_um = productTransactionRow.InvoiceMeasureUnit.Description,
                cantidad = productTransactionRow.InvoiceQuantity ?? 0, 
                observaciones = "", 
                pbon_l = 0, 
                precio_ut = productTransactionRow.InvoiceValuePerUnit ?? 0, 
                moneda_precio = productTransactionRow.ProductTransaction.Currency.Code, 
                ajuste = 0
            };
        }
    }
}
