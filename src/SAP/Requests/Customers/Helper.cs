/*
 * Imports pending SAP customer rows into the ERP Customers table. SyncPendingCustomers reads the
 * rows through SAP_GetCustomers. For each row, _createOrUpdate first resolves lookup ids through
 * the sibling helpers, then copies properties onto a matched or new customer and saves it in its
 * own context. After every row, whether it succeeded or failed, the row is marked processed in
 * SAP_Customers. A CyroNorion log row is also written, unless a single-code caller asked for a
 * callback instead. The errors of all rows are gathered and thrown together at the end.
 */
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System.Data.Entity;
using MathExtendeds = ERP.Domain.Utilities.MathExtensions.MathExtensions;
using System.Collections.Generic;
using CyroNor.SAP.Objects.Customers;
using System;
using System.Linq;
using System.Text.Json;
using System.Data.SqlClient;

namespace CyroNor.SAP.Requests.Customers
{
    public static class Helper
    {
        /// <summary>
        /// Imports only cyroNorion.ImportCode, writes no new log row, and puts the resulting
        /// customer Id into the passed object's TableRecordId.
        /// </summary>
        public static async Task SyncPendingCustomers(CyroNorion cyroNorion)
        {
            await SyncPendingCustomers(cyroNorion.ImportCode, false, (id) =>
            {
                cyroNorion.TableRecordId = id;
            });
        }
        /// <summary>
        /// With no specificCode all pending rows are imported and logged; with one,
        /// createCyroNorionRecord false hands the Id to singleCallback instead of writing a log row.
        /// </summary>
        public static async Task SyncPendingCustomers(string specificCode = null, bool createCyroNorionRecord = true, Action<int> singleCallback = null)
        {
            // The configuration is read before any row is touched, so a missing or invalid
            // configuration file stops the whole sync.
            var updateFields = BaseHelper.GetConfiguration("Customers");
            var sapCustomers = new List<SAPCustomer>();
            try { sapCustomers = await _getPendingCustomers(specificCode); }
            catch (Exception ex) { throw new SAPExceptions("Error on reading SAP_Customers", ex.Message); }
            // An empty result is treated as an error, including when specificCode matches no
            // pending row.
            if (!sapCustomers.Any())
                throw new SAPExceptions("Nothing to read from SAP_Customers", "");
            var rowsExceptions = new List<SAPException>();
            // This context only receives log rows; each customer is saved in a separate context
            // inside _createOrUpdate.
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                foreach (var sapCustomer in sapCustomers)
                {
                    try
                    {
                        var dbCustomerId = await _createOrUpdate(sapCustomer, updateFields);
                        // A log row is written when no specific code is given or when
                        // createCyroNorionRecord is true. Only a single-code call with false goes
                        // to the callback.
                        if(String.IsNullOrEmpty(specificCode) | createCyroNorionRecord)
                        {
                            dbContext.CyroNorions.Add(new CyroNorion()
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SAP#Customers",
                                TableRecordId = dbCustomerId,
                                Read = true,
                                Processed = true,
                                ErrorMessage = string.Empty
                            });
                            await dbContext.SaveChangesAsync();
                        }
                        else
                        {
                            if (singleCallback != null)
                                singleCallback.Invoke(dbCustomerId);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Marks where this row's errors begin in the shared list, so the log below
                        // serializes only this customer's errors. For example, with 3 earlier
                        // errors and 2 new ones, Skip(3) gives the 2 new ones.
                        var firstCustomerException = rowsExceptions.Count;
                        if (ex is SAPExceptions)
                            rowsExceptions.AddRange((ex as SAPExceptions).Exceptions);
                        else
                            rowsExceptions.AddRange(new SAPExceptions("Error on creating/updating", ex.Message).Exceptions);

                        // A failed row is logged with TableRecordId -1 and the SAP code, so it can
                        // be traced without a customer Id.
                        if (String.IsNullOrEmpty(specificCode) | createCyroNorionRecord)
                        {
                            dbContext.CyroNorions.Add(new CyroNorion()
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SAP#Customers",
                                TableRecordId = -1,
                                Read = true,
                                Processed = true,
                                ImportCode = sapCustomer.Code,
                                ErrorMessage = JsonSerializer.Serialize(rowsExceptions.Skip(firstCustomerException).Select(x => new { sapCustomer.Code, x.Title, x.SolmelioMessage }))
                            });
                            await dbContext.SaveChangesAsync();
                        }
                    }

                    // Runs after success and after failure alike. It sets LastUpdated and
                    // Processed = 1 only on rows with this code that are still unprocessed.
                    await _callBackCustomer(sapCustomer.Code);
                }
                // Thrown after every row has been handled and logged, so customers that were saved
                // stay committed while the caller receives the errors of all failing rows.
                if (rowsExceptions.Any())
                    throw new SAPExceptions(rowsExceptions);
            }
        }
        private static async Task<List<SAPCustomer>> _getPendingCustomers(string specificCode = null)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                return await dbContext.Database.SqlQuery<SAPCustomer>(@"SELECT * FROM dbo.SAP_GetCustomers(@p0)", specificCode).ToListAsync();
        }
        private static async Task _callBackCustomer(string code)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                await dbContext.Database.ExecuteSqlCommandAsync("UPDATE dbo.SAP_Customers SET LastUpdated = @p0, Processed = @p1 WHERE Code = @p2 AND Processed = 0", DateTime.Now, 1, code);
        }
        /// <summary>
        /// Looks for an existing customer by Code first, then by VatNumber, and otherwise creates a
        /// new one. A new customer gets every writable property copied from the SAP row. An
        /// existing one gets only the properties named in updateFields.
        /// </summary>
        private static async Task<int> _createOrUpdate(SAPCustomer sapCustomer, List<string> updateFields)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                var customer = await dbContext.Customers
                                              .Where(x => x.Code == sapCustomer.Code)
                                              .FirstOrDefaultAsync();
                if(customer == null)
                    customer = await dbContext.Customers
                                              .Where(x => x.VatNumber == sapCustomer.VatNumber)
                                              .FirstOrDefaultAsync();

                if (customer == null)
                    customer = new Customer();

                // Lookup ids are resolved before the copy so that the resolved ids are copied too.
                // If any lookup fails, this throws and nothing is saved for this customer.
                sapCustomer = await _parseSapCustomer(sapCustomer);

                // Properties are matched by name through reflection, so every writable Customer
                // property must have a readable property of the same name on SAPCustomer;
                // otherwise GetProperty returns null and the copy throws.
                foreach (var item in customer.GetType().GetProperties().Where(x => x.CanWrite))
                {
                    var createItem = false;
                    if (customer.IsNew)
                        createItem = true;
                    if (!customer.IsNew && updateFields.Contains(item.Name))
                        createItem = true;
                    if (createItem)
                        customer.GetType().GetProperty(item.Name).SetValue(customer, sapCustomer.GetType().GetProperty(item.Name).GetValue(sapCustomer));
                }

                if (dbContext.Entry(customer).State == System.Data.Entity.EntityState.Detached)
                    dbContext.Customers.Add(customer);

                await BaseHelper.SaveChanges(dbContext);

                return customer.Id;
            }
        }
        /// <summary>
        /// Each lookup runs only when the row has no id yet (null or zero). Failures are collected
        /// rather than stopping the method, so one call reports every bad lookup. Each helper saves
        /// its own entity at once, so lookups that succeeded remain created even if another one
        /// fails.
        /// </summary>
        private static async Task<SAPCustomer> _parseSapCustomer(SAPCustomer sapCustomer)
        {
            var rowsExceptions = new List<SAPException>();
            if (MathExtendeds.IsNullOrZero(sapCustomer.PaymentMethodId))
            {
                try { sapCustomer.PaymentMethodId = await CyroNor.SAP.Requests.PaymentMethods.Helper.CreateOrUpdate(sapCustomer.SAP_PaymentMethodCode, sapCustomer.SAP_PaymentMethodDescription); }
                catch (SAPExceptions ex) { rowsExceptions.AddRange(ex.Exceptions); }
            }

            if (MathExtendeds.IsNullOrZero(sapCustomer.DeadlineId))
            {
                try { sapCustomer.DeadlineId = await CyroNor.SAP.Requests.Deadlines.Helper.CreateOrUpdate(sapCustomer.SAP_DeadlineCode, sapCustomer.SAP_DeadlineDescription); }
                catch (SAPExceptions ex) { rowsExceptions.AddRange(ex.Exceptions); }
            }
            // The VAT helper returns null for an empty code, which leaves VatId null.
            if (MathExtendeds.IsNullOrZero(sapCustomer.VatId))
            {
                try { sapCustomer.VatId = await CyroNor.SAP.Requests.Vats.Helper.CreateOrUpdate(sapCustomer.SAP_VatCode, sapCustomer.SAP_VatDescription); }
                catch (SAPExceptions ex) { rowsExceptions.AddRange(ex.Exceptions); }
            }

            if (MathExtendeds.IsNullOrZero(sapCustomer.CurrencyId))
            {
                try { sapCustomer.CurrencyId = await CyroNor.SAP.Requests.Currencies.Helper.CreateOrUpdate(sapCustomer.SAP_CurrencyCode); }
                catch (SAPExceptions ex) { rowsExceptions.AddRange(ex.Exceptions); }
            }

            // The sales agent helper returns null for an empty code, which leaves SalesAgentId
            // null.
            if (MathExtendeds.IsNullOrZero(sapCustomer.SalesAgentId))
            {
                try { sapCustomer.SalesAgentId = await CyroNor.SAP.Requests.SalesAgents.Helper.CreateOrUpdate(sapCustomer.SAP_SalesAgentCode, sapCustomer.SAP_SalesAgentDescription); }
                catch (SAPExceptions ex) { rowsExceptions.AddRange(ex.Exceptions); }
            }

            if (MathExtendeds.IsNullOrZero(sapCustomer.CarriageTypeId))
            {
                try { sapCustomer.CarriageTypeId = await CyroNor.SAP.Requests.CarriageTypes.Helper.CreateOrUpdate(sapCustomer.SAP_CarriageTypeCode, sapCustomer.SAP_CarriageTypeCode); }
                catch (SAPExceptions ex) { rowsExceptions.AddRange(ex.Exceptions); }
            }

            if (MathExtendeds.IsNullOrZero(sapCustomer.TransportTypeId))
            {
                try { sapCustomer.TransportTypeId = await CyroNor.SAP.Requests.TransportTypes.Helper.CreateOrUpdate(sapCustomer.SAP_TransportTypeCode, sapCustomer.SAP_TransportTypeCode); }
                catch (SAPExceptions ex) { rowsExceptions.AddRange(ex.Exceptions); }
            }

            if (MathExtendeds.IsNullOrZero(sapCustomer.CommercialId))
            {
                try { sapCustomer.CommercialId = await CyroNor.SAP.Requests.Commercials.Helper.CreateOrUpdate(sapCustomer.SAP_CommercialCode, sapCustomer.SAP_CommercialDescription); }
                catch (SAPExceptions ex) { rowsExceptions.AddRange(ex.Exceptions); }
            }

            if (rowsExceptions.Any())
                throw new SAPExceptions(rowsExceptions);
            return sapCustomer;
        }
    }
}
