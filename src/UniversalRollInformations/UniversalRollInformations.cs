/*
 * Turns two scanned codes for an inbound paper roll into an unsaved Pallet, and builds or reuses
 * the inbound product transaction and rows that receive it. Parse reads a fixed-width 18-character
 * product barcode into paper code, grammage, height, weight and linear meters, then maps the paper
 * code, grammage and height to a product through paper types and product ranges.
 * GetProductTransaction and AddProductTransaction find or build the inbound document for a
 * supplier, deposit and day, and GetProductTransactionRow then reuses or appends a row per product
 * and purchase-order row. Every method works on the caller's dbContext, and none of the shown code
 * saves changes.
 */
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.Utilities.MathExtensions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CyroNor.UniversalRollInformations
{
    public class UniversalRollInformations
    {
        /// <summary>
        /// Read from AppSettings on every access; GetProductTransaction filters on it and
        /// AddProductTransaction stamps it, so both agree on the same inbound type.
        /// </summary>
        public static int InboundTransactionTypeId
        {
            get { return AppSettings.GetValue<int>("CyroNor.UniversalRollInformations.InboundTransactionTypeId"); }
        }


        /// <summary>
        /// Convenience overload that discards the decoded barcode fields and returns only the
        /// pallet, supplier code and error text.
        /// </summary>
        public static Pallet Parse(ErpDatabaseContainer dbContext, string sscc, string productInformationsBarcode, out string supplierCode, out string errorString)
        {
            string paperCode;
            int grammage, height, weight, linearMeters;
            return Parse(dbContext, sscc, productInformationsBarcode, out supplierCode, out paperCode, out grammage, out height, out weight, out linearMeters, out errorString);
        }

        public static Pallet Parse(
            ErpDatabaseContainer dbContext, 
            string sscc, string productInformationsBarcode, 
            out string supplierCode, 
            out string returnPaperCode, out int returnGrammage, out int returnHeight, out int returnWeight, out int returnLinearMeters,
            out string errorString)
        {
            // Every out value is reset first so that each early null return leaves empty or zero
            // outputs, never stale ones.
            supplierCode = string.Empty;
            returnPaperCode = string.Empty;
            returnGrammage = 0;
            returnHeight = 0;
            returnWeight = 0;
            returnLinearMeters = 0;

            var pallet = new Pallet();

            string paperCode;
            int grammage, height, weight, linearMeters;
            // On a malformed barcode the parser's own error text is passed through unchanged and
            // no database query runs.
            if(!TryParseProductInformationsBarcode(productInformationsBarcode, out paperCode, out grammage, out height, out weight, out linearMeters, out errorString))
            {
                return null;
            }

            returnPaperCode = paperCode;
            returnGrammage = grammage;
            returnHeight = height;
            returnWeight = weight;
            returnLinearMeters = linearMeters;

            var errorBuilder = new StringBuilder();

            // Resolution runs in two steps: first the paper types whose external code holds this
            // paper code, then a product range of one of those types whose product has the scanned
            // grammage and height.
            var paperTypeIds = _getPaperTypeIds(dbContext, paperCode, grammage);

            if(!paperTypeIds.Any())
            {
                errorBuilder.AppendLine("Missing paper code: " + paperCode);
                errorString = errorBuilder.ToString();
                return null;
            }

            // FirstOrDefault over an int projection yields 0 when no range matches; that case ends
            // in the missing-product error below.
            int productId = dbContext.PaperTypeProductRanges
                .Where(x => !x.IsDeleted && paperTypeIds.Contains(x.PaperTypeId) && x.Product.Grammage == grammage && x.Product.Dimension1 == height && !x.Product.IsDeleted)
                .Select(x => x.ProductId)
                .FirstOrDefault();

            if(productId.IsNullOrZero())
            {
                errorBuilder.AppendLine($"Missing product: {paperCode} - {grammage} g/m2 {height} mm");
                errorString = errorBuilder.ToString();
                return null;
            }

            // The supplier code is taken only from a 14-character SSCC, as its last four
            // characters, e.g. "12345678905678" gives "5678"; any other length leaves it empty. A
            // null sscc throws here, but only after both lookups have succeeded.
            if (sscc.Length == 14)
            {
                supplierCode = sscc.Substring(10, 4);
            }

            pallet.Sscc = sscc;
            pallet.Barcode = sscc;
            pallet.ExternalReference = productInformationsBarcode;
            pallet.ProductId = productId;
            // The scanned weight becomes the pallet quantity, and the whole product barcode is
            // kept as the external reference.
            pallet.Quantity = weight;
            pallet.LinearMeters = linearMeters;
            return pallet;
        }

        /// <summary>
        /// Collects the ids of non-deleted paper types whose dash-separated external code holds
        /// paperCode as an exact token. The grammage parameter is not used in the shown body.
        /// </summary>
        private static List<int> _getPaperTypeIds(ErpDatabaseContainer dbContext, string paperCode, int grammage)
        {
            List<int> paperTypeIds;

            paperTypeIds = paperTypeIds = new List<int>();

            // The SQL Contains only narrows the candidates; the exact token check below drops
            // partial hits, e.g. for paperCode "AB" an external code "XAB-CD" passes Contains but
            // neither "XAB" nor "CD" equals "AB".
            foreach(var paperType in dbContext.PaperTypes.Where(x => x.ExternalCode != null && x.ExternalCode.Contains(paperCode) && !x.IsDeleted).ToList())
            {
                foreach(var paperTypeCode in paperType.ExternalCode.Split(new char[] { '-' }))
                {
                    if(paperTypeCode == paperCode)
                    {
                        paperTypeIds.Add(paperType.Id);
                        // Break stops after the first matching token, so each paper type id is
                        // added at most once.
                        break;
                    }
                }
            }

            return paperTypeIds;
        }

        /// <summary>
        /// Layout by position: 0-1 paper code, 2-4 grammage, 5-8 height, 9-12 weight, 13-17 linear
        /// meters. For example, "AB0801200045001500" yields "AB", 80, 1200, 450 and 1500.
        /// </summary>
        public static bool TryParseProductInformationsBarcode(string productInformationsBarcode, out string paperCode, out int grammage, out int height, out int weight, out int linearMeters, out string errorString)
        {
            var errorBuilder = new StringBuilder();

            paperCode = string.Empty;
            grammage = 0;
            height = 0;
            weight = 0;
            linearMeters = 0;

            // The length is checked before any Substring call, so the fixed offsets below cannot
            // run past the end. A null barcode throws NullReferenceException here.
            if(productInformationsBarcode.Length != 18)
            {
                errorBuilder.AppendLine("String must be 18 characters length");
                errorString = errorBuilder.ToString().Trim();
                return false;
            }

            paperCode = productInformationsBarcode.Substring(0, 2);

            // All four numeric fields are attempted even after a failure, so the error text lists
            // every field that failed, one per line.
            if (!int.TryParse(productInformationsBarcode.Substring(2, 3), out grammage))
            {
                errorBuilder.AppendLine("Cannot parse grammage");
            }

            if (!int.TryParse(productInformationsBarcode.Substring(5, 4), out height))
            {
                errorBuilder.AppendLine("Cannot parse height");
            }

            if (!int.TryParse(productInformationsBarcode.Substring(9, 4), out weight))
            {
                errorBuilder.AppendLine("Cannot parse weight");
            }

            if (!int.TryParse(productInformationsBarcode.Substring(13, 5), out linearMeters))
            {
                errorBuilder.AppendLine("Cannot parse linear meters");
            }

            // Trim removes the trailing newline that AppendLine leaves, so success is detected by
            // the text being empty.
            errorString = errorBuilder.ToString().Trim();

            if (!string.IsNullOrEmpty(errorString))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Searches only DbSet.Local, the entities already tracked by dbContext, not the database.
        /// A transaction from AddProductTransaction is found here only once it is tracked. Matching
        /// compares dates only, so any time on the same day matches.
        /// </summary>
        public static async Task<ProductTransaction> GetProductTransaction(ErpDatabaseContainer dbContext, int supplierId, int depositId, DateTime documentDate)
        {
            return dbContext.ProductTransactions.Local
                .Where(x => x.TransactionTypeId == InboundTransactionTypeId)
                .Where(x => x.SupplierId == supplierId)
                .Where(x => x.DepositId == depositId)
                .Where(x => x.DocumentDate.Date == documentDate.Date)
                .FirstOrDefault();
        }

        /// <summary>
        /// Builds a new inbound transaction in memory with supplier defaults and returns it.
        /// FirstAsync throws if supplierId does not exist. The supplier is loaded without tracking,
        /// together with its plants.
        /// </summary>
        public static async Task<ProductTransaction> AddProductTransaction(ErpDatabaseContainer dbContext, int supplierId, int depositId, string documentNumber, DateTime documentDate)
        {
            const decimal defaultValue = 1;

            var productTransaction = new ProductTransaction()
            {
                TransactionTypeId = InboundTransactionTypeId,
                DocumentNumber = documentNumber,
                DocumentDate = documentDate,
                IssueDate = documentDate,
                IssueDateTime = documentDate,
                DepositId = depositId,
                SupplierId = supplierId,
            };

            var supplier = await dbContext.Suppliers.Include(nameof(Supplier.SupplierPlants))
                .Where(x => x.Id == supplierId)
                .AsNoTracking()
                .FirstAsync();

            // The state id comes from configuration, like the transaction type.
            productTransaction.StateId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Printed");
            productTransaction.PaymentMethodId = supplier.PaymentMethodId;
            productTransaction.DeadlineId = supplier.DeadlineId;
            productTransaction.CarriageTypeId = supplier.CarriageTypeId;
            productTransaction.TransportTypeId = supplier.TransportTypeId;
            productTransaction.Discount1 = supplier.Discount2 ?? 0;
            productTransaction.Discount2 = 0;
            productTransaction.CurrencyId = supplier.CurrencyId;

            // The newest non-deleted rate for the supplier's currency is used; with no rate at
            // all, the value falls back to 1.
            var exchangeRates = await dbContext.ExchangeRates.Where(x => !x.IsDeleted && x.CurrencyId == productTransaction.CurrencyId).OrderByDescending(x => x.Date).ToListAsync();

            if(exchangeRates.Any())
            {
                productTransaction.ExchangeRateValue = exchangeRates.First().ExchangeRateValue;
            }
            else
            {
                productTransaction.ExchangeRateValue = defaultValue;
            }

            // Plant choice: the first non-deleted default plant; otherwise the only non-deleted
            // plant if there is exactly one; otherwise none. For example, two non-deleted plants
            // with neither marked default gives a null PlantId.
            if(supplier.SupplierPlants.Count(x => x.IsDefault && !x.IsDeleted) >= 1)
            {
                productTransaction.PlantId = supplier.SupplierPlants.First(x => x.IsDefault && !x.IsDeleted).PlantId;
            }
            else if(supplier.SupplierPlants.Count(x => !x.IsDeleted) == 1)
            {
                productTransaction.PlantId = supplier.SupplierPlants.First(x => !x.IsDeleted).PlantId;
            }
            else
            {
                productTransaction.PlantId = null;
            }

            return productTransaction;
        }

        /// <summary>
        /// Returns the first non-deleted row of this transaction for the product and purchase-order
        /// row, and creates and appends one if none exists. Repeated scans of the same product
        /// therefore land on the same row.
        /// </summary>
        public static async Task<ProductTransactionRow> GetProductTransactionRow(ProductTransaction productTransaction, int productId, ErpDatabaseContainer dbContext, int? purchaseOrderRowId = null)
        {
            // A zero id is turned into null so that rows without a purchase order match on null,
            // and a new row stores null rather than 0.
            if (purchaseOrderRowId.IsNullOrZero())
            {
                purchaseOrderRowId = null;
            }

            // The search is in memory, over the rows already in the transaction's collection.
            var productTransactionRow = productTransaction.ProductTransactionRows
                .Where(x => x.ProductId == productId && x.PurchaseOrderRowId == purchaseOrderRowId && !x.IsDeleted)
                .FirstOrDefault();

            if(productTransactionRow == null)
            {
                productTransactionRow = await _addProductTransactionRow(productTransaction, productId, purchaseOrderRowId, dbContext);
            }            

            return productTransactionRow;
        }

        /// <summary>
        /// Builds a row from the product's own data and, when a purchase-order row is given,
        /// overwrites most of those values with the order's. It appends the row to the
        /// transaction's collection, which is what lets GetProductTransactionRow find it later.
        /// </summary>
        private static async Task<ProductTransactionRow> _addProductTransactionRow(ProductTransaction productTransaction, int productId, int? purchaseOrderRowId, ErpDatabaseContainer dbContext)
        {
            var product = await dbContext.Products
                .Where(x => x.Id == productId)
                .AsNoTracking()
                .FirstAsync();

            // The next row number is one above the highest non-deleted row number, e.g. rows 1, 2
            // and 5 give 6; an empty transaction gives 1.
            var rowNumber = productTransaction.ProductTransactionRows
                .Where(x => !x.IsDeleted)
                .Select(x => x.RowNumber)
                .DefaultIfEmpty(0)
                .Max() + 1;

            // Nullable product dimensions and grammage default to 0. Prices start at zero unless a
            // purchase-order row supplies them.
            var  productTransactionRow = new ProductTransactionRow()
            {
                ProductTransaction = productTransaction,
                RowNumber = rowNumber,
                ProductId = product.Id,
                ProductCategoryId = product.ProductCategoryId,
                Grammage = product.Grammage ?? 0,
                IsClosed = false,
                Description1 = product.Description1,
                Description2 = product.Description2,
                Description3 = product.Description3,
                CertificationId = product.CertificationId,
                Dimension1 = product.Dimension1 ?? 0,
                Dimension2 = product.Dimension2 ?? 0,
                Dimension3 = product.Dimension3 ?? 0,
                MainMeasureUnitId = product.MainMeasureUnitId,
                AlternativeMeasureUnitId = product.AlternativeMeasureUnitId,
                InvoiceMeasureUnitId = product.MainMeasureUnitId,
                VatId = product.VatId,
                ConaiId = product.ConaiId,
                ConaiWeight = product.ConaiWeight,
                ValuePerUnit = 0.0m,
                InvoiceValuePerUnit = 0.0m,
            };

            if (!purchaseOrderRowId.IsNullOrZero())
            {
                // FirstAsync throws if the given purchase-order row id does not exist.
                var productPurchaseOrderRow = await dbContext.PurchaseOrderRows.Where(x => x.Id == purchaseOrderRowId).FirstAsync();

                productTransactionRow.CertificationId = productPurchaseOrderRow.CertificationId;
                productTransactionRow.DeclarationId = productPurchaseOrderRow.DeclarationId;
                productTransactionRow.Description1 = productPurchaseOrderRow.Description1;
                productTransactionRow.Description2 = productPurchaseOrderRow.Description2;
                productTransactionRow.Description3 = productPurchaseOrderRow.Description3;
                productTransactionRow.Dimension1 = productPurchaseOrderRow.Dimension1;
                productTransactionRow.Dimension2 = productPurchaseOrderRow.Dimension2;
                productTransactionRow.Dimension3 = productPurchaseOrderRow.Dimension3;
                productTransactionRow.MainMeasureUnitId = productPurchaseOrderRow.MainMeasureUnitId;
                productTransactionRow.AlternativeMeasureUnitId = productPurchaseOrderRow.AlternativeMeasureUnitId;
                productTransactionRow.InvoiceMeasureUnitId = productPurchaseOrderRow.InvoiceMeasureUnitId;
                productTransactionRow.Discount1 = productPurchaseOrderRow.Discount1;
                productTransactionRow.Discount2 = productPurchaseOrderRow.Discount2;
                productTransactionRow.DiscountAmount = productPurchaseOrderRow.DiscountAmount;
                productTransactionRow.VatId = productPurchaseOrderRow.VatId;
                productTransactionRow.PreExpensePerUnit = productPurchaseOrderRow.PreExpensePerUnit;
                productTransactionRow.ValuePerUnit = productPurchaseOrderRow.ValuePerUnit;
                productTransactionRow.InvoiceValuePerUnit = productPurchaseOrderRow.InvoiceValuePerUnit;

                // The exchanged invoice value is copied only when the order row has a nonzero
                // value; otherwise the row keeps its initial value.
                if(!productPurchaseOrderRow.ExchangedInvoiceValuePerUnit.IsNullOrZero())
                {
                    productTransactionRow.ExchangedInvoiceValuePerUnit = productPurchaseOrderRow.ExchangedInvoiceValuePerUnit;
                }

                productTransactionRow.ManufacturerSupplierId = productPurchaseOrderRow.ManufacturerSupplierId;
            }

            productTransaction.ProductTransactionRows.Add(productTransactionRow);

            return productTransactionRow;
        }
    }

    /// <summary>
    /// Holds the two raw scanned strings, the SSCC and the product barcode, that Parse takes as
    /// input.
    /// </summary>
    public class UniversalRollInformation
    {
        public string Sscc { get; set; }
        public string ProductInformationBarcode { get; set; }
    }
}
