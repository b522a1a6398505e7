/*
 * Imports pending purchase orders from the SAP staging source into the ERP PurchaseOrders table.
 * SyncPendingPurchaseOrders reads pending rows through a table-valued function. For each order it
 * resolves lookup ids, copies fields by reflection onto a new or existing PurchaseOrder, attaches
 * new rows and saves. It then writes the ERP id back to SAP_PurchaseOrders and runs one callback
 * per row. Failures are collected across orders, logged as CyroNorion rows, and rethrown together
 * at the end, so one bad order does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using CyroNor.SAP.Objects.PurchaseOrders;
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.SAP.Requests.PurchaseOrders
{
    public static class Helper
    {
        /// <summary>
        /// Single-order entry point driven by a CyroNorion record. Its ImportCode is the order key
        /// and no log row is requested, so on success the order id is written into the passed
        /// record's TableRecordId. If ImportCode is empty, the all-orders path runs and the
        /// callback is never reached.
        /// </summary>
        public static async Task SyncPendingPurchaseOrders(CyroNorion cyroNorion)
        {
            await SyncPendingPurchaseOrders(cyroNorion.ImportCode, false, (id) =>
            {
                cyroNorion.TableRecordId = id;
            });
        }

        /// <summary>
        /// With the defaults, every pending order is read and each outcome is logged. specificOrder
        /// has the form "documentNumber;supplierCode". The callback is used only when specificOrder
        /// is set and createCyroNorionRecord is false. Throws SAPExceptions when reading fails,
        /// when nothing is pending, or after the loop when any order failed.
        /// </summary>
        public static async Task SyncPendingPurchaseOrders(string specificOrder = null, bool createCyroNorionRecord = true, Action<int> singleCallback = null)
        {
            // Names of PurchaseOrder properties that may overwrite an existing order; a new order
            // takes every writable property.
            var updateFields = BaseHelper.GetConfiguration("PurchaseOrders");

            #region Get Pending Purchase Orders

            List<SAPPurchaseOrder> purchaseOrders = null;

            try
            {
                purchaseOrders = await _getPendingPurchaseOrders(specificOrder);
            }
            catch (Exception e)
            {
                // Any read failure, including a specificOrder without ';', is rethrown as
                // SAPExceptions carrying only the original message.
                throw new SAPExceptions("Error on reading SAP_PurchaseOrders", e.Message);
            }

            if (!purchaseOrders.Any())
            {
                // An empty result is an error rather than a no-op, so callers always get an
                // exception when nothing is pending.
                throw new SAPExceptions("Nothing to read from SAP_PurchaseOrders", "");
            }

            #endregion

            var rowsExceptions = new List<SAPException>();

            int? purchaseOrderId = null;
            // Per-row results of _createOrUpdate: each row is paired with a function later called
            // with document number, supplier code, row number and row id.
            List<(PurchaseOrderRow PurchaseOrderRow, Func<string, string, int, int, Task> Function)> purchaseOrderRowsResult = null;

            using (var dbContext = new ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                foreach (var sapPurchaseOrder in purchaseOrders)
                {
                    // Reset per order so that, when _createOrUpdate throws, the callbacks below do
                    // not reuse the previous order's id and rows.
                    purchaseOrderId = null;
                    purchaseOrderRowsResult = null;

                    try
                    {
                        (purchaseOrderId, purchaseOrderRowsResult) = await _createOrUpdate(sapPurchaseOrder, updateFields);

                        // Success is logged as a CyroNorion row pointing at the ERP order id,
                        // unless a single order was requested with logging off; in that case the
                        // id goes to the callback instead.
                        if ((string.IsNullOrEmpty(specificOrder)) | createCyroNorionRecord)
                        {
                            #region Cyronor Table
                            dbContext.CyroNorions.Add(new CyroNorion
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SAP#PurchaseOrders",
                                TableRecordId = purchaseOrderId.Value,
                                Read = true,
                                Processed = true,
                                ErrorMessage = string.Empty
                            });
                            await dbContext.SaveChangesAsync();
                            #endregion
                        }
                        else
                        {
                            singleCallback?.Invoke(purchaseOrderId.Value);
                        }
                    }
                    catch (Exception e)
                    {
                        // SAPExceptions already carry a list of entries, such as one per failed
                        // lookup from _parseSapPurchaseOrder. Any other exception is wrapped into
                        // a single "Error on creating/updating" entry.
                        if (e is SAPExceptions)
                        {
                            rowsExceptions.AddRange((e as SAPExceptions).Exceptions);
                        }
                        else
                        {
                            rowsExceptions.AddRange(new SAPExceptions("Error on creating/updating", e.Message).Exceptions);
                        }

                        if (string.IsNullOrEmpty(specificOrder) | createCyroNorionRecord)
                        {
                            #region Cyronor Table
                            // Failure log row: TableRecordId -1 records that no ERP order was
                            // saved, ImportCode keeps the SAP document number, and ErrorMessage is
                            // a JSON array of Code, Title and Exception.
                            dbContext.CyroNorions.Add(new CyroNorion
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SAP#PurchaseOrders",
                                TableRecordId = -1,
                                Read = true,
                                Processed = true,
                                ImportCode = sapPurchaseOrder.DocumentNumber,
                                ErrorMessage = JsonSerializer.Serialize(rowsExceptions.Select(x => new { Code = sapPurchaseOrder.DocumentNumber, x.Title, Exception = x.SolmelioMessage }))
                            });
                            await dbContext.SaveChangesAsync();
                            #endregion
                        }
                    }

                    // The staging row gets the ERP id only when _createOrUpdate returned one; a
                    // failed order leaves purchaseOrderId null, so its staging row is not touched.
                    if (!purchaseOrderId.IsNullOrZero())
                    {
                        await _callBackPurchaseOrder(sapPurchaseOrder.DocumentNumber, sapPurchaseOrder.SAP_SupplierCode, purchaseOrderId.Value);
                    }

                    // Row callbacks run after the header write-back, awaited one at a time in the
                    // order GetPurchaseOrderRows returned them.
                    if (purchaseOrderRowsResult != null)
                    {
                        foreach (var row in purchaseOrderRowsResult)
                        {
                            await row.Function(sapPurchaseOrder.DocumentNumber, sapPurchaseOrder.SAP_SupplierCode, row.PurchaseOrderRow.RowNumber, row.PurchaseOrderRow.Id);
                        }
                    }
                }

                // Raised only after every order has been attempted, logged and called back;
                // CyroNorion rows already saved stay in place.
                if (rowsExceptions.Any())
                {
                    throw new SAPExceptions(rowsExceptions);
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Reads from dbo.SAP_GetPurchaseOrders on a short-lived context, passing two nulls when no
        /// order is given. Otherwise the key is split on ';': for example, "PO100;S7" gives
        /// document "PO100" and supplier "S7". A key without ';' makes [1] throw.
        /// </summary>
        private static async Task<List<SAPPurchaseOrder>> _getPendingPurchaseOrders(string specificOrder = null)
        {
            var documentNumber = string.IsNullOrEmpty(specificOrder) ? null : specificOrder.Split(';')[0];
            var supplierCode = string.IsNullOrEmpty(specificOrder) ? null : specificOrder.Split(';')[1];

            using (var dbContext = new ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                return await dbContext.Database.SqlQuery<SAPPurchaseOrder>(
                    "SELECT * FROM dbo.SAP_GetPurchaseOrders(@p0, @p1)", documentNumber, supplierCode).ToListAsync();
            }
        }

        /// <summary>
        /// Stamps LastUpdated (local time) and the ERP order id onto the staging row matching
        /// document number and supplier code, limited to rows with Processed = 0. Processed itself
        /// is not changed here.
        /// </summary>
        private static async Task _callBackPurchaseOrder(string documentNumber, string supplierCode, int id)
        {
            using (var dbContext = new ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                await dbContext.Database.ExecuteSqlCommandAsync(
                    "UPDATE dbo.SAP_PurchaseOrders SET LastUpdated = @p0, JalvovikPurchaseOrderId = @p1 WHERE DocumentNumber = @p2 AND Processed = 0 AND SupplierCode = @p3",
                    DateTime.Now, id, documentNumber, supplierCode);
            }
        }

        private static async Task<(int purchaseOrderId, List<(PurchaseOrderRow PurchaseOrderRow, Func<string, string, int, int, Task>)> purchaseOrderRows)> _createOrUpdate(SAPPurchaseOrder sapPurchaseOrder, List<string> updateFields)
        {
            using (var dbContext = new ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                ERP.Database.PurchaseOrder purchaseOrder = null;

                // An order that already carries an ERP id is loaded for update; if the id is unset
                // or the row is not found, a new entity is built.
                if (!((int?)sapPurchaseOrder.Id).IsNullOrZero())
                {
                    purchaseOrder = await dbContext.PurchaseOrders.Where(x => x.Id == sapPurchaseOrder.Id).FirstOrDefaultAsync();
                }

                if (purchaseOrder == null)
                {
                    purchaseOrder = new ERP.Database.PurchaseOrder();
                }

                // Lookups are resolved before copying so the resolved ids are among the copied
                // values; a failed lookup throws here, before anything is saved.
                sapPurchaseOrder = await _parseSapPurchaseOrder(sapPurchaseOrder);

                // Copies writable PurchaseOrder properties from same-named SAPPurchaseOrder
                // properties: all of them for a new order, only names in updateFields for an
                // existing one. Each copied name must exist on SAPPurchaseOrder, or GetValue is
                // called on a null PropertyInfo.
                foreach (var prop in purchaseOrder.GetType().GetProperties().Where(x => x.CanWrite))
                {
                    var set = false;

                    if (purchaseOrder.IsNew)
                    {
                        set = true;
                    }

                    if (!purchaseOrder.IsNew && updateFields.Contains(prop.Name))
                    {
                        set = true;
                    }

                    if (set)
                    {
                        purchaseOrder.GetType().GetProperty(prop.Name).SetValue(purchaseOrder, sapPurchaseOrder.GetType().GetProperty(prop.Name).GetValue(sapPurchaseOrder));
                    }
                }

                // The row helper receives this context. Only rows marked IsNew are added to the
                // order's collection, and the full list is returned for the row callbacks.
                var purchaseOrderRows = await PurchaseOrderRows.Helper.GetPurchaseOrderRows(sapPurchaseOrder, dbContext);

                foreach (var row in purchaseOrderRows.Select(x => x.purchaseOrderRow))
                {
                    if (row.IsNew)
                    {
                        purchaseOrder.PurchaseOrderRows.Add(row);
                    }
                }

                // A freshly constructed order is untracked and must be added; a loaded one is
                // already tracked by this context.
                if (dbContext.Entry<ERP.Database.PurchaseOrder>(purchaseOrder).State == EntityState.Detached)
                {
                    dbContext.PurchaseOrders.Add(purchaseOrder);
                }

                await BaseHelper.SaveChanges(dbContext);

                return (purchaseOrder.Id, purchaseOrderRows);
            }
        }

        /// <summary>
        /// Fills each unset lookup id (payment method, deadline, currency, carriage type, transport
        /// type, reason) through that entity's helper. The SAP code is passed as both arguments,
        /// except for currency, which passes only the code. SAPExceptions are gathered so every
        /// lookup is still tried before one combined throw; other exception types escape at once.
        /// </summary>
        private static async Task<SAPPurchaseOrder> _parseSapPurchaseOrder(SAPPurchaseOrder sapPurchaseOrder)
        {
            var rowsExceptions = new List<SAPException>();

            #region PaymentMethod

            if (((int?)sapPurchaseOrder.PaymentMethodId).IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrder.PaymentMethodId = await PaymentMethods.Helper.CreateOrUpdate(sapPurchaseOrder.SAP_PaymentMethodCode, sapPurchaseOrder.SAP_PaymentMethodCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            #region Deadline

            if (((int?)sapPurchaseOrder.DeadlineId).IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrder.DeadlineId = await Deadlines.Helper.CreateOrUpdate(sapPurchaseOrder.SAP_DeadlineCode, sapPurchaseOrder.SAP_DeadlineCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            #region Currency

            if (((int?)sapPurchaseOrder.CurrencyId).IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrder.CurrencyId = await Currencies.Helper.CreateOrUpdate(sapPurchaseOrder.SAP_CurrencyCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            #region CarriageType

            if (((int?)sapPurchaseOrder.CarriageTypeId).IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrder.CarriageTypeId = await CarriageTypes.Helper.CreateOrUpdate(sapPurchaseOrder.SAP_CarriageTypeCode, sapPurchaseOrder.SAP_CarriageTypeCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            #region TransportType

            if (((int?)sapPurchaseOrder.TransportTypeId).IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrder.TransportTypeId = await TransportTypes.Helper.CreateOrUpdate(sapPurchaseOrder.SAP_TransportTypeCode, sapPurchaseOrder.SAP_TransportTypeCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion

            #region Purchase Order Reason

            if (((int?)sapPurchaseOrder.PurchaseOrderReasonId).IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrder.PurchaseOrderReasonId = await PurchaseOrderReasons.Helper.CreateOrUpdate(sapPurchaseOrder.SAP_PurchaseOrderReasonCode, sapPurchaseOrder.SAP_PurchaseOrderReasonCode);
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

            return sapPurchaseOrder;
        }

        #endregion
    }
}
