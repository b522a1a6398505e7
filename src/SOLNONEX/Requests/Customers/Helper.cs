/*
 * Imports pending customer rows from the SOLNONEX source into the ERP database.
 * SyncPendingCustomers reads the rows through a database function and groups them by Code. For
 * each group, _createOrUpdate finds or builds the Customer and its per-series records, using
 * lookup ids that _parseSOLNONEXCustomer has resolved first. Each group then gets either a
 * CyroNorions log row or a callback with its id, and its source rows are marked as updated whether
 * it succeeded or failed. Errors from all groups are collected and thrown together at the end, so
 * one bad customer does not stop the others.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Utilities.MathExtensions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using CyroNor.SOLNONEX.Objects.Customers;

namespace CyroNor.SOLNONEX.Requests.Customers
{
    public static class Helper
    {
        /// <summary>
        /// Processes one queued CyroNorion. Its ImportCode selects the customer and, because
        /// createCyroNorionRecord is false, the resulting id is written back to that object's
        /// TableRecordId instead of adding a new log row. If ImportCode is null or empty, every
        /// pending customer is processed and log rows are added, so the callback never runs.
        /// </summary>
        public static async Task SyncPendingCustomers(CyroNorion cyroNorion) => await SyncPendingCustomers(cyroNorion.ImportCode, false, (int id) => { cyroNorion.TableRecordId = id; });

        /// <summary>
        /// specificCode limits the read to one customer code, and null reads all pending rows. The
        /// method throws SOLNONEXExceptions when reading fails, when nothing is pending, or after
        /// the loop when any group failed. Groups processed before a failure stay saved and logged.
        /// </summary>
        public static async Task SyncPendingCustomers(string specificCode = null, bool createCyroNorionRecord = true, Action<int> singleCallback = null)
        {
            //..1. Leggo la configurazione
            var configuration = BaseHelper.GetConfiguration("Customers");

            //..2. Reperisco i clienti da SOLNONEX_Customers
            List<SOLNONEXCustomer> SOLNONEXCustomers = null;
            try
            {
                SOLNONEXCustomers = await _getPendingCustomers(specificCode);
            }
            catch (Exception ex)
            {
                // Only the inner exception's message is kept; its type and stack trace are not
                // carried on.
                throw new SOLNONEXExceptions("Error on reading SOLNONEX_Customers", ex.Message);
            }

            // An empty result is raised as an error rather than returning quietly, so a caller
            // asking for a specific code learns that it had no pending rows.
            if (!SOLNONEXCustomers.Any())
                throw new SOLNONEXExceptions("Nothing to read from SOLNONEX_Customers", string.Empty);

            //..3. Inserimento o percorso aggiornamento clienti
            var rowsExceptions = new List<SOLNONEXException>();
            // This context only writes CyroNorions log rows; customer data is saved by
            // _createOrUpdate in its own context. Rows that share a Code are grouped so that one
            // customer is built from all its per-series rows.
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                //Raggruppo i record anagrafici per codice
                foreach (var groupedSolnonexCustomers in SOLNONEXCustomers.GroupBy(x => x.Code).ToList())
                {
                    try
                    {
                        //..3.3. Creo o aggiorno il cliente
                        int id = await _createOrUpdate(groupedSolnonexCustomers, configuration);

                        // This uses the non-short-circuit |, so both sides are evaluated. A log
                        // row is written unless a specific code was requested and
                        // createCyroNorionRecord is false; only in that case does the caller
                        // get the id through the callback.
                        if (string.IsNullOrEmpty(specificCode) | createCyroNorionRecord)
                        {
                            //..3.4. Inserisco record in tabella CyroNorions
                            dbContext.CyroNorions.Add(new CyroNorion
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SOLNONEX#Customers",
                                TableRecordId = id,
                                Read = true,
                                Processed = true,
                                ErrorMessage = string.Empty
                            });
                            // Saving inside the loop commits each group's log row right away, so
                            // it is kept even if a later group fails.
                            await dbContext.SaveChangesAsync();
                        }
                        else
                        {
                            // This branch is reached only for a specific code with
                            // createCyroNorionRecord false, where the caller records the id
                            // itself.
                            singleCallback?.Invoke(id);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This marks where this group's errors start. Example: if earlier groups
                        // added 3 errors, Count is 3, this group's errors go in from index 3, and
                        // Skip(3) below serializes only them.
                        int firstGroupError = rowsExceptions.Count;
                        // A SOLNONEXExceptions already carries a list of row errors; any other
                        // exception is wrapped into a single entry built from its message.
                        if (ex is SOLNONEXExceptions exceptions)
                            rowsExceptions.AddRange(exceptions.Exceptions);
                        else
                            rowsExceptions.AddRange(new SOLNONEXExceptions("Error on creating/updating", ex.Message).Exceptions);

                        if (string.IsNullOrEmpty(specificCode) | createCyroNorionRecord)
                        {
                            // Failure rows use TableRecordId -1 and keep the group's code in
                            // ImportCode. The group's errors are stored as JSON objects with Code,
                            // Title and DynaMessage.
                            dbContext.CyroNorions.Add(new CyroNorion()
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SOLNONEX#Customers",
                                TableRecordId = -1,
                                Read = true,
                                Processed = true,
                                ImportCode = groupedSolnonexCustomers.First().Code,
                                ErrorMessage = System.Text.Json.JsonSerializer.Serialize(rowsExceptions.Skip(firstGroupError).Select(x => new { Code = groupedSolnonexCustomers.First().Code, x.Title, x.DynaMessage }))
                            });
                            await dbContext.SaveChangesAsync();
                        }
                    }

                    //..3.5. CallBack Cliente per batch
                    await _callBackCustomer(groupedSolnonexCustomers.First().Code);
                }

                //..4. Se ci sono errori esco
                if (rowsExceptions.Any())
                    throw new SOLNONEXExceptions(rowsExceptions);
            }
        }

        /// <summary>
        /// Reads pending rows from the table-valued function dbo.SOLNONEX_GetCustomers, passing
        /// specificCode as its only argument. The result columns are mapped by name onto
        /// SOLNONEXCustomer properties.
        /// </summary>
        private static async Task<List<SOLNONEXCustomer>> _getPendingCustomers(string specificCode = null)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                return await dbContext.Database.SqlQuery<SOLNONEXCustomer>("SELECT * FROM dbo.SOLNONEX_GetCustomers(@p0)", specificCode).ToListAsync();
        }

        /// <summary>
        /// Called for every group after its try/catch, so source rows are marked even when the
        /// group failed. An exception here is outside that catch and ends SyncPendingCustomers.
        /// </summary>
        private static async Task _callBackCustomer(string code)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                const string query = "UPDATE dbo.SOLNONEX_Customers SET Aggiornato = @p1 WHERE CodiceBusiness = @p2 AND Aggiornato = 0";
                // Positional arguments bind to @p0, @p1 and @p2 in order, so Aggiornato is set to
                // 1 and rows are matched on CodiceBusiness = code. The Aggiornato = 0 condition
                // limits the update to rows not yet marked.
                await dbContext.Database.ExecuteSqlCommandAsync(query, DateTime.Now, 1, code);
            }
        }

        /// <summary>
        /// Finds or creates the Customer for one group and copies the parsed row onto it. It fills
        /// CustomerSeries when the group has several rows, then saves and returns the Id that holds
        /// after the save.
        /// </summary>
        private static async Task<int> _createOrUpdate(IGrouping<string, SOLNONEXCustomer> groupedSolnonexCustomers, List<string> configurationFields)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var defaultSeriesExternalCode = dbContext.Series.Where(x => x.IsDefault && !x.IsDeleted).Select(x => x.ExternalCode).FirstOrDefault();
                // The row used for the customer itself is the first one with no company code or
                // with the default series' external code. If no row qualifies, First throws and
                // the caller records the group as failed.
                var SOLNONEXCustomer = groupedSolnonexCustomers.Where(x => x.SOLNONEX_CodiceDitta == null | x.SOLNONEX_CodiceDitta == defaultSeriesExternalCode).First();

                //..Recupero il cliente
                var customer = await dbContext.Customers.Where(x => x.Code == SOLNONEXCustomer.Code).FirstOrDefaultAsync();

                //cerco per PIVA e CF
                if (customer == null)
                {
                    if (!string.IsNullOrEmpty(SOLNONEXCustomer.VatNumber))
                        customer = await dbContext.Customers.Where(x => x.VatNumber == SOLNONEXCustomer.VatNumber).FirstOrDefaultAsync();

                    // A FiscalCode match replaces a VatNumber match, while ?? keeps the VAT match
                    // when the fiscal code finds nothing. Example: if VAT finds customer A and the
                    // fiscal code finds B, the result is B; if the fiscal code finds none, it
                    // stays A.
                    if (!string.IsNullOrEmpty(SOLNONEXCustomer.FiscalCode))
                        customer = await dbContext.Customers.Where(x => x.FiscalCode == SOLNONEXCustomer.FiscalCode).FirstOrDefaultAsync() ?? customer;
                }

                //..Se ditta pelvinex, vado a cercare un anagrafico pelvinex
                if (SOLNONEXCustomer.SOLNONEX_CodiceDitta == "PELVINEX")
                {
                    // The chosen row's company code is null or the default series' code, so this
                    // branch runs only when that default code equals this literal. The earlier
                    // result is discarded and the Code, VAT, fiscal-code search is repeated,
                    // restricted to customers with no InvoiceCustomerId.
                    customer = await dbContext.Customers.Where(x => x.Code == SOLNONEXCustomer.Code && x.InvoiceCustomerId == null).FirstOrDefaultAsync();

                    //cerco per PIVA e CF
                    if (customer == null)
                    {
                        if (!string.IsNullOrEmpty(SOLNONEXCustomer.VatNumber))
                            customer = await dbContext.Customers.Where(x => x.VatNumber == SOLNONEXCustomer.VatNumber && x.InvoiceCustomerId == null).FirstOrDefaultAsync();

                        if (!string.IsNullOrEmpty(SOLNONEXCustomer.FiscalCode))
                            customer = await dbContext.Customers.Where(x => x.FiscalCode == SOLNONEXCustomer.FiscalCode && x.InvoiceCustomerId == null).FirstOrDefaultAsync() ?? customer;
                    }
                }

                if (customer == null)
                    customer = new Customer();

                // Lookup ids are resolved before copying so that the copied values include them. A
                // lookup failure throws here, and nothing is saved for the group.
                SOLNONEXCustomer = await _parseSOLNONEXCustomer(SOLNONEXCustomer);

                bool update;
                foreach (var property in customer.GetType().GetProperties().Where(x => x.CanWrite))
                {
                    update = false;

                    // A new customer receives every writable property; an existing one receives
                    // only the properties named in the configuration list, so unlisted fields keep
                    // their ERP values.
                    if (customer.IsNew)
                        update = true;

                    if (!customer.IsNew && (configurationFields.Contains(property.Name)))
                        update = true;

                    if (update)
                        customer.GetType().GetProperty(property.Name).SetValue(customer, SOLNONEXCustomer.GetType().GetProperty(property.Name.Replace("DYNA_", string.Empty)).GetValue(SOLNONEXCustomer));
                }

                // With a single row, no CustomerSeries records are read or written.
                if (groupedSolnonexCustomers.Count() > 1)
                {
                    foreach (var SOLNONEXCustomerSeries in groupedSolnonexCustomers)
                    {
                        // An existing link is matched on this customer's Id, the row's SeriesId
                        // and not being deleted; otherwise a new one is filled.
                        var customerSeries = await dbContext.CustomerSeries.Where(x => x.CustomerId == customer.Id).Where(x => x.SeriesId == SOLNONEXCustomerSeries.SeriesId).Where(x => x.IsDeleted == false).FirstOrDefaultAsync();
                        if (customerSeries == null)
                            customerSeries = new CustomerSeries();

                        // The row already parsed for the customer is the same object here, so any
                        // ids it received then are already set and are skipped by the IsNullOrZero
                        // checks.
                        var parsedSOLNONEXCustomerSeries = await _parseSOLNONEXCustomer(SOLNONEXCustomerSeries);

                        bool updateFromObject;
                        foreach (var property in customerSeries.GetType().GetProperties().Where(x => x.CanWrite))
                        {
                            updateFromObject = false;

                            if (customerSeries.IsNew)
                                updateFromObject = true;

                            if (!customerSeries.IsNew && (configurationFields.Contains(property.Name)))
                                updateFromObject = true;

                            // Names are used unchanged here, and properties the source row lacks
                            // are skipped rather than failing.
                            if (updateFromObject && (parsedSOLNONEXCustomerSeries.GetType().GetProperty(property.Name)) != null)
                                customerSeries.GetType().GetProperty(property.Name).SetValue(customerSeries, parsedSOLNONEXCustomerSeries.GetType().GetProperty(property.Name).GetValue(parsedSOLNONEXCustomerSeries));
                        }

                        // A new link is attached through the customer's collection so that it is
                        // inserted together with the customer.
                        if (dbContext.Entry(customerSeries).State == System.Data.Entity.EntityState.Detached)
                            customer.CustomerSeries.Add(customerSeries);
                    }
                }

                // Only a customer not yet tracked is added; a loaded one is already tracked and
                // gets updated by the save.
                if (dbContext.Entry(customer).State == System.Data.Entity.EntityState.Detached)
                    dbContext.Customers.Add(customer);

                await BaseHelper.SaveChanges(dbContext);

                // The Id is read after saving, so a newly inserted customer returns its stored
                // key.
                return customer.Id;
            }
        }

        /// <summary>
        /// Fills each missing lookup id, one that is null or zero, by creating or updating the
        /// related record from the row's codes and descriptions. The row is changed in place and
        /// returned; ids that are already set are left alone.
        /// </summary>
        private static async Task<SOLNONEXCustomer> _parseSOLNONEXCustomer(SOLNONEXCustomer SOLNONEXCustomer)
        {
            //..1.2. Inserimento o percorso aggiornamento dei dati di anagrafica (PAYMENT-METHODS, DEADLINES, VATS, BANKS, CURRENCIES, SALES-AGENTS)
            var rowsExceptions = new List<SOLNONEXException>();
            if (SOLNONEXCustomer.PaymentMethodId.IsNullOrZero())
                try
                {
                    SOLNONEXCustomer.PaymentMethodId = await CyroNor.SOLNONEX.Requests.PaymentMethods.Helper.CreateOrUpdate(SOLNONEXCustomer.SOLNONEX_PaymentMethodCode, SOLNONEXCustomer.SOLNONEX_PaymentMethodDescription);
                }
                catch (SOLNONEXExceptions ex)
                {
                    // Only SOLNONEXExceptions are collected, so the remaining lookups still run;
                    // any other exception leaves the method at once.
                    rowsExceptions.AddRange(ex.Exceptions);
                }

            if (SOLNONEXCustomer.DeadlineId.IsNullOrZero())
                try
                {
                    SOLNONEXCustomer.DeadlineId = await CyroNor.SOLNONEX.Requests.Deadlines.Helper.CreateOrUpdate(SOLNONEXCustomer.SOLNONEX_DeadlineCode, SOLNONEXCustomer.SOLNONEX_DeadlineDescription);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }

            if (SOLNONEXCustomer.VatId.IsNullOrZero())
                try
                {
                    SOLNONEXCustomer.VatId = await CyroNor.SOLNONEX.Requests.Vats.Helper.CreateOrUpdate(SOLNONEXCustomer.SOLNONEX_VatCode, SOLNONEXCustomer.SOLNONEX_VatDescription);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }

            if (SOLNONEXCustomer.CurrencyId.IsNullOrZero())
                try
                {
                    SOLNONEXCustomer.CurrencyId = await CyroNor.SOLNONEX.Requests.Currencies.Helper.CreateOrUpdate(SOLNONEXCustomer.SOLNONEX_CurrencyCode);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }

            if (SOLNONEXCustomer.SalesAgentId.IsNullOrZero())
                try
                {
                    SOLNONEXCustomer.SalesAgentId = await CyroNor.SOLNONEX.Requests.SalesAgents.Helper.CreateOrUpdate(SOLNONEXCustomer.SOLNONEX_SalesAgentCode, SOLNONEXCustomer.SOLNONEX_SalesAgentDescription);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }

            if (SOLNONEXCustomer.SalesAgent2Id.IsNullOrZero())
                try
                {
                    // The second sales agent uses the same helper as the first, with its own code
                    // and description.
                    SOLNONEXCustomer.SalesAgent2Id = await CyroNor.SOLNONEX.Requests.SalesAgents.Helper.CreateOrUpdate(SOLNONEXCustomer.SOLNONEX_SalesAgent2Code, SOLNONEXCustomer.SOLNONEX_SalesAgent2Description);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }

            if (SOLNONEXCustomer.BankId.IsNullOrZero())
                try
                {
                    SOLNONEXCustomer.BankId = await CyroNor.SOLNONEX.Requests.Banks.Helper.CreateOrUpdate(SOLNONEXCustomer.SOLNONEX_BankDescription, SOLNONEXCustomer.SOLNONEX_BankAbi, SOLNONEXCustomer.SOLNONEX_BankCab, SOLNONEXCustomer.SOLNONEX_AccountNumber, SOLNONEXCustomer.SOLNONEX_Iban);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }

            // Thrown after all lookups have been tried, carrying every collected error. Ids set
            // before the failure remain on the row object.
            if (rowsExceptions.Any())
                throw new SOLNONEXExceptions(rowsExceptions);

            return SOLNONEXCustomer;
        }
    }
}
