/*
 * Imports goods-receipt documents from fixed-width text files, one record per line, and matches
 * them to existing purchase orders. Each line is split into named fields by _toDictionary. The
 * first line also supplies the header, which _parseHeader turns into a ProductTransaction with its
 * supplier resolved. Every line, the first included, goes through _parseRow, which builds a
 * transaction row from the matching purchase order row. CreateInbound saves the result unless an
 * equal document already exists, while GetInbound only returns it to the caller.
 */
using ERP.Database;
using ERP.Domain.Constants;
using ERP.Domain;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Helpers;
using ERP.Domain.Services;
using ERP.Domain.Utilities.MathExtensions;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CyroNor.Input
{
    public static class DynaOrdInput
    {
        /// <summary>
        /// Returns false only when the header's supplier cannot be resolved. Lines whose purchase
        /// order row is not found are skipped silently, so a file can import with fewer rows than
        /// lines.
        /// </summary>
        public static bool CreateInbound(string filename)
        {
            var line = string.Empty;
            var isHeader = true;
            ProductTransaction productTransaction = null;
            using (var file = new StreamReader(filename))
            {
                while ((line = file.ReadLine()) != null)
                {
                    var fields = _toDictionary(line);
                    if (isHeader)
                    {
                        isHeader = false;
                        // A null header means the supplier could not be found, so nothing is imported.
                        productTransaction = _parseHeader(fields);
                        if (productTransaction == null)
                            return false;
                    }

                    // The first line is both header and row, so it is parsed here as well and is
                    // not skipped.
                    var row = _parseRow(fields, productTransaction);
                    if (row != null)
                        productTransaction.ProductTransactionRows.Add(row);
                }

                using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    // Duplicate check on supplier, exact document date, document number and
                    // transaction type among rows that are not deleted. When a match exists
                    // nothing is saved, yet the method still returns true below.
                    if (!context.ProductTransactions.Any(x => x.SupplierId == productTransaction.SupplierId
                                                          && x.DocumentDate == productTransaction.DocumentDate
                                                          && x.IsDeleted == false
                                                          && x.DocumentNumber == productTransaction.DocumentNumber
                                                          && x.TransactionTypeId == productTransaction.TransactionTypeId))
                    {
                        context.ProductTransactions.Add(productTransaction);
                        context.SaveChanges();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike CreateInbound, any unmatched line rejects the whole file, and nothing is saved
        /// here. The caller's transaction type replaces the one set by _parseHeader.
        /// </summary>
        public static ProductTransaction GetInbound(string filename, int transactionTypeId)
        {
            var line = string.Empty;
            var isHeader = true;
            ProductTransaction productTransaction = null;
            using (var file = new StreamReader(filename))
            {
                while ((line = file.ReadLine()) != null)
                {
                    var fields = _toDictionary(line);
                    if (isHeader)
                    {
                        isHeader = false;
                        productTransaction = _parseHeader(fields);
                        if (productTransaction == null)
                            return null;
                        if (productTransaction != null)
                        {
                            productTransaction.TransactionTypeId = transactionTypeId;
                        }
                    }

                    var row = _parseRow(fields, productTransaction);
                    if (row != null)
                        productTransaction.ProductTransactionRows.Add(row);
                    else
                        return null;
                }

                using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    // This check ignores the transaction type and compares dates by day only, so
                    // any live document for the same supplier, day and number makes the method
                    // return null.
                    if (context.ProductTransactions.Any(x => x.SupplierId == productTransaction.SupplierId
                                                            && DbFunctions.TruncateTime(x.DocumentDate) == DbFunctions.TruncateTime(productTransaction.DocumentDate)
                                                            && x.IsDeleted == false
                                                            && x.DocumentNumber == productTransaction.DocumentNumber))
                    {
                        return null;
                    }
                }
            }
            return productTransaction;
        }

        /// <summary>
        /// Returns null when no supplier is found by the name field or through the referenced
        /// purchase order. Otherwise it fills supplier defaults, the supplier's default plant and
        /// the latest exchange rate.
        /// </summary>
        private static ProductTransaction _parseHeader(Dictionary<string, string> row)
        {
            using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var result = new ProductTransaction();
                // Leading zeros are removed so that a padded value such as "000123" matches the
                // stored number "123".
                var purchaseOrderDocumentNumber = row[InputFieldNames.RIFERIMENTO_ORDINE_CLIENTE.ToString()].Trim().TrimStart('0').Trim();
                var documentNumber = row[InputFieldNames.NUMBOLLA.ToString()].Trim().TrimStart('0').Trim();
                // Throws FormatException if the field is not exactly eight digits in yyyyMMdd
                // form.
                var documentDate = DateTime.ParseExact(row[InputFieldNames.DATABOLLA.ToString()].Trim(), "yyyyMMdd", CultureInfo.InvariantCulture);
                result.TransactionTypeId = (int)TransactionTypeEnum.OrdineSoggettoAdAutorizzazione;
                result.StateId = (int)TransactionStateEnum.SuspendedRow;
                result.DocumentNumber = documentNumber;
                result.DocumentDate = documentDate;
                var supplierName = row[InputFieldNames.RAGIONE_SOCIALE_CLIENTE.ToString()].Trim();
                // The match is a substring match on Name1, and the first hit is taken, so a short
                // name can match a different supplier.
                var supplier = context.Suppliers.Where(x => x.Name1.Contains(supplierName)).AsNoTracking().FirstOrDefault();

                if (supplier == null)
                {
                    supplierName = supplierName.Replace(".", string.Empty); //toglie il punto dopo Gruppo Spa
                    supplier = context.Suppliers.Where(x => x.Name1.Contains(supplierName)).AsNoTracking().FirstOrDefault();
                }

                // Last fallback: take the supplier from a purchase order whose document number
                // equals the referenced order number. A null or zero id means there is no such
                // order.
                if (supplier == null)
                {
                    // Possibile che non ci sia il nome fornitore?
                    var supplierId = context.PurchaseOrders.Where(x => x.DocumentNumber == purchaseOrderDocumentNumber).Select(x => x.SupplierId).FirstOrDefault();
                    if (MathExtensions.IsNullOrZero(supplierId))
                        return null;
                    supplier = context.Suppliers.Where(x => x.Id == supplierId).AsNoTracking().FirstOrDefault();
                }
                result.SupplierId = supplier.Id;
                // PlantId stays null when the supplier has no default plant that is not deleted.
                result.PlantId = context.SuppliersPlants.Where(x => x.SupplierId == supplier.Id && x.IsDeleted == false && x.IsDefault).FirstOrDefault()?.PlantId;
                result.PaymentMethodId = supplier.PaymentMethodId;
                result.DeadlineId = supplier.DeadlineId;
                result.CarriageTypeId = supplier.CarriageTypeId;
                result.TransportTypeId = supplier.TransportTypeId;
                result.Discount1 = supplier.Discount2.GetValueOrDefault();
                result.Discount2 = default(decimal);
                result.CurrencyId = supplier.CurrencyId;
                result.UserId = 1;
                // The most recent rate by date is used. With no rate for the currency the value is
                // zero.
                var exchangeRates = context.ExchangeRates.Where(x => x.IsDeleted == false && x.CurrencyId == result.CurrencyId).OrderByDescending(x => x.Date);
                if (exchangeRates.Any())
                    result.ExchangeRateValue = exchangeRates.First().ExchangeRateValue;
                else
                    result.ExchangeRateValue = default(decimal);
                return result;
            }
        }

        /// <summary>
        /// Returns null when no purchase order row matches. As a side effect it writes the line's
        /// closed flag back to that purchase order row and saves it, even when called from
        /// GetInbound.
        /// </summary>
        private static ERP.Database.ProductTransactionRow _parseRow(Dictionary<string, string> row, ERP.Database.ProductTransaction productTransaction)
        {
            using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var result = new ERP.Database.ProductTransactionRow();
                var purchaseOrderDocumentNumber = row[InputFieldNames.RIFERIMENTO_ORDINE_CLIENTE.ToString()].TrimStart('0').Trim();
                var purchaseOrderRowNumber = int.Parse(row[InputFieldNames.RIFERIMENTO_RIGA_CLIENTE.ToString()].Trim());
                var purchaseOrderRow = context.PurchaseOrderRows
                    .Include("Product")
                    .Include("PurchaseOrder")
                    .Where(x => x.PurchaseOrder.SupplierId == productTransaction.SupplierId
                    && x.PurchaseOrder.DocumentNumber == purchaseOrderDocumentNumber
                    && x.RowNumber == purchaseOrderRowNumber).FirstOrDefault();

                // If the exact row number is missing, the next row number is tried, so a line
                // naming row 10 can bind to row 11.
                if (purchaseOrderRow == null)
                {
                    purchaseOrderRow = context.PurchaseOrderRows
                        .Include("Product")
                        .Include("PurchaseOrder")
                        .Where(x => x.PurchaseOrder.SupplierId == productTransaction.SupplierId
                        && x.PurchaseOrder.DocumentNumber == purchaseOrderDocumentNumber
                        && x.RowNumber == purchaseOrderRowNumber + 1).FirstOrDefault();
                }

                if (purchaseOrderRow == null)
                    return null;

                // Set on every matched row, so the deposit of the last matched line ends up on the
                // header.
                productTransaction.DepositId = purchaseOrderRow.PurchaseOrder.DepositId;
                var goodsQuantityRaw = row[InputFieldNames.QUANTITA_SPEDITA.ToString()].Trim().TrimStart('0').PadLeft(5, '0');
                // The raw value has four implied decimals: "00012500" trims to "12500" and becomes
                // "1.2500". Shorter values, including an all-zero field, are padded back to five
                // digits first.
                var mainQuantity = decimal.Parse(goodsQuantityRaw.Insert(goodsQuantityRaw.Length - 4, "."), CultureInfo.InvariantCulture);
                // An empty or all-zero invoiced quantity stays zero here and is derived further
                // down.
                var invoicedQuantityRaw = row[InputFieldNames.QUANTITA_FATTURATA.ToString()].Trim().TrimStart('0');
                var invoicedQuantity = default(decimal);
                if (!string.IsNullOrEmpty(invoicedQuantityRaw))
                {
                    invoicedQuantityRaw = invoicedQuantityRaw.PadLeft(5, '0');
                    invoicedQuantityRaw = invoicedQuantityRaw.Insert(invoicedQuantityRaw.Length - 4, ".");
                    invoicedQuantity = decimal.Parse(invoicedQuantityRaw, CultureInfo.InvariantCulture);
                }

                result.RowNumber = int.Parse(row[InputFieldNames.NUMRIGABOLLA.ToString()].Trim());
                result.UdcNumber = int.Parse(row[InputFieldNames.NUMERO_COLLI_SPEDITI.ToString()].Trim());
                result.ProductCategoryId = purchaseOrderRow.ProductCategoryId;
                result.ProductId = purchaseOrderRow.Product.Id;
                result.Description1 = purchaseOrderRow.Product.Description1;
                result.Description2 = purchaseOrderRow.Product.Description2;
                result.Description3 = purchaseOrderRow.Product.Description3;
                result.Dimension1 = purchaseOrderRow.Product.Dimension1.GetValueOrDefault(decimal.Zero);
                result.Dimension2 = purchaseOrderRow.Product.Dimension2.GetValueOrDefault(decimal.Zero);
                result.Dimension3 = purchaseOrderRow.Product.Dimension3.GetValueOrDefault(decimal.Zero);
                result.Grammage = purchaseOrderRow.Product.Grammage;
                result.VatId = purchaseOrderRow.Product.VatId;
                result.PurchaseOrderRowId = purchaseOrderRow.Id;
                result.ProductionOrderRowId = purchaseOrderRow.ProductionOrderRowId;
                result.MainMeasureUnitId = purchaseOrderRow.MainMeasureUnitId;
                result.AlternativeMeasureUnitId = purchaseOrderRow.AlternativeMeasureUnitId;
                result.InvoiceMeasureUnitId = purchaseOrderRow.InvoiceMeasureUnitId;
                result.ValuePerUnit = purchaseOrderRow.ValuePerUnit;
                result.InvoiceValuePerUnit = purchaseOrderRow.InvoiceValuePerUnit;
                result.IsSuspended = false;
                // When both quantities are equal but the invoice unit differs from the main unit,
                // the invoiced value is recomputed from the shipped quantity and the purchase
                // order row's two dimensions.
                if (invoicedQuantity == mainQuantity)
                {
                    if (result.MainMeasureUnitId != result.InvoiceMeasureUnitId)
                    {
                        MeasureUnitsHelpers.TryConvertUnitToSquareMeters(goodsQuantity: mainQuantity, dimension1: purchaseOrderRow.Dimension1, dimension2: purchaseOrderRow.Dimension2, bom: null, result: out invoicedQuantity);
                    }
                }
                // The out parameter always overwrites invoicedQuantity, so whatever the conversion
                // yields, zero included, is kept.
                if (MathExtensions.IsNullOrZero(invoicedQuantity))
                {
                    MeasureUnitsHelpers.TryConvertUnitToSquareMeters(goodsQuantity: mainQuantity, dimension1: purchaseOrderRow.Dimension1, dimension2: purchaseOrderRow.Dimension2, bom: null, result: out invoicedQuantity);
                }
                // A line with no usable invoice quantity aborts the whole import with an exception
                // rather than being skipped.
                if (MathExtensions.IsNullOrZero(invoicedQuantity))
                {
                    throw new Exception("Error getting invoice quantity");
                }
                result.MainQuantity = mainQuantity;
                result.AlternativeQuantity = invoicedQuantity;
                result.InvoiceQuantity = invoicedQuantity;
                // When the alternative unit is the main unit, the alternative quantity is the
                // shipped quantity and not the invoiced one.
                if (result.MainMeasureUnitId == result.AlternativeMeasureUnitId)
                {
                    result.AlternativeQuantity = mainQuantity;
                }
                if (WebOrd.WebordManager._isFenlelio)
                    result.CertificationId = purchaseOrderRow.CertificationId;

                // Only an exact "S" after trimming marks the order row as settled. Any other value
                // leaves it open.
                result.IsClosed = row[InputFieldNames.SALDO.ToString()].Trim() == "S" ? true : false;
                // This overrides the false set earlier, so every parsed row is stored as
                // suspended.
                result.IsSuspended = true;

                // purchaseOrderRow is tracked by this context, so SaveChanges persists the new
                // closed flag.
                purchaseOrderRow.IsClosed = result.IsClosed;
                context.SaveChanges();

                return result;
            }
        }

        /// <summary>
        /// Slices the line by position in enum value order, each field taking the width found at
        /// that enum value's index in _fieldsLength. Substring throws ArgumentOutOfRangeException
        /// if the line is shorter than the combined widths, 564 characters, and characters past
        /// that point are ignored.
        /// </summary>
        private static Dictionary<string, string> _toDictionary(string row)
        {
            var result = new Dictionary<string, string>();
            var position = 0;
            foreach (InputFieldNames name in Enum.GetValues(typeof(InputFieldNames)))
            {
                var length = _fieldsLength[(int)name];
                result.Add(name.ToString(), row.Substring(position, length));
                position += length;
            }
            return result;
        }

        /// <summary>
        /// Widths of the 41 fields, in enum order. Each InputFieldNames value must be a valid index
        /// here, and changing a width shifts every later field.
        /// </summary>
        private static List<int> _fieldsLength = new List<int>()
        {
            16,16,40,2,2,8,4,8,8,4,20,20,25,25,25,
            4,4,4,4,3,17,4,3,17,3,17,4,4,17,5,4,6,4,6,4,6,20,60,60,60,
            1
        };
    }
}
