/*
 * Imports pending suppliers from the dbo.SOLNONEX_GetSuppliers function into ERP suppliers.
 * SyncPendingSuppliers reads the rows and calls _createOrUpdate for each one. That method finds a
 * matching supplier, resolves related ids through _parseSOLNONEXSupplier, copies properties by
 * reflection and saves in its own context. Each row's outcome can be logged as a CyroNorion
 * record, the row is then flagged in dbo.SOLNONEX_Customers, and the errors from all rows are
 * gathered and thrown together once the loop ends.
 */
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;
using CyroNor.SOLNONEX.Objects.Suppliers;
using CyroNor.SOLNONEX.Requests.Banks;
using CyroNor.SOLNONEX.Requests.Currencies;
using CyroNor.SOLNONEX.Requests.Deadlines;
using CyroNor.SOLNONEX.Requests.PaymentMethods;
using CyroNor.SOLNONEX.Requests.SalesAgents;
using CyroNor.SOLNONEX.Requests.Vats;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace CyroNor.SOLNONEX.Requests.Suppliers
{
    public static class Helper
    {
        /// <summary>
        /// Single-record entry point: the code comes from ImportCode and no log record is written.
        /// When ImportCode is non-empty, the supplier id is only set on the passed object's
        /// TableRecordId, which this method does not save. An empty ImportCode syncs every pending
        /// row and logs each one instead.
        /// </summary>
        public static async Task SyncPendingSuppliers(CyroNorion cyroNorion)
        {
            await SyncPendingSuppliers(cyroNorion.ImportCode, false, (id) =>
            {
                cyroNorion.TableRecordId = id;
            });
        }

        /// <summary>
        /// With no specific code every pending supplier is read and each result is logged; a
        /// specific code logs only when createCyroNorionRecord is true, otherwise the id goes
        /// to singleCallback.
        /// </summary>
        public async static Task SyncPendingSuppliers(string specificCode = null, bool createCyroNorionRecord = true, Action<int> singleCallback = null)
        {
            // Names of the properties that may be overwritten on an existing supplier; a new
            // supplier receives every writable property regardless.
            var updateFields = BaseHelper.GetConfiguration("Suppliers");
            List<SOLNONEXSupplier> pendingSuppliers = null;

            try
            {
                // Read failures are rethrown with only the original message, so the inner
                // exception and its stack trace are dropped.
                pendingSuppliers = await _getPendingSuppliers(specificCode);
            }
            catch (Exception ex)
            {
                throw new SOLNONEXExceptions("Error on reading SOLNONEX_Customers", ex.Message);
            }

            // An empty pending list is reported as an error, so callers must treat "nothing to do"
            // as a thrown SOLNONEXExceptions.
            if (!pendingSuppliers.Any())
            {
                throw new SOLNONEXExceptions("Nothing to read from SOLNONEX_Customers", "");
            }

            var rowsExceptions = new List<SOLNONEXException>();

            // This context only holds log records. Each supplier is saved in a separate context
            // inside _createOrUpdate, so a failed supplier save leaves nothing pending here to
            // break the next log save.
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                foreach (var SOLNONEXSupplier in pendingSuppliers)
                {
                    try
                    {
                        var id = await _createOrUpdate(SOLNONEXSupplier, updateFields);

                        if (string.IsNullOrEmpty(specificCode) || createCyroNorionRecord)
                        {
                            dbContext.CyroNorions.Add(new ERP.Database.CyroNorion()
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SOLNONEX#Suppliers",
                                TableRecordId = id,
                                Read = true,
                                Processed = true,
                                ErrorMessage = string.Empty
                            });

                            // Saved per row, so earlier log records stay stored even if a later
                            // row's callback throws.
                            await dbContext.SaveChangesAsync();
                        }
                        else if (singleCallback != null)
                        {
                            singleCallback(id);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Index where this row's errors start: if earlier rows added 2 entries and
                        // this row adds 3, Skip(2) below picks just those 3.
                        var firstRowError = rowsExceptions.Count;

                        if (ex is SOLNONEXExceptions)
                        {
                            rowsExceptions.AddRange((ex as SOLNONEXExceptions).Exceptions);
                        }
                        else
                        {
                            // Errors of any other type become one entry titled "Error on
                            // creating/updating" that keeps the original message.
                            rowsExceptions.AddRange(new SOLNONEXExceptions("Error on creating/updating", ex.Message).Exceptions);
                        }

                        // rowsExceptions keeps growing across rows, so this log entry serializes
                        // only the errors added for the current row, tagged with its code.
                        if (string.IsNullOrEmpty(specificCode) || createCyroNorionRecord)
                        {
                            // A failed row has no id, so the entry uses TableRecordId -1 and keeps
                            // the supplier code in ImportCode.
                            dbContext.CyroNorions.Add(new CyroNorion()
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SOLNONEX#Suppliers",
                                TableRecordId = -1,
                                Read = true,
                                Processed = true,
                                ImportCode = SOLNONEXSupplier.Code,
                                ErrorMessage = JsonSerializer.Serialize(rowsExceptions.Skip(firstRowError).Select(x => new
                                {
                                    Code = SOLNONEXSupplier.Code,
                                    Title = x.Title,
                                    Message = x.DynaMessage
                                }))
                            });

                            await dbContext.SaveChangesAsync();
                        }
                    }

                    // Runs after success and failure alike and sits outside the try, so failed
                    // rows are flagged too. An error here ends the loop before the remaining rows
                    // are handled and before the gathered errors are thrown.
                    await _callBackCustomer(SOLNONEXSupplier.Code);
                }

                // Thrown only after all rows are handled, so callers get an exception whenever any
                // row failed, even when the other rows were saved.
                if (rowsExceptions.Any())
                {
                    throw new SOLNONEXExceptions(rowsExceptions);
                }
            }
        }

        private async static Task<List<SOLNONEXSupplier>> _getPendingSuppliers(string specificCode = null)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // specificCode is passed as @p0, and the returned columns fill SOLNONEXSupplier
                // properties by name; the list is materialized before the context is disposed.
                return await dbContext.Database.SqlQuery<SOLNONEXSupplier>("SELECT * FROM dbo.SOLNONEX_GetSuppliers(@p0)", specificCode).ToListAsync();
            }
        }

        private async static Task _callBackCustomer(string code)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Placeholders are positional, so @p1 binds to 1 and @p2 to code. Rows with that
                // CodiceBusiness that still have Aggiornato 0 are set to 1, so a repeated call
                // changes nothing.
                await dbContext.Database.ExecuteSqlCommandAsync("UPDATE dbo.SOLNONEX_Customers SET Aggiornato = @p1 WHERE CodiceBusiness = @p2 AND Aggiornato = 0",
                    DateTime.Now, 1, code);
            }
        }

        private async static Task<int> _createOrUpdate(SOLNONEXSupplier SOLNONEXSupplier, List<string> updateFields)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Matching goes by code, then by VAT number, then by fiscal code, and each
                // fallback runs only when its value is non-empty. A row with a new code but a
                // known VAT number updates that supplier instead of adding a new one.
                var supplier = await dbContext.Suppliers.Where(x => x.Code == SOLNONEXSupplier.Code).FirstOrDefaultAsync();

                if (supplier == null)
                {
                    //verifico che non presnete come vatNumber

                    if (!string.IsNullOrEmpty(SOLNONEXSupplier.VatNumber))
                    {
                        supplier = await dbContext.Suppliers.Where(x => x.VatNumber == SOLNONEXSupplier.VatNumber).FirstOrDefaultAsync();
                    }

                    //verifico che non presente come cf

                    if (supplier == null && !string.IsNullOrEmpty(SOLNONEXSupplier.FiscalCode))
                    {
                        supplier = await dbContext.Suppliers.Where(x => x.FiscalCode == SOLNONEXSupplier.FiscalCode).FirstOrDefaultAsync();
                    }
                }

                if (supplier == null)
                {
                    supplier = new ERP.Database.Supplier();
                }

                // Related ids are resolved before copying; if any lookup fails, the gathered
                // exception leaves this method before anything is saved.
                SOLNONEXSupplier = await _parseSOLNONEXSupplier(SOLNONEXSupplier);

                // For a new supplier every writable property is copied, so any member the query
                // row leaves empty arrives as its default. For an existing supplier only names in
                // updateFields are copied. For example, with only Description listed, Code keeps
                // its stored value even when the supplier was matched by VAT number.
                var properties = supplier.GetType().GetProperties().Where(x => x.CanWrite);

                foreach (var property in properties)
                {
                    var write = false;

                    if (supplier.IsNew)
                    {
                        write = true;
                    }

                    if (!supplier.IsNew)
                    {
                        if (updateFields.Contains(property.Name))
                        {
                            write = true;
                        }
                    }

                    if (write)
                    {
                        // Properties are matched by name between the two types, which works
                        // because SOLNONEXSupplier derives from Supplier.
                        supplier.GetType().GetProperty(property.Name).SetValue(supplier, SOLNONEXSupplier.GetType().GetProperty(property.Name).GetValue(SOLNONEXSupplier));
                    }
                }

                // Only a supplier created above is detached; a loaded one is tracked and saves its
                // changed properties without Add.
                if (dbContext.Entry(supplier).State == EntityState.Detached)
                {
                    dbContext.Suppliers.Add(supplier);
                }

                await Requests.BaseHelper.SaveChanges(dbContext);

                // Read after saving, so a new supplier's key is filled in if the database
                // generates it.
                return supplier.Id;
            }
        }

        /// <summary>
        /// Resolves six related ids, each only when IsNullOrZero is true for its current value, and
        /// returns the same object it was given with those ids set. SOLNONEXExceptions from every
        /// lookup are gathered and thrown once, so a row whose VAT and bank lookups both fail
        /// reports both. Any other exception type escapes at once.
        /// </summary>
        private static async Task<SOLNONEXSupplier> _parseSOLNONEXSupplier(SOLNONEXSupplier SOLNONEXSupplier)
        {
            var rowsExceptions = new List<SOLNONEXException>();

            if ((SOLNONEXSupplier.PaymentMethodId).IsNullOrZero())
            {
                try
                {
                    SOLNONEXSupplier.PaymentMethodId = await PaymentMethods.Helper.CreateOrUpdate(SOLNONEXSupplier.SOLNONEX_PaymentMethodCode, SOLNONEXSupplier.SOLNONEX_PaymentMethodDescription);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }
            }

            if ((SOLNONEXSupplier.DeadlineId).IsNullOrZero())
            {
                try
                {
                    SOLNONEXSupplier.DeadlineId = await Deadlines.Helper.CreateOrUpdate(SOLNONEXSupplier.SOLNONEX_DeadlineCode, SOLNONEXSupplier.SOLNONEX_DeadlineDescription);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }
            }

            if ((SOLNONEXSupplier.VatId).IsNullOrZero())
            {
                try
                {
                    SOLNONEXSupplier.VatId = await Vats.Helper.CreateOrUpdate(SOLNONEXSupplier.SOLNONEX_VatCode, SOLNONEXSupplier.SOLNONEX_VatDescription);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }
            }

            if ((SOLNONEXSupplier.CurrencyId).IsNullOrZero())
            {
                try
                {
                    // The currency lookup takes only the code, which also becomes the currency's
                    // description.
                    SOLNONEXSupplier.CurrencyId = await Currencies.Helper.CreateOrUpdate(SOLNONEXSupplier.SOLNONEX_CurrencyCode);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }
            }

            if ((SOLNONEXSupplier.SalesAgentId).IsNullOrZero())
            {
                try
                {
                    // Only the first sales agent is resolved; the second agent's code and
                    // description are not used here.
                    SOLNONEXSupplier.SalesAgentId = await SalesAgents.Helper.CreateOrUpdate(SOLNONEXSupplier.SOLNONEX_SalesAgentCode, SOLNONEXSupplier.SOLNONEX_SalesAgentDescription);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }
            }

            if ((SOLNONEXSupplier.BankId).IsNullOrZero())
            {
                try
                {
                    // Only the description, ABI, CAB, account number and IBAN go to the bank
                    // lookup.
                    SOLNONEXSupplier.BankId = await Banks.Helper.CreateOrUpdate(SOLNONEXSupplier.SOLNONEX_BankDescription, SOLNONEXSupplier.SOLNONEX_BankAbi, SOLNONEXSupplier.SOLNONEX_BankCab, SOLNONEXSupplier.SOLNONEX_AccountNumber, SOLNONEXSupplier.SOLNONEX_Iban);
                }
                catch (SOLNONEXExceptions ex)
                {
                    rowsExceptions.AddRange(ex.Exceptions);
                }
            }

            if (rowsExceptions.Any())
            {
                throw new SOLNONEXExceptions(rowsExceptions);
            }

            return SOLNONEXSupplier;
        }
    }
}
