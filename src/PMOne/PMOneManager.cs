/*
 * Imports wound rolls from a remote API into the ERP database as inbound product transactions,
 * then reports each stored roll back to the API as read. ImportRolls fetches the rolls through one
 * of two request paths picked by mode and hands them to _loadInbounds. That method groups the
 * rolls by document, checks that the deposit, supplier and machine codes exist, finds or creates
 * the transaction header through _getInboundProductTransaction, and writes rows through
 * _createInboundProductTransactionRow. One context opened in _loadInbounds is passed to the
 * helpers, and each helper calls SaveChanges itself, so headers and rows saved before a later
 * failure stay stored. The transformation helpers split existing pallets, found by SSCC, into a
 * loaded part and a remainder under one row.
 */
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System;
using CyroNor.PMOne.Objects;
using ERP.Domain.Components;
using ERP.Domain.Helpers;

namespace CyroNor.PMOne
{
    /// <summary>
    /// Has only static members and keeps no state between calls; each database helper either
    /// receives its context or opens its own.
    /// </summary>
    public class PMOneManager
    {
        /// <summary>
        /// Mode 0 fetches with GetRolls and acknowledges with ReadRoll, while mode 1 uses the APIS_
        /// pair, so rolls are always reported back through the same path they were fetched from.
        /// </summary>
        public static async Task<bool> ImportRolls(int mode = 0)
        {
            List<RollsWind> rolls = null;

            if (mode == 0)
                rolls = await Requests.Api.GetRolls();

            if (mode == 1)
                rolls = await Requests.Api.APIS_GetRolls();

            // Only the first roll's deposit, supplier, transaction type and machine codes are
            // used, so every roll in one batch is assumed to share them. An empty list leaves them
            // null and stores nothing, and a mode other than 0 or 1 leaves rolls null.
            string depositCode = rolls.FirstOrDefault()?.DepositCode;
            string supplierCode = rolls.FirstOrDefault()?.SupplierCode;

            string transactionTypeCode = rolls.FirstOrDefault()?.TransactionTypeCode;
            string machineCode = rolls.FirstOrDefault()?.MachineCode;

            // Progress and error messages from loading are written to the console through this
            // callback.
            bool result = await _loadInbounds(transactionTypeCode,
                depositCode,
                supplierCode,
                machineCode,
                rolls, x => Console.WriteLine(x));

            // Rolls are acknowledged only after loading returns true, one awaited call per roll in
            // list order, so a failed load leaves every roll in the batch unacknowledged.
            if (result)
            {
                if (mode == 0) {
                    foreach (var roll in rolls)
                    {
                        await Requests.Api.ReadRoll(roll.Sscc);
                    }
                }

                if (mode == 1)
                {
                    foreach (var roll in rolls)
                    {
                        await Requests.Api.APIS_ReadRoll(roll.Sscc);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false at the first missing deposit, supplier or machine, unknown product or
        /// unsaved row, and true after every group is stored; headers and rows saved before a
        /// failure are not rolled back.
        /// </summary>
        private static async Task<bool> _loadInbounds(string inboundTransactionTypeCode, string depositCode, string supplierCode, string machineCode,
            IEnumerable<RollsWind> pallets, Action<string> callbackAction = null)
        {
            var loadPallets = new List<Pallet>();

            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // The key is an anonymous type, so rolls with the same document number but
                // different dates form separate groups, and each group gets its own header lookup.
                foreach (var productionOrderPallets in pallets.GroupBy(pallet => new { pallet.DocumentNumber, pallet.DocumentDate }).ToList())
                {
                    // The id lookup yields 0 when no deposit has the code, which is treated as
                    // missing; the codes are the same for every group, so the check repeats with
                    // the same result.
                    if (MathExtensions.IsNullOrZero(dbContext.Deposits.Where(x => x.Code == depositCode).Select(x => x.Id).FirstOrDefault()))
                    {
                        callbackAction.Invoke("ERROR PARSING! MISSING DEPOSIT " + depositCode);
                        return false;
                    }

                    // Supplier and machine are optional: a null or empty code skips its existence
                    // check entirely.
                    if (!string.IsNullOrEmpty(supplierCode))
                    {
                        if (MathExtensions.IsNullOrZero(dbContext.Suppliers.Where(x => x.Code == supplierCode).Select(x => x.Id).FirstOrDefault()))
                        {
                            callbackAction.Invoke("ERROR PARSING! MISSING SUPPLIER " + supplierCode);
                            return false;
                        }
                    }

                    if (!string.IsNullOrEmpty(machineCode))
                    {
                        if (MathExtensions.IsNullOrZero(dbContext.Machines.Where(x => x.Code == machineCode).Select(x => x.Id).FirstOrDefault()))
                        {
                            callbackAction.Invoke("ERROR PARSING! MISSING MACHINE " + machineCode);
                            return false;
                        }
                    }

                    // The stored document number is the roll's number followed by the deposit
                    // code, for example "1234" and "D1" give "1234D1". The lookup matches it
                    // exactly, so a re-run reuses the existing transaction instead of creating a
                    // new one.
                    var productTransaction = _getInboundProductTransaction(dbContext, productionOrderPallets.Key.DocumentNumber + depositCode, productionOrderPallets.Key.DocumentDate, depositCode, supplierCode, machineCode, inboundTransactionTypeCode);

                    // Inside one document, rolls are grouped by production order row, and each
                    // group becomes one transaction row whose product is taken from its first
                    // roll.
                    foreach (var pallet in productionOrderPallets.ToList().GroupBy(pallet => pallet.ProductionOrderRowId).ToList())
                    {
                        int productId = pallet.First().ProductId;

                        callbackAction.Invoke($"PARSING {productId}");

                        // A product id of 0 reports the failure and stops the whole load.
                        if (!MathExtensions.IsNullOrZero(productId))
                        {
                            // Takes the first non-deleted location of the header's deposit with no
                            // ordering, so the database decides which one; 0 when the deposit has
                            // no location.
                            var defaultDepositLocationId = dbContext.DepositLocations.Where(x => x.DepositId == productTransaction.DepositId && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();


                            var productTransactionRow = _createInboundProductTransactionRow(productTransaction, productId, defaultDepositLocationId, pallet.ToList(), dbContext);

                            if (productTransactionRow == null)
                            {
                                if (callbackAction != null)
                                {
                                    callbackAction.Invoke($"Failed to save {productTransaction.DocumentNumber} product {productId}");
                                    return false;
                                }
                            }
                            else
                            {
                                if (callbackAction != null)
                                    loadPallets.AddRange(productTransactionRow.ProductTransactionRowPallets.Select(x => x.Pallet));
                            }

                            
                        }
                        else
                        {
                            if (callbackAction != null)
                            {
                                callbackAction.Invoke($"Failed to find product {productId} - document {productTransaction.DocumentNumber} {supplierCode}");
                                return false;
                            }
                        }
                    }
                }
            }

            // Also reported when the roll list is empty, since no group then runs.
            callbackAction.Invoke("DONE");

            return true;
        }

        /// <summary>
        /// Looks up the first non-deleted product with the code and returns its id, or 0 when none
        /// matches.
        /// </summary>
        private static int _getProductId(string productCode, ErpDatabaseContainer dbContext, Action<string> callbackAction = null)
        {
            var productId = dbContext.Products.Where(x => x.Code == productCode && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();

            if (!MathExtensions.IsNullOrZero(productId))
                return productId;
            else
                return 0;
        }

        /// <summary>
        /// When both supplier and machine codes are given, the machine query runs second and its
        /// result, even null, replaces the supplier match. Among matches, the one with the highest
        /// Id is returned.
        /// </summary>
        private static ProductTransaction _getInboundProductTransaction(ErpDatabaseContainer dbContext, string documentNumber, DateTime documentDate, string depositCode, string supplierCode, string machineCode, string transactionTypeCode)
        {
            ProductTransaction productTransaction = null;
            //Ricerco con il mio documentNumber
            if (!string.IsNullOrEmpty(supplierCode))
            {
                productTransaction = dbContext.ProductTransactions.Where(x => x.Supplier.Code == supplierCode && x.Deposit.Code == depositCode && x.TransactionType.Code == transactionTypeCode && x.DocumentNumber == documentNumber && !x.IsDeleted).OrderByDescending(x => x.Id).FirstOrDefault();
            }

            if (!string.IsNullOrEmpty(machineCode))
            {
                productTransaction = dbContext.ProductTransactions.Where(x => x.Machine.Code == machineCode && x.Deposit.Code == depositCode && x.TransactionType.Code == transactionTypeCode && x.DocumentNumber == documentNumber && !x.IsDeleted).OrderByDescending(x => x.Id).FirstOrDefault();
            }
            
            // With no match, a new header is built from ids looked up by code.
            if (productTransaction==null)
            {
                // Each First() throws if no non-deleted record has the code. The machine and
                // supplier are optional: an empty code leaves them null.
                int inboundTransactionTypeId = dbContext.TransactionTypes.Where(x => x.Code == transactionTypeCode && !x.IsDeleted).Select(x => x.Id).First();
                int destinationDepositId = dbContext.Deposits.Where(x => x.Code == depositCode && !x.IsDeleted).Select(x => x.Id).First();
                int? destinationMachineId = dbContext.Machines.Where(x => x.Code == machineCode && !x.IsDeleted).Select(x => (int?)x.Id).FirstOrDefault();
                int? destinationsupplierId = dbContext.Suppliers.Where(x => x.Code == supplierCode && !x.IsDeleted).Select(x => (int?)x.Id).FirstOrDefault();

                // The new header's state id comes from application settings under this key.
                var printedState = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Printed");

                productTransaction = new ProductTransaction()
                {
                    TransactionTypeId = inboundTransactionTypeId,
                    SupplierId = destinationsupplierId,
                    DocumentNumber = documentNumber,
                    DocumentDate = documentDate,
                    DepositId = destinationDepositId,
                    MachineId = destinationMachineId,
                    StateId = printedState
                };
                
                dbContext.ProductTransactions.Add(productTransaction);
                // Saving here assigns productTransaction.Id, which the row built next copies into
                // ProductTransactionId.
                dbContext.SaveChanges();
            }

            return productTransaction;
        }

        /// <summary>
        /// Builds one row for a group of rolls, adds one new pallet per roll, and saves all of it
        /// in a single SaveChanges; returns the row when anything was written, otherwise null.
        /// </summary>
        private static ProductTransactionRow _createInboundProductTransactionRow(ProductTransaction productTransaction, int productId, int defaultDepositLocationId, IEnumerable<RollsWind> pallets, ErpDatabaseContainer dbContext)
        {
            // Read without tracking because the product only supplies values to copy; First throws
            // if no product has this id.
            var product = dbContext.Products.Where(x => x.Id == productId).AsNoTracking().First();

            // Next row number is the highest non-deleted row number plus one: rows 1, 2 and 4 give
            // 5, and no rows give 1 through DefaultIfEmpty(0).
            int rowNumber = dbContext.ProductTransactionRows.Where(x => x.ProductTransactionId == productTransaction.Id && !x.IsDeleted).Select(x => x.RowNumber).DefaultIfEmpty(0).Max() + 1;

            // Rolls of 120.5 and 80 give 200.5, which is used as the main, alternative and invoice
            // quantity; all three unit ids below are set to the main unit.
            var totalMeasures = pallets.Sum(pallet => Convert.ToDecimal(pallet.Quantity));
            // Every roll here shares this id, as it is the grouping key in _loadInbounds.
            var productionOrderRowId = pallets.First().ProductionOrderRowId;

            ProductTransactionRow productTransactionRow = new ProductTransactionRow()
            {
                ProductTransactionId = productTransaction.Id,
                ProductionOrderRowId = productionOrderRowId,
                RowNumber = rowNumber,
                ProductId = product.Id,
                ProductCategoryId = product.ProductCategoryId,
                Grammage = product.Grammage ?? 0,
                IsClosed = false,
                Description1 = product.Description1,
                Description2 = product.Description2,
                Description3 = product.Description3,
                Dimension1 = product.Dimension1 ?? 0,
                Dimension2 = product.Dimension2 ?? 0,
                Dimension3 = product.Dimension3 ?? 0,
                MainMeasureUnitId = product.MainMeasureUnitId,
                AlternativeMeasureUnitId = product.MainMeasureUnitId,
                InvoiceMeasureUnitId = product.MainMeasureUnitId,
                MainQuantity = totalMeasures,
                AlternativeQuantity = totalMeasures,
                InvoiceQuantity = totalMeasures,
                VatId = product.VatId,
                ConaiId = product.ConaiId,
                ConaiWeight = product.ConaiWeight
            };

            foreach (var pallet in pallets)
            {
                // Each roll becomes a new pallet at the default location, neither printed nor
                // downloaded, with the new row as its inbound row.
                Pallet loadPallet = new Pallet();
                    loadPallet.ExternalReference = pallet.ExternalReference;
                    loadPallet.Sscc = pallet.Sscc;
                    loadPallet.Barcode = pallet.Barcode;
                    loadPallet.ProductId = product.Id;
                    loadPallet.DepositLocationId = defaultDepositLocationId;
                    loadPallet.HasBeenDownloaded = false;
                    loadPallet.HasBeenPrinted = false;
                    loadPallet.Quantity = Convert.ToDecimal(pallet.Quantity);
                    loadPallet.LinearMeters = 0;
                    loadPallet.InboundProductTransactionRow = productTransactionRow;
                    loadPallet.ProductionOrderRowId = productionOrderRowId;
                    loadPallet.ProductionDateTime = pallet.ProductionDateTime;

                // The link between row and pallet carries the same quantity as the pallet.
                var palletTransactionRow = new ProductTransactionRowPallet
                {
                    Pallet = loadPallet,
                    Quantity = loadPallet.Quantity
                };

                productTransactionRow.ProductTransactionRowPallets.Add(palletTransactionRow);
            }

            // UdcNumber is the number of pallets, which is one per roll in the group.
            productTransactionRow.UdcNumber = productTransactionRow.ProductTransactionRowPallets.Count;

            dbContext.ProductTransactionRows.Add(productTransactionRow);

            // SaveChanges returns the count of entities written, here the row, its pallets and
            // their links, so any positive count counts as success.
            if (dbContext.SaveChanges() > 0)
            {
                return productTransactionRow;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Opens its own context and saves at once, so the returned Id is set; the location code is
        /// also used as its description.
        /// </summary>
        private static int _createLocationAndGetId(int depositId, string locationCode)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                DepositLocation depositLocation = new DepositLocation()
                {
                    DepositId = depositId,
                    Code = locationCode,
                    Description = locationCode,
                    LocationTypeId = 92
                };

                dbContext.DepositLocations.Add(depositLocation);
                dbContext.SaveChanges();

                return depositLocation.Id;
            }
        }

        /// <summary>
        /// Matches the document number with Contains, so "ABC" also finds "ABC_001". When
        /// maxDocumentLength is set and the newest match already has that many non-deleted rows,
        /// for example 10 of 10, a new header is created instead.
        /// </summary>
        private static ProductTransaction _getTransformationProductTransaction(ErpDatabaseContainer dbContext, string depositCode, string machineCode, string transactionTypeCode, string documentNumber, int? maxDocumentLength = null)
        {
            var productTransaction = dbContext.ProductTransactions.Where(x => x.Machine.Code == machineCode && x.Deposit.Code == depositCode && x.TransactionType.Code == transactionTypeCode && x.DocumentNumber.Contains(documentNumber) && !x.IsDeleted).OrderByDescending(x => x.Id).FirstOrDefault();

            if (productTransaction != null)
            {
                if (!maxDocumentLength.IsNullOrZero())
                {
                    if (dbContext.ProductTransactionRows.Where(x => x.ProductTransactionId == productTransaction.Id && !x.IsDeleted).Count() >= maxDocumentLength.Value)
                    {
                        productTransaction = null;
                    }
                }
            }

            if (productTransaction == null)
            {

                var transactionTypeId = dbContext.TransactionTypes.Where(x => x.Code == transactionTypeCode && !x.IsDeleted).Select(x => x.Id).First();
                var depotId = dbContext.Deposits.Where(x => x.Code == depositCode && !x.IsDeleted).Select(x => x.Id).First();
                // Unlike the inbound header, the machine is required here: First throws if no
                // non-deleted machine has the code.
                var machineId = dbContext.Machines.Where(x => x.Code == machineCode && !x.IsDeleted).Select(x => x.Id).First();

                var printedState = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductTransactionStates:Printed");

                // Document date is today and transport time is now, not values taken from the
                // rolls.
                productTransaction = new ProductTransaction()
                {
                    TransactionTypeId = transactionTypeId,
                    DocumentNumber = documentNumber,
                    DocumentDate = DateTime.Today,
                    MachineId = machineId,
                    DepositId = depotId,
                    TransportDateTime = DateTime.Now,
                    StateId = printedState,
                };

                if (!maxDocumentLength.IsNullOrZero())
                {
                    // The suffix is the count of non-deleted headers whose number contains
                    // documentNumber, plus one, padded to three digits: two existing give "_003".
                    // That count is not filtered by machine, deposit or type.
                    productTransaction.DocumentNumber += $"_{dbContext.ProductTransactions.Where(x => x.DocumentNumber.Contains(documentNumber) && !x.IsDeleted).Count() + 1:000}";
                }

                dbContext.ProductTransactions.Add(productTransaction);
                dbContext.SaveChanges();
            }

            return productTransaction;
        }

        /// <summary>
        /// For each roll, the stored source pallet with the same SSCC is marked downloaded and
        /// given this row as its outbound row, and two child pallets are created from it. Only the
        /// remainder pallet is linked to the row through ProductTransactionRowPallet.
        /// </summary>
        private static ProductTransactionRow _createTransformationProductTransactionRow(int productTransactionId, int productId, int depositLocationId, IEnumerable<RollsWind> pallets, ErpDatabaseContainer dbContext)
        {
            var product = dbContext.Products.Where(x => x.Id == productId).AsNoTracking().First();

            int rowNumber = dbContext.ProductTransactionRows.Where(x => x.ProductTransactionId == productTransactionId && !x.IsDeleted).Select(x => x.RowNumber).DefaultIfEmpty(0).Max() + 1;

            ProductTransactionRow productTransactionRow = new ProductTransactionRow()
            {
                ProductTransactionId = productTransactionId,
                RowNumber = rowNumber,
                ProductId = product.Id,
                ProductCategoryId = product.ProductCategoryId,
                Grammage = product.Grammage ?? 0,
                IsClosed = false,
                Description1 = product.Description1,
                Description2 = product.Description2,
                Description3 = product.Description3,
                Dimension1 = product.Dimension1 ?? 0,
                Dimension2 = product.Dimension2 ?? 0,
                Dimension3 = product.Dimension3 ?? 0,
                MainMeasureUnitId = product.MainMeasureUnitId,
                AlternativeMeasureUnitId = product.AlternativeMeasureUnitId,
                MainQuantity = decimal.Zero,
                AlternativeQuantity = decimal.Zero,
                VatId = product.VatId,
                ConaiId = product.ConaiId,
                ConaiWeight = product.ConaiWeight
            };

            foreach (var pallet in pallets)
            {
                var sscc = pallet.Sscc;

                // First throws if no non-deleted pallet has the SSCC; the source pallet is
                // tracked, so the changes below are saved with the row.
                var sourcePallet = dbContext.Pallets.Where(x => x.Sscc == sscc && !x.IsDeleted).First();

                sourcePallet.HasBeenDownloaded = true;

                sourcePallet.OutboundProductTransactionRow = productTransactionRow;

                var quantityToLoad = (decimal)pallet.Quantity;

                // The loaded part carries the roll's quantity and stays available, with this row
                // as inbound row only.
                Pallet pallet1 = new Pallet
                {
                    Sscc = sourcePallet.Sscc,
                    Barcode = sourcePallet.Sscc,
                    ProductId = sourcePallet.ProductId,
                    ProductionOrderRowId = sourcePallet.ProductionOrderRowId,
                    DepositLocationId = sourcePallet.DepositLocationId,
                    FatherPalletId = sourcePallet.Id,
                    Quantity = quantityToLoad,
                    HasBeenPrinted = false,
                    HasBeenDownloaded = false,
                    ExternalReference = sourcePallet.ExternalReference,
                    CertificationId = sourcePallet.CertificationId,
                    InboundProductTransactionRow = productTransactionRow,
                    OutboundProductTransactionRow = null,
                    IsDeleted = false
                };

                // The remainder is the source quantity minus the roll's: a 500 source and a 120
                // roll give 120 here in pallet1 and 380 in pallet2, which is marked downloaded and
                // has this row as both inbound and outbound row.
                Pallet pallet2 = new Pallet
                {
                    Sscc = sourcePallet.Sscc,
                    Barcode = sourcePallet.Sscc,
                    ProductId = sourcePallet.ProductId,
                    ProductionOrderRowId = sourcePallet.ProductionOrderRowId,
                    DepositLocationId = sourcePallet.DepositLocationId,
                    FatherPalletId = sourcePallet.Id,
                    Quantity = sourcePallet.Quantity - quantityToLoad,
                    HasBeenPrinted = false,
                    HasBeenDownloaded = true,
                    ExternalReference = sourcePallet.ExternalReference,
                    CertificationId = sourcePallet.CertificationId,
                    InboundProductTransactionRow = productTransactionRow,
                    OutboundProductTransactionRow = productTransactionRow,
                    IsDeleted = false
                };

                var ptrPallet = new ProductTransactionRowPallet
                {
                    Pallet = pallet2,
                    Quantity = pallet2.Quantity,
                    IsDeleted = false
                };


                // Both children are added to the pallet set directly, while only pallet2 is also
                // reached through the row's link collection.
                dbContext.Pallets.Add(pallet2);
                dbContext.Pallets.Add(pallet1);

                productTransactionRow.ProductTransactionRowPallets.Add(ptrPallet);
            }

            productTransactionRow.UdcNumber = productTransactionRow.ProductTransactionRowPallets.Count;
            // MainQuantity is the negated sum of the linked remainder quantities: remainders of
            // 380 and 200 give -580, and no pallets give 0 through DefaultIfEmpty.
            productTransactionRow.MainQuantity = productTransactionRow.ProductTransactionRowPallets.Select(x => x.Quantity).DefaultIfEmpty().Sum() * -1;

            // AlternativeQuantity is replaced only when the conversion succeeds; otherwise it
            // keeps the zero set in the initializer.
            if (MeasureUnitsHelpers.TryConvert(productTransactionRow.ProductId, productTransactionRow.MainMeasureUnitId, productTransactionRow.AlternativeMeasureUnitId,
                productTransactionRow.Dimension1, productTransactionRow.Dimension2, productTransactionRow.Grammage ?? 0, productTransactionRow.MainQuantity,
                out decimal convertedQuantity))
            {
                productTransactionRow.AlternativeQuantity = convertedQuantity;
            }


            dbContext.ProductTransactionRows.Add(productTransactionRow);

            // The row is returned only when SaveChanges reports exactly one written entity; any
            // other count returns null.
            if (dbContext.SaveChanges() == 1)
            {
                return productTransactionRow;
            }
            else
            {
                return null;
            }
        }
    }
}
