/*
 * Bridges the ERP database and the SAP service layer. Each static method opens its own
 * ErpDatabaseContainer when it needs local rows, passes codes or ids to the Requests helpers, and
 * for documents writes the returned numbers and dates back to the local row. Authenticate confirms
 * that SapClient holds a session token, which SapClient.Get then sends as a cookie on every later
 * client. Dispatch orders and invoices are posted only while their local number field is empty,
 * and can be followed by SetStandardSalesCostPerUnit and then SendStandardSalesCostPerUnit.
 */
using ERP.Domain.Reporting.Model.OperationalReports;
using System;
using System.Data.Entity;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using static ERP.Domain.Extensions.HttpExtensions;

namespace CyroNor.ApiSAP
{
    public class Api
    {
        /// <summary>
        /// Each empty or null argument falls back to its SapManager setting, so calling with no
        /// arguments logs in with the configured company database and credentials.
        /// </summary>
        public static async Task<string> Authenticate(string companyDb = "", string userName = "", string password = "")
        {
            if (string.IsNullOrEmpty(companyDb))
            {
                companyDb = SapManager.CompanyDb;
            }

            if (string.IsNullOrEmpty(userName))
            {
                userName = SapManager.Username;
            }

            if (string.IsNullOrEmpty(password))
            {
                password = SapManager.Password;
            }

            var response = await Requests.Authentication.Helper.Authenticate(Requests.Authentication.Helper.BuildBody(companyDb, userName, password));
            // Success needs both a non-null response and a token already stored in SapClient; if
            // either is missing, a SapException is thrown rather than false returned.
            if (response != null && SapClient.IsAuthenticated)
            {
                return "SessionId: " + response.SessionId;
            }
            else
            {
                throw new Requests.SapException("AuthenticationError", "Failed To Login");
            }
        }

        public static async Task<string> GetCustomer(int customerId)
        {
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // FirstAsync throws InvalidOperationException when no customer has this id, before
                // any request is sent.
                var customer = await dbContext.Customers.Where(x => x.Id == customerId).FirstAsync();

                var objects = await Requests.Customer.Helper.Get(customer.Code);

                // Only the first match's CardCode is returned, and an empty value array throws at
                // the index.
                return objects.value[0].CardCode;
            }
        }


        public static async Task<int> GetCustomers()
        {
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // The count is the length of the value array in the single response object
                // returned by the helper.
                var objects = await Requests.Customer.Helper.Get();

                return objects.value.Length;
            }
        }


        public static async Task<string> GetSupplier(int supplierId)
        {
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var supplier = await dbContext.Suppliers.Where(x => x.Id == supplierId).FirstAsync();

                var objects = await Requests.Supplier.Helper.Get(supplier.Code);

                return objects.value[0].CardCode;
            }
        }


        public static async Task<int> GetSuppliers()
        {
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var objects = await Requests.Supplier.Helper.Get();

                return objects.value.Length;
            }
        }


        public static async Task<bool> StoreCustomerRiskInfos(int customerId, DateTime atDate)
        {
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // FirstOrDefaultAsync gives null for an unknown id, so a null code is passed on
                // and the helper decides the result.
                var customer = await dbContext.Customers.Where(x => x.Id == customerId).FirstOrDefaultAsync();
                return await Requests.Customer.Helper.GetAndStoreRiskInfos(customer?.Code, atDate);
            }
        }


        public static async Task<bool> StoreBulkCustomerRiskInfos(DateTime atDate)
        {
            return await Requests.Customer.Helper.GetAndStoreBulkRiskInfos(atDate);
        }

        public static async Task<bool> CreateOrUpdateProduct(int productId)
        {
            var response = await Requests.Product.Helper.CreateOrUpdate(productId);
            // True only when the response carries no error object.
            return response.error == null;
        }

        public static async Task<bool> CreateOrUpdateDispatchOrder(int productTransactionId, bool performStandardSalesCostOperations)
        {
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var productTransaction = await dbContext.ProductTransactions.Where(x => x.Id == productTransactionId).FirstAsync();

                // A non-empty InvoiceNumber marks the transaction as already posted, so no new SAP
                // document is created; the cost steps below still run if requested.
                if (string.IsNullOrEmpty(productTransaction.InvoiceNumber))
                {
                    var response = await Requests.DispatchOrder.Helper.CreateOrUpdate(productTransactionId);

                    if (response == null)
                    {
                        throw new Requests.SapExceptions("Request Error", "No Response");
                    }
                    else if (response.error != null)
                    {
                        throw new Requests.SapExceptions("SAP Error", response.error.message.value);
                    }


                    // DocNum becomes the local invoice number, so a second call for this
                    // transaction skips the request above.
                    productTransaction.InvoiceNumber = response.DocNum.ToString();
                    // DateTime.Parse uses the current culture and throws FormatException on a date
                    // string it cannot read, which leaves the row unsaved.
                    productTransaction.InvoiceDate = DateTime.Parse(response.DocDate);
                    productTransaction.PaymentDate = DateTime.Parse(response.DocDueDate);
                    // The state id comes from configuration, so the Accounted state is whatever
                    // integer that setting holds.
                    productTransaction.StateId = ERP.Domain.Components.AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Accounted");
                    // SaveChangesAsync returns the number of written entities, so this throws only
                    // on a return of exactly -1.
                    if ((await dbContext.SaveChangesAsync()) == -1)
                    {
                        throw new Requests.SapExceptions("Save Error", $"Cannot save {productTransaction.InvoiceNumber} invoice number on {productTransaction.DocumentNumber}");
                    }

                }
            }

            // These run after the context above is disposed, and each opens its own context. The
            // Set step saves its costs before the Send step starts; isRevert is false here.
            if (performStandardSalesCostOperations)
            {
                await SetStandardSalesCostPerUnit(productTransactionId, false);
                await SendStandardSalesCostPerUnit(productTransactionId, false, false);
            }

            return true;
        }



        public static async Task<bool> CreateOrUpdateInvoice(int invoiceId, bool performStandardSalesCostOperations)
        {
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var invoice = await dbContext.Invoices.Where(x => x.Id == invoiceId).FirstAsync();

                // An existing FiscalNumber means the invoice was already posted; only the cost
                // steps can still run.
                if (string.IsNullOrEmpty(invoice.FiscalNumber))
                {

                    var response = await Requests.Invoice.Helper.CreateOrUpdate(invoiceId);

                    if (response == null)
                    {
                        throw new Requests.SapExceptions("Request Error", "No Response");
                    }
                    else if (response.error != null)
                    {
                        throw new Requests.SapExceptions("SAP Error", response.error.message.value);
                    }

                    invoice.FiscalNumber = response.DocNum.ToString();
                    // PaymentDate and ExpirationDate both take the same DocDueDate value.
                    invoice.PaymentDate = DateTime.Parse(response.DocDueDate);
                    invoice.ExpirationDate = DateTime.Parse(response.DocDueDate);
                    invoice.StateId = ERP.Domain.Components.AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Accounted");
                    if ((await dbContext.SaveChangesAsync()) == -1)
                    {
                        throw new Requests.SapExceptions("Save Error", $"Cannot save {invoice.FiscalNumber} fiscal number on {invoice.DocumentNumber}");
                    }
                }
                    
            }

            if (performStandardSalesCostOperations)
            {
                // isInvoice is true here, so the id is treated as an invoice id rather than a
                // product transaction id.
                await SetStandardSalesCostPerUnit(invoiceId, true);
                await SendStandardSalesCostPerUnit(invoiceId, true, false);
            }


            return true;
        }




        public static async Task<bool> CreateOrUpdateCreditNote(int productTransactionId)
        {
            var response = await Requests.CreditNote.Helper.CreateOrUpdate(productTransactionId);

            // Unlike the dispatch order and invoice paths, a SAP error here gives false instead of
            // an exception, and nothing is written locally.
            return response.error == null;
        }


        public static async Task<bool> StoreCreditNotes(DateTime fromDate, DateTime toDate)
        {
            // Returns the helper's own success flag for the whole date range.
            return await Requests.CreditNote.Helper.TryGetAndStore(fromDate, toDate);
        }


        public static async Task<bool> SetStandardSalesCostPerUnit(int id, bool isInvoice)
        {
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                await Requests.BaseHelper.SetStandardSalesCostPerUnit(dbContext, id, isInvoice);

                // True when at least one row was written; false when no row got a new cost.
                return (await dbContext.SaveChangesAsync()) > 0;
            }
        }


        public static async Task<bool> SetProductionOrderRowStandardCostPerUnit(int id)
        {
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                await Requests.BaseHelper.SetProductionOrderRowStandardCostPerUnit(dbContext, id);

                // True only when exactly one entity is saved; for example, zero changes or two
                // changed rows both give false.
                return (await dbContext.SaveChangesAsync()) == 1;
            }
        }


        public static async Task<bool> SendStandardSalesCostPerUnit(int id, bool isInvoice, bool isRevert)
        {
            var response = await Requests.StandardSalesCostPerUnit.Helper.CreateOrUpdate(id, isInvoice, isRevert);

            // A missing response or an SAP error is thrown as SapExceptions, so this method
            // returns true or throws and never returns false.
            if (response == null)
            {
                throw new Requests.SapExceptions("Request StandardSalesCost Error", "No Response");
            }
            else if (response.error != null)
            {
                throw new Requests.SapExceptions("SAP Error", response.error.message.value);
            }

            return true;
        }
    }
}
