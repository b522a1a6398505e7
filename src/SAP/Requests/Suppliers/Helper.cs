/*
 * Imports pending suppliers from the SAP_Suppliers staging source into the ERP Suppliers table.
 * Each pending supplier is matched to an ERP supplier by Code, then by VatNumber, or created new.
 * Its lookup ids are resolved, fields are copied by reflection, and the result is saved in a
 * separate context. Each outcome is logged as a CyroNorion row unless a single supplier was
 * requested without logging, and the staging row is then marked processed. Errors from all
 * suppliers are gathered and thrown together after the loop.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using CyroNor.SAP.Objects.Suppliers;
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.SAP.Requests.Suppliers
{
    public static class Helper
    {
        public static async Task SyncPendingSuppliers(CyroNorion cyroNorion)
        {
            // Single-record mode: the connection's ImportCode selects one supplier and no new
            // CyroNorion row is written; the resulting supplier id is written back onto the
            // passed record instead.
            await SyncPendingSuppliers(cyroNorion.ImportCode, false, (id) =>
            {
                cyroNorion.TableRecordId = id;
            });
        }

        /// <summary>
        /// specificCode goes unchanged to dbo.SAP_GetSuppliers, and null reads every pending
        /// supplier. Throws SAPExceptions when reading fails, when the result is empty, or after
        /// the loop when any supplier failed.
        /// </summary>
        public static async Task SyncPendingSuppliers(string specificCode = null, bool createCyroNorionRecord = true, Action<int> singleCallback = null)
        {
            // Property names allowed to overwrite an existing supplier; a new supplier receives
            // every writable property.
            var updateFields = BaseHelper.GetConfiguration("Suppliers");

            #region Get Pending Suppliers

            List<SAPSupplier> suppliers = null;

            try
            {
                suppliers = await _getPendingSuppliers(specificCode);
            }
            catch (Exception e)
            {
                // The original exception is reduced to its message.
                throw new SAPExceptions("Error on reading SAP_Suppliers", e.Message);
            }

            if (!suppliers.Any())
            {
                // An empty result is always an error, also in single-code mode, so the CyroNorion
                // overload fails when its code has nothing pending.
                throw new SAPExceptions("Nothing to read from SAP_Suppliers", "");
            }

            #endregion

            // Shared by all suppliers in the run; each failure appends its entries here.
            var rowsExceptions = new List<SAPException>();

            using (var dbContext = new ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                foreach (var sapSupplier in suppliers)
                {
                    try
                    {
                        var supplierId = await _createOrUpdate(sapSupplier, updateFields);

                        // A CyroNorion log row is written whenever no code was given or the
                        // caller asks for one; only a specific code with the flag off reaches the
                        // callback. The non-short-circuit | evaluates both sides, with no side
                        // effects here.
                        if ((string.IsNullOrEmpty(specificCode)) | createCyroNorionRecord)
                        {
                            #region Cyronor Table
                            dbContext.CyroNorions.Add(new CyroNorion
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SAP#Suppliers",
                                TableRecordId = supplierId,
                                Read = true,
                                Processed = true,
                                ErrorMessage = string.Empty
                            });
                            await dbContext.SaveChangesAsync();
                            #endregion
                        }
                        else
                        {
                            singleCallback?.Invoke(supplierId);
                        }
                    }
                    catch (Exception e)
                    {
                        // Lookup failures from _parseSapSupplier arrive as one SAPExceptions
                        // holding several entries; any other exception becomes a single "Error on
                        // creating/updating" entry.
                        if (e is SAPExceptions)
                        {
                            rowsExceptions.AddRange((e as SAPExceptions).Exceptions);
                        }
                        else
                        {
                            rowsExceptions.AddRange(new SAPExceptions("Error on creating/updating", e.Message).Exceptions);
                        }

                        if (string.IsNullOrEmpty(specificCode) | createCyroNorionRecord)
                        {
                            #region Cyronor Table
                            // Failure log row: TableRecordId -1 records that no ERP supplier was
                            // saved, ImportCode keeps the SAP code, and ErrorMessage is a JSON
                            // array of Code, Title and Exception.
                            dbContext.CyroNorions.Add(new CyroNorion
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SAP#Suppliers",
                                TableRecordId = -1,
                                Read = true,
                                Processed = true,
                                ImportCode = sapSupplier.Code,
                                ErrorMessage = JsonSerializer.Serialize(rowsExceptions.Select(x => new { Code = sapSupplier.Code, x.Title, Exception = x.SolmelioMessage }))
                            });
                            await dbContext.SaveChangesAsync();
                            #endregion
                        }
                    }

                    // Runs for every supplier read, whether or not its create/update succeeded, so
                    // a failed supplier's staging row is also set to Processed = 1.
                    await _callBackSupplier(sapSupplier.Code);
                }
            }

            // Thrown after the context is disposed, once every supplier has been attempted and
            // marked.
            if (rowsExceptions.Any())
            {
                throw new SAPExceptions(rowsExceptions);
            }
        }

        #region Private Methods

        /// <summary>
        /// Reads pending suppliers from dbo.SAP_GetSuppliers on its own short-lived context.
        /// </summary>
        private static async Task<List<SAPSupplier>> _getPendingSuppliers(string specificCode = null)
        {
            using (var dbContext = new ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                return await dbContext.Database.SqlQuery<SAPSupplier>(
                    "SELECT * FROM dbo.SAP_GetSuppliers(@p0)", specificCode).ToListAsync();
            }
        }

        /// <summary>
        /// Sets Processed = 1 and stamps LastUpdated with local time on the unprocessed staging row
        /// with this code; rows already processed are left as they are.
        /// </summary>
        private static async Task _callBackSupplier(string code)
        {
            using (var dbContext = new ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                await dbContext.Database.ExecuteSqlCommandAsync(
                   "UPDATE dbo.SAP_Suppliers SET LastUpdated = @p0, Processed = @p1 WHERE Code = @p2 AND Processed = 0",
                   DateTime.Now, 1, code);
            }
        }

        /// <summary>
        /// Matches on Code first, then on VatNumber. For example, if SAP code "S9" is unknown in
        /// ERP but its VAT number matches supplier 42, then 42 is updated. Its Code only changes if
        /// "Code" is in updateFields.
        /// </summary>
        private static async Task<int> _createOrUpdate(SAPSupplier sapSupplier, List<string> updateFields)
        {
            using (var dbContext = new ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var supplier = await dbContext.Suppliers.Where(x => x.Code == sapSupplier.Code).FirstOrDefaultAsync();

                if (supplier == null)
                {
                    supplier = await dbContext.Suppliers.Where(x => x.VatNumber == sapSupplier.VatNumber).FirstOrDefaultAsync();
                }

                if (supplier == null)
                {
                    supplier = new ERP.Database.Supplier();
                }

                // Resolved before copying so the lookup ids are copied too; a failed lookup throws
                // before anything is saved.
                sapSupplier = await _parseSapSupplier(sapSupplier);

                // Copies from same-named SAPSupplier properties: every writable property for a new
                // supplier, only names in updateFields for an existing one. Each copied name must
                // exist on SAPSupplier, or GetValue is called on a null PropertyInfo.
                foreach (var prop in supplier.GetType().GetProperties().Where(x => x.CanWrite))
                {
                    var set = false;

                    if (supplier.IsNew)
                    {
                        set = true;
                    }

                    if (!supplier.IsNew && updateFields.Contains(prop.Name))
                    {
                        set = true;
                    }

                    if (set)
                    {
                        supplier.GetType().GetProperty(prop.Name).SetValue(supplier, sapSupplier.GetType().GetProperty(prop.Name).GetValue(sapSupplier));
                    }
                }

                // Only a newly constructed supplier is untracked and needs adding; one found by
                // the queries above is already tracked.
                if (dbContext.Entry<ERP.Database.Supplier>(supplier).State == EntityState.Detached)
                {
                    dbContext.Suppliers.Add(supplier);
                }

                await BaseHelper.SaveChanges(dbContext);

                return supplier.Id;
            }
        }

        /// <summary>
        /// Fills six unset lookup ids through their helpers. Payment method, deadline and VAT pass
        /// a separate description, carriage and transport types pass the code twice, and currency
        /// passes only the code. Only SAPExceptions are caught and gathered, so every lookup is
        /// tried before one combined throw. The object is changed in place and returned.
        /// </summary>
        private static async Task<SAPSupplier> _parseSapSupplier(SAPSupplier sapSupplier)
        {
            var rowsExceptions = new List<SAPException>();

            #region PaymentMethod

            if (((int?)sapSupplier.PaymentMethodId).IsNullOrZero())
            {
                try
                {
                    sapSupplier.PaymentMethodId = await PaymentMethods.Helper.CreateOrUpdate(sapSupplier.SAP_PaymentMethodCode, sapSupplier.SAP_PaymentMethodDescription);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            #region Deadline

            if (((int?)sapSupplier.DeadlineId).IsNullOrZero())
            {
                try
                {
                    sapSupplier.DeadlineId = await Deadlines.Helper.CreateOrUpdate(sapSupplier.SAP_DeadlineCode, sapSupplier.SAP_DeadlineDescription);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            #region Vat

            if (sapSupplier.VatId.IsNullOrZero())
            {
                try
                {
                    sapSupplier.VatId = await Vats.Helper.CreateOrUpdate(sapSupplier.SAP_VatCode, sapSupplier.SAP_VatDescription);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            #region Currency

            if (((int?)sapSupplier.CurrencyId).IsNullOrZero())
            {
                try
                {
                    sapSupplier.CurrencyId = await Currencies.Helper.CreateOrUpdate(sapSupplier.SAP_CurrencyCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            #region CarriageType

            if (((int?)sapSupplier.CarriageTypeId).IsNullOrZero())
            {
                try
                {
                    sapSupplier.CarriageTypeId = await CarriageTypes.Helper.CreateOrUpdate(sapSupplier.SAP_CarriageTypeCode, sapSupplier.SAP_CarriageTypeCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            #region TransportType

            if (((int?)sapSupplier.TransportTypeId).IsNullOrZero())
            {
                try
                {
                    sapSupplier.TransportTypeId = await TransportTypes.Helper.CreateOrUpdate(sapSupplier.SAP_TransportTypeCode, sapSupplier.SAP_TransportTypeCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            if (rowsExceptions.Any())
            {
                throw new SAPExceptions(rowsExceptions);
            }

            return sapSupplier;
        }

        #endregion
    }
}
