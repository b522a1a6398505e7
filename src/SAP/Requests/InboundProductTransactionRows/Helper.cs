/*
 * Turns the staging rows of one SAP inbound document into ProductTransactionRow entities, without
 * saving them. Rows are read through a table-valued function keyed by document number and supplier
 * code. Each row has its lookup ids (VAT, certification, declaration, measure units, category,
 * cost centre) resolved or created through the sibling helpers, which save in their own contexts.
 * Fields are then copied by reflection into a new or existing entity. Each entity is returned
 * paired with a callback that marks its staging row processed. Errors are collected across all
 * rows and raised together.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.SAP.Objects;
using CyroNor.SAP.Objects.InboundProductTransactions;
using CyroNor.SAP.Objects.InboundProductTransactionRows;
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;
using Infralution.Localization.Wpf;
using Infralution.Localization.Wpf.Properties;
using MiniExcelLibs;
using CyroNor.SAP.Requests.CostCenters;
using CyroNor.SAP.Requests.MeasureUnits;
using CyroNor.SAP.Requests.Vats;
using CyroNor.SAP.Requests.Certifications;
using CyroNor.SAP.Requests.ProductCategories;
using CyroNor.SAP.Requests.Declarations;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Helpers.Process;
using ERP.Domain.Helpers;

namespace CyroNor.SAP.Requests.InboundProductTransactionRows
{
    public static class Helper
    {
        /// <summary>
        /// Reading failures, an empty result and per-row failures each raise SAPExceptions, so a
        /// successful return means every staging row mapped. The list has one tuple per staging
        /// row, in read order. Any single bad row means nothing is returned, even though lookup
        /// entities created for other rows are already saved. The callback takes document number,
        /// supplier code, row number and the new entity id.
        /// </summary>
        public static async Task<List<(ProductTransactionRow productTransactionRow, Func<string, string, int, int, Task> callback)>> GetInboundProductTransactionRows(SAPInboundProductTransaction sapInboundProductTransaction, ErpDatabaseContainer dbContext)
        {
            // Names of the entity properties that may be overwritten on rows that already exist;
            // new rows get every writable property.
            var updateFields = BaseHelper.GetConfiguration("InboundProductTransactionRows");
            List<SAPInboundProductTransactionRow> InboundProductTransactionRows = null;
            try
            {
                InboundProductTransactionRows = await _getPendingInboundProductTransactionRows(sapInboundProductTransaction);
            }
            catch (Exception e)
            {
                // Only the message of the read failure is carried into the SAPExceptions.
                throw new SAPExceptions("Error on reading SAP_InboundProductTransactionRows", e.Message);
            }

            // A document with no pending rows is treated as an error, not as an empty success.
            if (!InboundProductTransactionRows.Any())
                throw new SAPExceptions("Nothing to read from SAP_InboundProductTransactionRows", "");
            var rowsExceptions = new List<SAPException>();
            var inboundProductTransactionRowsToReturn = new List<(ProductTransactionRow, Func<string, string, int, int, Task>)>();

            foreach (var sapInboundProductTransactionRow in InboundProductTransactionRows)
            {
                try
                {
                    var inboundProductTransactionRow = await _createOrUpdate(
                        sapInboundProductTransactionRow,
                        updateFields,
                        dbContext);
                    inboundProductTransactionRowsToReturn.Add((inboundProductTransactionRow, _callBackInboundProductTransactionRow));
                }
                catch (Exception e)
                {
                    if (e is SAPExceptions)
                        rowsExceptions.AddRange((e as SAPExceptions).Exceptions);
                    else
                        rowsExceptions.AddRange(new SAPExceptions("Error on creating/updating", e.Message).Exceptions);
                }
            }

            // All row errors from the loop are thrown as one aggregate after every row has been
            // tried.
            if (rowsExceptions.Any())
                throw new SAPExceptions(rowsExceptions);

            return inboundProductTransactionRowsToReturn;

        }

        private static async Task<List<SAPInboundProductTransactionRow>> _getPendingInboundProductTransactionRows(SAPInboundProductTransaction sapInboundProductTransaction)
        {
            // Reads the staging rows in its own short-lived context.
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Parameter order matters: @p0 is the document number and @p1 the SAP supplier
                // code. Rows are materialised before the context is disposed.
                return await dbContext.Database.SqlQuery<SAPInboundProductTransactionRow>(
                    "SELECT * FROM dbo.SAP_GetInboundProductTransactionRows(@p0, @p1)",
                    sapInboundProductTransaction.DocumentNumber,
                    sapInboundProductTransaction.SAP_SupplierCode
                ).ToListAsync();
            }

        }

        /// <summary>
        /// Resolves the target entity, fills in the staging row's lookup ids, then copies field
        /// values. A row is loaded from the caller's context only when the staging Id is non-zero;
        /// an Id of 0, or one with no match, yields a new entity.
        /// </summary>
        private static async Task<ProductTransactionRow> _createOrUpdate(
            SAPInboundProductTransactionRow sapInboundProductTransactionRow,
            List<string> updateFields,
            ErpDatabaseContainer dbContext)
        {
            ProductTransactionRow InboundProductTransactionRow = null;
            if (!((int?)sapInboundProductTransactionRow.Id).IsNullOrZero())
            {
                InboundProductTransactionRow = await dbContext.ProductTransactionRows.Where(
                    x => x.Id == sapInboundProductTransactionRow.Id
                ).FirstOrDefaultAsync();
            }

            if (InboundProductTransactionRow == null)
            {
                InboundProductTransactionRow = new ProductTransactionRow();
            }

            // Lookup resolution runs before the ProductId check. Missing measure units or
            // categories may therefore already be created in the database even when this row is
            // then rejected.
            sapInboundProductTransactionRow = await _parseSapInboundProductTransactionRow(
                sapInboundProductTransactionRow
            );

            // ProductId is not resolved by the parser, so it must already be set on the staging
            // row; otherwise the row fails with the product code as detail.
            if (((int?)sapInboundProductTransactionRow.ProductId).IsNullOrZero())
                throw new SAPExceptions(Resources.Default_Messages_Missing_Label, sapInboundProductTransactionRow.SAP_ProductCode);

            // Each writable property of ProductTransactionRow is copied from the staging object's
            // property of the same name. The staging type must expose every one of those names: a
            // missing one makes GetProperty return null, and the row then fails. New rows take
            // every value, including ones the parser just filled in. Existing rows take only the
            // names listed in updateFields.
            foreach (var property in InboundProductTransactionRow.GetType().GetProperties().Where(x => x.CanWrite))
            {
                var update = false;
                if (InboundProductTransactionRow.IsNew) update = true;
                if (!InboundProductTransactionRow.IsNew && updateFields.Contains(property.Name)) update = true;

                if (update)
                    InboundProductTransactionRow.GetType().GetProperty(property.Name).SetValue(
                        InboundProductTransactionRow,
                        sapInboundProductTransactionRow.GetType().GetProperty(property.Name).GetValue(sapInboundProductTransactionRow)
                    );
            }

            // A loaded row is tracked by the caller's context and saved with the transaction; a
            // new one is added by the caller.
            return InboundProductTransactionRow;
        }

        /// <summary>
        /// Fills each lookup id that is null or zero by calling the matching helper with the SAP
        /// code. Each helper finds or creates the record in its own context and returns its id.
        /// SAPExceptions from the helpers are gathered so that all missing lookups of a row are
        /// reported at once. Any other exception type escapes immediately. The same object is
        /// changed in place and returned.
        /// </summary>
        private static async Task<SAPInboundProductTransactionRow> _parseSapInboundProductTransactionRow(
            SAPInboundProductTransactionRow sapInboundProductTransactionRow)
        {
            var rowsExceptions = new List<SAPException>();
            if (sapInboundProductTransactionRow.VatId.IsNullOrZero())
            {
                try
                {
                    // VAT, certification, declaration and cost centre pass the SAP code as both
                    // code and description.
                    sapInboundProductTransactionRow.VatId = await Vats.Helper.CreateOrUpdate(
                        sapInboundProductTransactionRow.SAP_VatCode,
                        sapInboundProductTransactionRow.SAP_VatCode
                    );
                }
                catch (SAPExceptions sapEx)
                {
                    rowsExceptions.AddRange(sapEx.Exceptions);
                }
            }

            if (sapInboundProductTransactionRow.CertificationId.IsNullOrZero())
            {
                try
                {
                    sapInboundProductTransactionRow.CertificationId = await Certifications.Helper.CreateOrUpdate(
                        sapInboundProductTransactionRow.SAP_CertificationCode,
                        sapInboundProductTransactionRow.SAP_CertificationCode
                    );
                }
                catch (SAPExceptions sapEx)
                {
                    rowsExceptions.AddRange(sapEx.Exceptions);
                }
            }

            if (sapInboundProductTransactionRow.DeclarationId.IsNullOrZero())
            {
                try
                {
                    sapInboundProductTransactionRow.DeclarationId = await Declarations.Helper.CreateOrUpdate(
                        sapInboundProductTransactionRow.SAP_DeclarationCode,
                        sapInboundProductTransactionRow.SAP_DeclarationCode
                    );
                }
                catch (SAPExceptions sapEx)
                {
                    rowsExceptions.AddRange(sapEx.Exceptions);
                }
            }

            // MainMeasureUnitId is cast to int? for the null-or-zero check, so a 0 here triggers
            // creation from the main measure unit code.
            if (((int?)sapInboundProductTransactionRow.MainMeasureUnitId).IsNullOrZero())
            {
                try
                {
                    // Resolved before the conversion below, which needs MainMeasureUnitId; if this
                    // call fails, the id stays as read and the errors are thrown after the
                    // conversion attempt.
                    sapInboundProductTransactionRow.MainMeasureUnitId = await MeasureUnits.Helper.CreateOrUpdate(
                        sapInboundProductTransactionRow.SAP_MainMeasureUnitCode
                    );
                }
                catch (SAPExceptions sapEx)
                {
                    rowsExceptions.AddRange(sapEx.Exceptions);
                }
            }

            if (sapInboundProductTransactionRow.ProductCategoryId.IsNullOrZero())
            {
                try
                {
                    sapInboundProductTransactionRow.ProductCategoryId = await ProductCategories.Helper.CreateOrUpdate(
                        sapInboundProductTransactionRow.SAP_ProductCategoryCode
                    );
                }
                catch (SAPExceptions sapEx)
                {
                    rowsExceptions.AddRange(sapEx.Exceptions);
                }
            }

            if (sapInboundProductTransactionRow.CostCenterId.IsNullOrZero())
            {
                try
                {
                    sapInboundProductTransactionRow.CostCenterId = await CostCenters.Helper.CreateOrUpdate(
                        sapInboundProductTransactionRow.SAP_CostCenterCode,
                        sapInboundProductTransactionRow.SAP_CostCenterCode
                    );
                }
                catch (SAPExceptions sapEx)
                {
                    rowsExceptions.AddRange(sapEx.Exceptions);
                }
            }

            // Conversion is attempted only when an alternative unit is set. A null Grammage is
            // passed as 0, and dimensions and main quantity go through as read.
            if (!((int?)sapInboundProductTransactionRow.AlternativeMeasureUnitId).IsNullOrZero())
            {
                // The alternative quantity is written only when TryConvert succeeds.
                if (MeasureUnitsHelpers.TryConvert(
                    sapInboundProductTransactionRow.ProductId,
                    sapInboundProductTransactionRow.MainMeasureUnitId,
                    sapInboundProductTransactionRow.AlternativeMeasureUnitId,
                    sapInboundProductTransactionRow.Dimension1,
                    sapInboundProductTransactionRow.Dimension2,
                    sapInboundProductTransactionRow.Grammage ?? 0,
                    sapInboundProductTransactionRow.MainQuantity,
                    out decimal converted))
                    sapInboundProductTransactionRow.AlternativeQuantity = converted;
            }

            // Thrown after every lookup has been tried, so the caller receives the full list for
            // this row.
            if (rowsExceptions.Any())
                throw new SAPExceptions(rowsExceptions);


            return sapInboundProductTransactionRow;
        }

        /// <summary>
        /// Marks one staging row as processed and stores the ERP row id in JalvovikId. It runs in
        /// its own context and is independent of the caller's transaction. The row is matched by
        /// document number, row number and supplier code, and only while Processed is still 0. A
        /// second call for the same row therefore updates nothing.
        /// </summary>
        private static async Task _callBackInboundProductTransactionRow(
            string documentNumber,
            string supplierCode,
            int rowNumber,
            int id)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Parameters are positional: @p0 LastUpdated (local time), @p1 the processed flag
                // 1, @p2 the ERP id, then document number, row number and supplier code.
                await dbContext.Database.ExecuteSqlCommandAsync(
                    "UPDATE SAP_InboundProductTransactionRows SET LastUpdated = @p0, Processed = @p1, JalvovikId = @p2 WHERE DocumentNumber = @p3 AND Processed = 0 AND RowNumber = @p4 AND SupplierCode = @p5",
                    DateTime.Now,
                    1,
                    id,
                    documentNumber,
                    rowNumber,
                    supplierCode
                );
            }
        }
    }
}
