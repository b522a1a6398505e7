/*
 * Imports a shipment CSV file, keeps the shipped pallet lines and turns them into an outbound
 * product transaction for the matching trip. Parse reads the file into a header and pallet lines,
 * regroups the lines by lot into an EvrarexOutbound, then builds the transaction in a database
 * context it opens itself. AddTripRowPallets works separately on a context supplied by the caller:
 * it flags the matching trip rows as third party, links their pallets and saves. Both database
 * steps find trip rows by the same trip number, destination code, order number and row number
 * taken from the parsed outbound.
 */
using CsvHelper;
using CsvHelper.Configuration;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Extensions;
using ERP.Domain.Helpers;
using ERP.Domain.Utilities.MathExtensions;
using MiniExcelLibs.OpenXml;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.Evrarex.SLO20OCC
{
    public class SLO20OCC
    {
        private static async Task<(ProductTransaction ProductTransaction, EvrarexOutbound EvrarexOutbound)> _parse(string fileName, int transactionType)
        {
            // Legge il file CSV e lo converte in un oggetto
            var result = _readShippedFromEvrarex(fileName);

            // Converte l'oggetto in un oggetto EvrarexOutbound
            var EvrarexOutbound = _getEvrarexOutbound(result);

            // _generateOutbound opens its own database context, separate from any context later
            // passed to AddTripRowPallets.
            var productTransaction = await _generateOutbound(EvrarexOutbound, transactionType);

            return (productTransaction, EvrarexOutbound);
        }

        /// <summary>
        /// Only COCT and COCD records produce data; the header row's document number and date feed
        /// the outbound, and each kept COCD line contributes one pallet SSCC under its lot.
        /// </summary>
        private static (COCT ProductTransport, List<COCD> Products) _readShippedFromEvrarex(string fileName)
        {
            using (var reader = new System.IO.StreamReader(fileName))
            using (var csv = new CsvReader(reader, EvrarexUtils.CsvConfiguration))
            {
                // Mappa le colonne del CSV alla classe
                csv.Context.RegisterClassMap<BGMMap>();
                csv.Context.RegisterClassMap<COCTMap>();
                csv.Context.RegisterClassMap<OCDMMap>();
                csv.Context.RegisterClassMap<COCDMap>();
                csv.Context.RegisterClassMap<ENDMap>();

                // The file must carry a COCT row, because _getEvrarexOutbound reads DocumentNumber
                // from it without a null check; if several appear, the last one read wins.
                COCT ProductTransport = null;
                var Products = new List<COCD>();
                while (csv.Read())
                {
                    // The first column names the record type; any type not listed here matches no
                    // case and the row is skipped.
                    switch (csv.GetField(0))
                    {
                        case "COCT":
                            ProductTransport = csv.GetRecord<COCT>();
                            break;
                        case "COCD":
                            var product = csv.GetRecord<COCD>();
                            // Lines whose status is not S are dropped here and never reach the
                            // outbound or the database.
                            if (product.Status == "S")
                            {
                                Products.Add(product);
                            }
                            break;
                        case "BGM":
                            break;
                        case "END":
                            break;
                    }
                }

                return (ProductTransport, Products);
            }
        }

        private static EvrarexOutbound _getEvrarexOutbound((COCT ProductTransport, List<COCD> Products) result)
        {
            // The document number packs trip and destination, e.g. "T100_D7" gives trip "T100" and
            // destination "D7"; parts after the second are ignored, and a value with no underscore
            // throws on documentNumber[1].
            var documentNumber = result.ProductTransport.DocumentNumber.Split('_');
            string TripDocumentNumber = documentNumber[0];
            string DestinationCode = documentNumber[1];

            var EvrarexOutbound = new EvrarexOutbound(TripDocumentNumber, DestinationCode, result.ProductTransport.DocumentDate);

            // One outbound row per distinct lot; the lot key is the only input to the row
            // constructor, so the OrderNumber and RowNumber matched later depend on it, and SSCCs
            // keep file order within the lot.
            foreach (var productForLot in result.Products.GroupBy(x => x.Lot))
            {
                var evrarexOutboundRow = new EvrarexOutboundRow(productForLot.Key);
                foreach (var item in productForLot.ToList())
                {
                    evrarexOutboundRow.PalletSsccs.Add(item.Sscc);
                }

                EvrarexOutbound.Rows.Add(evrarexOutboundRow);
            }

            return EvrarexOutbound;
        }

        private static async Task _addTripRowPallets(ErpDatabaseContainer dbContext, EvrarexOutbound EvrarexOutbound)
        {
            foreach (var EvrarexOutboundRow in EvrarexOutbound.Rows)
            {
                // Matches the trip row by trip number, destination code and the sales order number
                // and row number of its delivery; only the first match is used.
                var tripRow = await dbContext.TripRows
                    .Where(x => x.Trip.DocumentNumber == EvrarexOutbound.TripDocumentNumber)
                    .Where(x => x.DestinationId != null && x.Destination.Code == EvrarexOutbound.DestinationCode)
                    .Where(
                        x => x.Delivery.SalesOrderRowId != null &&
                            x.Delivery.SalesOrderRow.Order.DocumentNumber == EvrarexOutboundRow.OrderNumber &&
                            x.Delivery.SalesOrderRow.RowNumber == EvrarexOutboundRow.RowNumber
                    ).FirstOrDefaultAsync();

                // FirstOrDefaultAsync yields null when no trip row matches the order number and
                // row number; such a row is skipped.
                if (tripRow == null)
                {
                    continue;
                }

                // The flag is set even when none of the row's SSCCs resolves to a pallet.
                tripRow.IsThirdParty = true;

                foreach (var sscc in EvrarexOutboundRow.PalletSsccs)
                {
                    // A pallet qualifies if it is not deleted and either not yet downloaded, or
                    // downloaded by an outbound transaction on this same trip, so pallets already
                    // placed on this trip's outbound can still be linked.
                    var pallet = await dbContext.Pallets
                        .Where(x => x.Sscc == sscc && !x.IsDeleted && (!x.HasBeenDownloaded || (x.HasBeenDownloaded && x.OutboundProductTransactionRow.ProductTransaction.TripId == tripRow.TripId)))
                        .FirstOrDefaultAsync();

                    if (pallet != null)
                    {
                        // Quantity is copied from the pallet at this moment, not recomputed later.
                        tripRow.TripRowPallets.Add(new TripRowPallet
                        {
                            PalletId = pallet.Id,
                            Quantity = pallet.Quantity
                        });
                    }
                }
            }

            // All flag changes and new TripRowPallets for every row are saved together in one
            // call.
            await dbContext.SaveChangesAsync();
        }

        private static async Task<ProductTransaction> _generateOutbound(EvrarexOutbound EvrarexOutbound, int transactionType)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // Customer may be null when no non-deleted customer is linked to the destination;
                // it is passed on as is.
                var customer = await dbContext.CustomersDestinations
                    .Where(x => x.Destination.Code == EvrarexOutbound.DestinationCode && !x.IsDeleted)
                    .Select(x => x.Customer)
                    .FirstOrDefaultAsync();

                // FirstAsync throws if no non-deleted trip has this document number, so the whole
                // import fails rather than skipping.
                var trip = await dbContext.Trips
                    .Where(x => x.DocumentNumber == EvrarexOutbound.TripDocumentNumber && !x.IsDeleted)
                    .FirstAsync();

                ProductTransaction productTransaction = null;

                foreach (var EvrarexOutboundRow in EvrarexOutbound.Rows)
                {
                    // Same match as in _addTripRowPallets, with Trip and the delivery's product
                    // loaded for the row helper.
                    var tripRow = dbContext.TripRows
                        .Where(x => x.Trip.DocumentNumber == EvrarexOutbound.TripDocumentNumber)
                        .Where(x => x.DestinationId != null && x.Destination.Code == EvrarexOutbound.DestinationCode)
                        .Where(x => x.Delivery.SalesOrderRowId != null &&
                            x.Delivery.SalesOrderRow.Order.DocumentNumber == EvrarexOutboundRow.OrderNumber &&
                            x.Delivery.SalesOrderRow.RowNumber == EvrarexOutboundRow.RowNumber)
                        .Include(x => x.Trip)
                        .Include(x => x.Delivery.SalesOrderRow.Product)
                        .FirstOrDefault();

                    if (tripRow == null)
                    {
                        continue;
                    }

                    // The header is created once, from the first trip row that matches, so its
                    // deposit and destination come from that row only.
                    if (productTransaction == null)
                    {
                        // The cast cannot fail because the query above only accepts rows with a
                        // non-null DestinationId.
                        productTransaction = await OutboundHelpers.GetProductTransaction(
                            transactionType,
                            customer,
                            tripRow.DepositId,
                            (int)tripRow.DestinationId,
                            trip,
                            EvrarexOutbound.DocumentDate,
                            dbContext
                        );
                    }

                    var productTransactionRow = await OutboundHelpers.GetProductTransactionRow(productTransaction, tripRow);

                    foreach (var sscc in EvrarexOutboundRow.PalletSsccs)
                    {
                        // Unlike _addTripRowPallets, only pallets not yet downloaded are attached
                        // here, so a pallet already on an outbound is not added twice.
                        var pallet = dbContext.Pallets
                            .Where(x => x.Sscc == sscc && !x.IsDeleted && !x.HasBeenDownloaded)
                            .FirstOrDefault();

                        if (pallet != null)
                        {
                            pallet.AddToOutbound(dbContext, productTransactionRow);
                        }
                    }

                    // Same units mean the invoice price equals the unit price; otherwise the price
                    // is converted only when no invoice unit is set or it equals the main unit.
                    if (productTransactionRow.MainMeasureUnitId == productTransactionRow.AlternativeMeasureUnitId)
                    {
                        productTransactionRow.InvoiceValuePerUnit = productTransactionRow.ValuePerUnit;
                    }
                    else
                    {
                        if (productTransactionRow.InvoiceMeasureUnitId.IsNullOrZero())
                        {
                            // The unit price is rescaled from main to alternative quantity, e.g.
                            // value 2, main quantity 100, alternative quantity 10 gives 2 × 100 /
                            // 10 = 20; a zero alternative quantity gives zero instead of dividing.
                            productTransactionRow.InvoiceValuePerUnit = productTransactionRow.AlternativeQuantity == decimal.Zero ? decimal.Zero : productTransactionRow.ValuePerUnit.GetValueOrDefault() * productTransactionRow.MainQuantity / productTransactionRow.AlternativeQuantity;
                        }

                        if (!productTransactionRow.InvoiceMeasureUnitId.IsNullOrZero() && productTransactionRow.InvoiceMeasureUnitId == productTransactionRow.MainMeasureUnitId)
                        {
                            productTransactionRow.InvoiceValuePerUnit = productTransactionRow.ValuePerUnit;
                        }

                        if (!productTransactionRow.InvoiceMeasureUnitId.IsNullOrZero() && productTransactionRow.InvoiceMeasureUnitId == productTransactionRow.AlternativeMeasureUnitId)
                        {
                            productTransactionRow.InvoiceValuePerUnit = productTransactionRow.InvoiceValuePerUnit;
                        }
                    }

                    // The row is added after its pallets and invoice price are set.
                    productTransaction.ProductTransactionRows.Add(productTransactionRow);
                }

                // Returns null when no outbound row matched a trip row, since the header is only
                // created on a first match.
                return productTransaction;
            }
        }

        /// <summary>
        /// Uses and saves through the caller's context, so the caller controls its lifetime.
        /// </summary>
        public static async Task AddTripRowPallets(ErpDatabaseContainer dbContext, EvrarexOutbound EvrarexOutbound)
        {
            await _addTripRowPallets(dbContext, EvrarexOutbound);
        }

        /// <summary>
        /// The transaction type id is passed unchanged to the product transaction helper.
        /// </summary>
        public static async Task<(ProductTransaction ProductTransaction, EvrarexOutbound EvrarexOutbound)> Parse(string fileName, int transactionTypeId)
        {
            return await _parse(fileName, transactionTypeId);
        }
    }
}
