/*
 * Imports pending inbound product transactions from the SAP staging tables into ProductTransaction
 * records, one document at a time. Pending documents come from the
 * dbo.SAP_GetInboundProductTransactions SQL function. Each one goes through
 * _parseSapInboundProductTransaction, which resolves or creates its payment method, deadline,
 * currency, carriage type and transport type lookups. It is then copied by reflection onto a new
 * or existing ProductTransaction together with its rows. After a document is saved, its staging
 * header and each row's staging record get the new ids through callbacks, and failures are logged
 * per document as CyroNorion records and rethrown together once the whole batch has run.
 */
using CyroNor.SAP.Objects.InboundProductTransactions;
using CyroNor.SAP.Requests.CarriageTypes;
using CyroNor.SAP.Requests.Currencies;
using CyroNor.SAP.Requests.Deadlines;
using CyroNor.SAP.Requests.InboundProductTransactionRows;
using CyroNor.SAP.Requests.PaymentMethods;
using CyroNor.SAP.Requests.TransportTypes;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Utilities.MathExtensions;
using Infralution.Localization.Wpf;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace CyroNor.SAP.Requests.InboundProductTransactions
{
    public static class Helper
    {
        /// <summary>
        /// Runs a single-document import for an existing log record. Its ImportCode is used as the
        /// "documentNumber;line" filter and no new log record is written, so the saved transaction
        /// id goes into that record's TableRecordId. If ImportCode is null or empty, every pending
        /// document is read, log records are written and the callback is never called.
        /// </summary>
        public static async Task SyncPendingInboundProductTransactions(CyroNorion cyroNorion)
        {
            await SyncPendingInboundProductTransactions(cyroNorion.ImportCode, false, (id) =>
            {
                cyroNorion.TableRecordId = id;
            });
        }

        /// <summary>
        /// specificOrder must be "documentNumber;line"; with createCyroNorionRecord false, the
        /// new id goes to singleCallback instead of a log record being written.
        /// </summary>
        public static async Task SyncPendingInboundProductTransactions(string specificOrder = null, bool createCyroNorionRecord = true, Action<int> singleCallback = null)
        {
            // Names of the properties that may be overwritten on an already existing
            // ProductTransaction; a new record receives every writable property (see
            // _createOrUpdate).
            var updateFields = BaseHelper.GetConfiguration("InboundProductTransactions");

            List<SAPInboundProductTransaction> sapInboundProductTransactions = null;

            try
            {
                sapInboundProductTransactions = await _getPendingInboundProductTransactions(specificOrder);
            }
            catch (Exception e)
            {
                // Any read failure is reported as one SAPExceptions carrying only the original
                // message. This includes a specificOrder without a ';'.
                throw new SAPExceptions("Error on reading SAP_InboundProductTransactions", e.Message);
            }

            // An empty result is thrown as an error rather than returned quietly, before any log
            // record is written.
            if (!sapInboundProductTransactions.Any())
            {
                throw (new SAPExceptions("Nothing to read from SAP_InboundProductTransactions", ""));
            }

            // Collects the errors of the whole batch; a failed document does not stop the loop,
            // and everything gathered is thrown at the end.
            var rowsExceptions = new List<SAPException>();

            int? id = null;

            List<(ProductTransactionRow productTransactionRow, Func<string, string, int, int, Task> callback)> InboundProductTransactionRowsResult = null;

            // This context only holds CyroNorion log records. Each document is saved through its
            // own context in _createOrUpdate, so a failing log write does not undo an already
            // saved transaction.
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                foreach (var sapInboundProductTransaction in sapInboundProductTransactions)
                {
                    // Both are reset per document so that, when _createOrUpdate throws, the
                    // callbacks below are skipped instead of reusing the previous document's id
                    // and rows.
                    id = null;
                    InboundProductTransactionRowsResult = null;

                    try
                    {
                        (id, InboundProductTransactionRowsResult) = await _createOrUpdate(sapInboundProductTransaction, updateFields);

                        // Only with a specific order and createCyroNorionRecord false does the id
                        // go to singleCallback. Every other combination saves a success record
                        // pointing at the new id.
                        if (!string.IsNullOrEmpty(specificOrder) && !createCyroNorionRecord)
                        {
                            singleCallback?.Invoke(id.Value);
                        }
                        else
                        {
                            dbContext.CyroNorions.Add(new CyroNorion()
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = $"SAP#InboundProductTransactions",
                                TableRecordId = id.Value,
                                Read = true,
                                Processed = true,
                                ErrorMessage = string.Empty
                            });

                            await dbContext.SaveChangesAsync();
                        }
                    }
                    catch (Exception e)
                    {
                        if (e is SAPExceptions)
                        {
                            rowsExceptions.AddRange((e as SAPExceptions).Exceptions);
                        }
                        else
                        {
                            rowsExceptions.AddRange(new SAPExceptions("Error on creating/updating", e.Message).Exceptions);
                        }

                        // The inverse of the success-branch condition, so single-document calls
                        // from the CyroNorion overload write no error record either; the failure
                        // still reaches the caller through the final throw. The error record has
                        // TableRecordId -1 and carries the document number in ImportCode.
                        if (string.IsNullOrEmpty(specificOrder) | createCyroNorionRecord)
                        {
                            dbContext.CyroNorions.Add(new CyroNorion()
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = $"SAP#InboundProductTransactions",
                                TableRecordId = -1,
                                Read = true,
                                Processed = true,
                                ImportCode = sapInboundProductTransaction.DocumentNumber,
                                ErrorMessage = JsonSerializer.Serialize(rowsExceptions.Select(x => new { DocumentNumber = sapInboundProductTransaction.DocumentNumber, Title = x.Title, ErrorMessage = x.SolmelioMessage })),
                            });

                            await dbContext.SaveChangesAsync();
                        }
                    }

                    // Runs whenever _createOrUpdate returned, even if saving the success log
                    // record then threw, because id was already assigned by then.
                    if (!id.IsNullOrZero())
                    {
                        await _callBackInboundProductTransaction(sapInboundProductTransaction.DocumentNumber, sapInboundProductTransaction.SAP_SupplierCode, id.Value);
                    }

                    // Each row result carries its own callback. It is invoked with the header's
                    // document number and supplier code plus the row's number and Id, read here
                    // after _createOrUpdate has saved.
                    if (InboundProductTransactionRowsResult != null)
                    {
                        foreach (var productTransactionRow in InboundProductTransactionRowsResult)
                        {
                            await productTransactionRow.callback.Invoke(
                                sapInboundProductTransaction.DocumentNumber,
                                sapInboundProductTransaction.SAP_SupplierCode,
                                productTransactionRow.productTransactionRow.RowNumber,
                                productTransactionRow.productTransactionRow.Id);
                        }

                    }
                }

                // Thrown only after every document has been processed and logged, so one
                // SAPExceptions reports all failures of the batch.
                if (rowsExceptions.Any())
                {
                    throw new SAPExceptions(rowsExceptions);
                }
            }
        }

        private static async Task<List<SAPInboundProductTransaction>> _getPendingInboundProductTransactions(string specificOrder = null)
        {
            // specificOrder "A100;3" gives number "A100" and line "3". A value without ';' makes
            // Split(';')[1] throw IndexOutOfRangeException, which the caller wraps as a read
            // error; null or empty passes null for both parameters.
            var inboundOrderNumber = string.IsNullOrEmpty(specificOrder) ? null : specificOrder.Split(';')[0];
            var inboundOrderLine = string.IsNullOrEmpty(specificOrder) ? null : specificOrder.Split(';')[1];

            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // SqlQuery maps result columns to SAPInboundProductTransaction properties by name,
                // and the list is materialised before the context is disposed.
                return await dbContext.Database.SqlQuery<SAPInboundProductTransaction>("SELECT * FROM dbo.SAP_GetInboundProductTransactions(@p0, @p1)", inboundOrderNumber, inboundOrderLine).ToListAsync();
            }
        }

        /// <summary>
        /// Writes the saved ProductTransaction id back to the staging header rows with this
        /// document number and supplier code that still have Processed = 0. It uses its own
        /// context, so it commits on its own.
        /// </summary>
        private static async Task _callBackInboundProductTransaction(string documentNumber, string supplierCode, int id)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                await dbContext.Database.ExecuteSqlCommandAsync($"UPDATE dbo.SAP_InboundProductTransactions SET LastUpdated = @p0, JalvovikProductTransactionId = @p1 WHERE DocumentNumber = @p2 AND Processed = 0 AND SupplierCode = @p3",
                DateTime.Now, id, documentNumber, supplierCode);
            }
        }

        /// <summary>
        /// Builds or updates one ProductTransaction with its rows in a private context and saves
        /// them together, returning the stored id and the row results whose callbacks the caller
        /// runs afterwards.
        /// </summary>
        private static async Task<(int id, List<(ProductTransactionRow productTransactionRow, Func<string, string, int, int, Task> callback)> inboundProductTransactionRowsResult)> _createOrUpdate(SAPInboundProductTransaction sapInboundProductTransaction, List<string> updateFields)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                ProductTransaction InboundProductTransaction = null;

                // A non-zero staging Id points at an existing ProductTransaction; if no record has
                // that Id, a new one is created instead.
                if (!((int?)sapInboundProductTransaction.Id).IsNullOrZero())
                {
                    InboundProductTransaction = await dbContext.ProductTransactions.Where(x => x.Id == sapInboundProductTransaction.Id).FirstOrDefaultAsync();
                }

                if (InboundProductTransaction == null)
                {
                    InboundProductTransaction = new ProductTransaction();
                }

                // Lookup ids are resolved before the copy so it carries them; if any lookup fails
                // this throws and nothing is saved for the document.
                sapInboundProductTransaction = await _parseSapInboundProductTransaction(sapInboundProductTransaction);

                // When the record is new, every writable property of ProductTransaction is copied
                // from the same-named property of the staging object; otherwise only names in
                // updateFields are copied. The staging type must expose a readable property for
                // each copied name, or GetProperty returns null and the copy throws
                // NullReferenceException.
                foreach (var resultProperty in InboundProductTransaction.GetType().GetProperties().Where(x => x.CanWrite))
                {
                    var doUpdate = false;

                    if (InboundProductTransaction.IsNew)
                    {
                        doUpdate = true;
                    }

                    if (!InboundProductTransaction.IsNew && updateFields.Contains(resultProperty.Name))
                    {
                        doUpdate = true;
                    }

                    if (doUpdate)
                    {
                        InboundProductTransaction.GetType().GetProperty(resultProperty.Name).SetValue(InboundProductTransaction, sapInboundProductTransaction.GetType().GetProperty(resultProperty.Name).GetValue(sapInboundProductTransaction));
                    }
                }

                // The rows helper gets this same context, so its work is saved by the single
                // SaveChanges below. Only rows whose IsNew is true are added to the header's
                // ProductTransactionRows, which makes EF insert them with the header.
                var inboundProductTransactionRows = await InboundProductTransactionRows.Helper.GetInboundProductTransactionRows(sapInboundProductTransaction, dbContext);
                foreach (var row in inboundProductTransactionRows.Select(x => x.productTransactionRow))
                {
                    if (row.IsNew)
                    {
                        InboundProductTransaction.ProductTransactionRows.Add(row);
                    }
                }

                // A record loaded above is already tracked; only a newly constructed one is
                // Detached and needs Add.
                if (dbContext.Entry(InboundProductTransaction).State == EntityState.Detached)
                {
                    dbContext.ProductTransactions.Add(InboundProductTransaction);
                }

                await BaseHelper.SaveChanges(dbContext);

                // Id is read after saving, so a new record returns the key it was stored with.
                return (InboundProductTransaction.Id, inboundProductTransactionRows);
            }
        }

        /// <summary>
        /// Fills in each missing lookup id by calling the matching helper's CreateOrUpdate with the
        /// SAP code, then mutates and returns the same object. Only SAPExceptions are caught, so
        /// every lookup is tried and their errors are thrown together; any other exception ends the
        /// method at once.
        /// </summary>
        private static async Task<SAPInboundProductTransaction> _parseSapInboundProductTransaction(SAPInboundProductTransaction sapInboundProductTransaction)
        {
            var rowsExceptions = new List<SAPException>();

            #region tipi di pagamento (PaymentMethod)

            if (sapInboundProductTransaction.PaymentMethodId.IsNullOrZero())
            {
                try
                {
                    sapInboundProductTransaction.PaymentMethodId = await PaymentMethods.Helper.CreateOrUpdate(sapInboundProductTransaction.SAP_PaymentMethodCode, sapInboundProductTransaction.SAP_PaymentMethodCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion tipi di pagamento (PaymentMethod)

            #region scadenze (Deadline)

            if (sapInboundProductTransaction.DeadlineId.IsNullOrZero())
            {
                try
                {
                    sapInboundProductTransaction.DeadlineId = await Deadlines.Helper.CreateOrUpdate(sapInboundProductTransaction.SAP_DeadlineCode, sapInboundProductTransaction.SAP_DeadlineCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion scadenze (Deadline)

            #region valute (Currency)

            if (sapInboundProductTransaction.CurrencyId.IsNullOrZero())
            {
                try
                {
                    sapInboundProductTransaction.CurrencyId = await Currencies.Helper.CreateOrUpdate(sapInboundProductTransaction.SAP_CurrencyCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion valute (Currency)

            #region tipi di porto (CarriageType)

            if (sapInboundProductTransaction.CarriageTypeId.IsNullOrZero())
            {
                try
                {
                    sapInboundProductTransaction.CarriageTypeId = await CarriageTypes.Helper.CreateOrUpdate(sapInboundProductTransaction.SAP_CarriageTypeCode, sapInboundProductTransaction.SAP_CarriageTypeCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion tipi di porto (CarriageType)
            #region Tipo di trasporto (TransportType)

            if (sapInboundProductTransaction.TransportTypeId.IsNullOrZero())
            {
                try
                {
                    sapInboundProductTransaction.TransportTypeId = await TransportTypes.Helper.CreateOrUpdate(sapInboundProductTransaction.SAP_TransportTypeCode, sapInboundProductTransaction.SAP_TransportTypeCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }
            #endregion Tipo di trasporto (TransportType)

            // Thrown only after all five lookups have been tried, so one exception lists every
            // code that could not be resolved.
            if (rowsExceptions.Any())
            {
                throw new SAPExceptions(rowsExceptions);
            }

            return sapInboundProductTransaction;
        }
    }
}
