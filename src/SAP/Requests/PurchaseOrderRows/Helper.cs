/*
 * Turns the pending SAP purchase order rows of one purchase order into PurchaseOrderRow entities
 * in the caller's database context. GetPurchaseOrderRows reads the rows through
 * dbo.SAP_GetPurchaseOrderRows and resolves their VAT, certification, declaration, measure unit,
 * product category and cost center lookups. It then derives the alternative quantity and copies
 * values onto new or existing entities by reflection. Nothing is saved here: each entity is
 * returned paired with _callBackPurchaseOrderRow, which marks the staging row processed and stores
 * the entity id. Row errors are collected and thrown together.
 */
using CyroNor.SAP.Objects.PurchaseOrderRows;
using CyroNor.SAP.Requests.Certifications;
using CyroNor.SAP.Requests.CostCenters;
using CyroNor.SAP.Requests.Declarations;
using CyroNor.SAP.Requests.MeasureUnits;
using CyroNor.SAP.Requests.ProductCategories;
using CyroNor.SAP.Requests.Vats;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Helpers;
using ERP.Domain.Utilities.MathExtensions;
using Infralution.Localization.Wpf.Properties;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace CyroNor.SAP.Requests.PurchaseOrderRows
{
    public static class Helper
    {
        /// <summary>
        /// An order with no pending rows is an error. If any row fails the whole call throws, so
        /// the caller gets either every row or none.
        /// </summary>
        public static async Task<List<(PurchaseOrderRow purchaseOrderRow, Func<string, string, int, int, Task> callback)>> GetPurchaseOrderRows(CyroNor.SAP.Objects.PurchaseOrders.SAPPurchaseOrder sapPurchaseOrder, ErpDatabaseContainer dbContext)
        {
            // Property names that may be overwritten on an existing PurchaseOrderRow.
            var updateFields = BaseHelper.GetConfiguration("PurchaseOrderRows");

            List<SAPPurchaseOrderRow> sapPurchaseOrderRows = null;

            try
            {
                sapPurchaseOrderRows = await _getPendingPurchaseOrderRows(sapPurchaseOrder);
            }
            catch (Exception e)
            {
                // Read errors are reduced to their message.
                throw new SAPExceptions("Error on reading SAP_PurchaseOrderRows", e.Message);
            }

            if (!sapPurchaseOrderRows.Any())
            {
                throw (new SAPExceptions("Nothing to read from SAP_PurchaseOrderRows", ""));
            }

            var rowsExceptions = new List<SAPException>();

            // Pairs each entity with the callback that updates its staging row; the caller
            // supplies document number, supplier code, row number and entity id once the entity
            // has an id.
            List<(PurchaseOrderRow purchaseOrderRow, Func<string, string, int, int, Task> callback)> purchaseOrderRows = new List<(PurchaseOrderRow purchaseOrderRow, Func<string, string, int, int, Task> callback)>();

            foreach (var sapPurchaseOrderRow in sapPurchaseOrderRows)
            {
                try
                {
                    // Works in the caller's context, so a loaded row is tracked there and saved by
                    // the caller's SaveChanges.
                    var purchaseOrderRow = await _createOrUpdate(sapPurchaseOrderRow, updateFields, dbContext);
                    purchaseOrderRows.Add((purchaseOrderRow, _callBackPurchaseOrderRow));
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
                }
            }

            if (rowsExceptions.Any())
            {
                throw new SAPExceptions(rowsExceptions);
            }

            return purchaseOrderRows;
        }

        private static async Task<List<SAPPurchaseOrderRow>> _getPendingPurchaseOrderRows(CyroNor.SAP.Objects.PurchaseOrders.SAPPurchaseOrder sapPurchaseOrder)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // Rows are selected by the order's document number and SAP supplier code. They are
                // read in a separate context, so the caller's context does not track them.
                return await dbContext.Database.SqlQuery<SAPPurchaseOrderRow>("SELECT * FROM dbo.SAP_GetPurchaseOrderRows(@p0, @p1)", new object[] { sapPurchaseOrder.DocumentNumber, sapPurchaseOrder.SAP_SupplierCode }).ToListAsync();
            }
        }

        private static async Task<PurchaseOrderRow> _createOrUpdate(SAPPurchaseOrderRow sapPurchaseOrderRow, List<string> updateFields, ErpDatabaseContainer dbContext)
        {
            // An existing row is loaded in the caller's context, so its changes are saved with the
            // order.
            PurchaseOrderRow purchaseOrderRow = null;

            // A missing or zero staging Id means a new row, and an Id with no matching row also
            // falls back to a new one.
            if (!((int?)sapPurchaseOrderRow.Id).IsNullOrZero())
            {
                purchaseOrderRow = await dbContext.PurchaseOrderRows.Where(x => x.Id == sapPurchaseOrderRow.Id).FirstOrDefaultAsync();
            }

            if (purchaseOrderRow == null)
            {
                purchaseOrderRow = new PurchaseOrderRow();
            }

            sapPurchaseOrderRow = await _parseSapPurchaseOrderRow(sapPurchaseOrderRow);

            // Checked after parsing, so a row whose lookups fail reports those errors and not the
            // missing product; this message carries the SAP product code.
            if (((int?)sapPurchaseOrderRow.ProductId).IsNullOrZero())
            {
                throw new SAPExceptions(Resources.Default_Messages_Missing_Label, sapPurchaseOrderRow.SAP_ProductCode);
            }

            // Uses the same copy rule as the header: a new row receives every writable property,
            // an existing one only names in updateFields. A new row is not added to dbContext
            // here; it is only returned.
            foreach (var resultProperty in purchaseOrderRow.GetType().GetProperties().Where(x => x.CanWrite))
            {
                var doUpdate = false;

                if (purchaseOrderRow.IsNew)
                {
                    doUpdate = true;
                }

                if (!purchaseOrderRow.IsNew && updateFields.Contains(resultProperty.Name))
                {
                    doUpdate = true;
                }

                if (doUpdate)
                {
                    purchaseOrderRow.GetType().GetProperty(resultProperty.Name).SetValue(purchaseOrderRow, sapPurchaseOrderRow.GetType().GetProperty(resultProperty.Name).GetValue(sapPurchaseOrderRow));
                }
            }

            return purchaseOrderRow;
        }

        /// <summary>
        /// Resolves six lookups and the alternative quantity, mutating the row in place. Only
        /// SAPExceptions are caught, so every failing lookup is gathered into one exception.
        /// </summary>
        private static async Task<SAPPurchaseOrderRow> _parseSapPurchaseOrderRow(SAPPurchaseOrderRow sapPurchaseOrderRow)
        {
            var rowsExceptions = new List<SAPException>();

            #region Iva (VAT)

            if (sapPurchaseOrderRow.VatId.IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrderRow.VatId = await Vats.Helper.CreateOrUpdate(sapPurchaseOrderRow.SAP_VatCode, sapPurchaseOrderRow.SAP_VatCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion Iva (VAT)

            #region Certificazioni (Certification)

            if (sapPurchaseOrderRow.CertificationId.IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrderRow.CertificationId = await Certifications.Helper.CreateOrUpdate(sapPurchaseOrderRow.SAP_CertificationCode, sapPurchaseOrderRow.SAP_CertificationCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion Certificazioni (Certification)

            #region Dichiarazioni (Declaration)

            if (sapPurchaseOrderRow.DeclarationId.IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrderRow.DeclarationId = await Declarations.Helper.CreateOrUpdate(sapPurchaseOrderRow.SAP_DeclarationCode, sapPurchaseOrderRow.SAP_DeclarationCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion Dichiarazioni (Declaration)

            #region Unita Di Misura Principale (MainMeasureUnit)

            // The main measure unit must be resolved before the conversion below, which takes it
            // as input.
            if (((int?)sapPurchaseOrderRow.MainMeasureUnitId).IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrderRow.MainMeasureUnitId = await MeasureUnits.Helper.CreateOrUpdate(sapPurchaseOrderRow.SAP_MainMeasureUnitCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion Unita Di Misura Principale (MainMeasureUnit)

            #region Categorie Merceologiche (ProductCategory)

            if (sapPurchaseOrderRow.ProductCategoryId.IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrderRow.ProductCategoryId = await ProductCategories.Helper.CreateOrUpdate(sapPurchaseOrderRow.SAP_ProductCategoryCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion Categorie Merceologiche (ProductCategory)

            #region Centri di Costo (CostCenter)

            if (sapPurchaseOrderRow.CostCenterId.IsNullOrZero())
            {
                try
                {
                    sapPurchaseOrderRow.CostCenterId = await CostCenters.Helper.CreateOrUpdate(sapPurchaseOrderRow.SAP_CostCenterCode, sapPurchaseOrderRow.SAP_CostCenterCode);
                }
                catch (SAPExceptions e)
                {
                    rowsExceptions.AddRange(e.Exceptions);
                }
            }

            #endregion Centri di Costo (CostCenter)

            // Converts the main quantity using product, both units, both dimensions and grammage
            // (null counts as 0). AlternativeQuantity takes the out value whether TryConvert
            // returns true or false, and without an alternative unit the staging value is kept.
            if (!((int?)sapPurchaseOrderRow.AlternativeMeasureUnitId).IsNullOrZero())
            {
                MeasureUnitsHelpers.TryConvert(sapPurchaseOrderRow.ProductId, sapPurchaseOrderRow.MainMeasureUnitId, sapPurchaseOrderRow.AlternativeMeasureUnitId, sapPurchaseOrderRow.Dimension1, sapPurchaseOrderRow.Dimension2, sapPurchaseOrderRow.Grammage ?? 0, sapPurchaseOrderRow.MainQuantity, out decimal alternativeQuantity);
                sapPurchaseOrderRow.AlternativeQuantity = alternativeQuantity;
            }

            // Thrown after the conversion, so the conversion also runs for rows that then fail.
            if (rowsExceptions.Any())
            {
                throw new SAPExceptions(rowsExceptions);
            }

            return sapPurchaseOrderRow;
        }

        /// <summary>
        /// Marks the staging row with this document number, row number and supplier code as
        /// processed and stores the entity id and time. The Processed = 0 filter makes a repeated
        /// call change nothing, and the update runs in its own context, committing independently of
        /// the caller.
        /// </summary>
        private static async Task _callBackPurchaseOrderRow(string documentNumber, string supplierCode, int rowNumber, int id)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                await dbContext.Database.ExecuteSqlCommandAsync($"UPDATE dbo.SAP_PurchaseOrderRows SET LastUpdated = @p0, Processed = @p1, JalvovikId = @p2 WHERE DocumentNumber = @p3 AND Processed = 0 AND RowNumber = @p4 AND SupplierCode = @p5",
                DateTime.Now, 1, id, documentNumber, rowNumber, supplierCode);
            }
        }
    }
}
