/*
 * Reads a CSV shipment file, keeps only the detail records marked as shipped, and groups their
 * pallet SSCCs by lot into a DrarotixOutbound. It then builds a ProductTransaction for a customer
 * or a supplier, chosen by the account type of the given transaction type. Parse runs that whole
 * path and returns both objects. AddTripRowPallets takes those same two objects later, links the
 * listed pallets to matching trip rows and saves the database context. The ErpDatabaseContainer
 * passed in is the only state the methods share; it tracks the entities they create and change.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CsvHelper;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.Extensions;
using ERP.Domain.Helpers;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.Drarotix.SLO20OCC
{
    /// <summary>
    /// Holds only static methods, so it keeps no state between calls; each call works on the
    /// context and objects it is given.
    /// </summary>
    public class SLO20OCC
    {
        /// <summary>
        /// The transaction can come back null, either when no customer or supplier matches or when
        /// no trip row matches any outbound row. The outbound is returned as well so the caller can
        /// pass it on to AddTripRowPallets.
        /// </summary>
        private static async Task<(ProductTransaction, DrarotixOutbound)> _parse(string fileName, int transactionType, ErpDatabaseContainer dbContext)
        {
            var result = _readShippedFromDrarotix(fileName);
            var drarotixOutbound = _getDrarotixOutbound(result);
            var productTransaction = await _generateOutbound(drarotixOutbound, transactionType, dbContext);

            return (productTransaction, drarotixOutbound);
        }

        /// <summary>
        /// Walks every CSV line and uses the first field to pick the record type; the class maps
        /// registered below let GetRecord map each type's columns. Tags not named in the switch are
        /// skipped. If the file has no COCT line the header stays null; if it has several, the last
        /// one wins.
        /// </summary>
        private static (COCT, List<COCD>) _readShippedFromDrarotix(string fileName)
        {
            using (var reader = new StreamReader(fileName))
            {
                using (var csv = new CsvReader(reader, DrarotixUtils.CsvConfiguration))
                {
                    csv.Context.RegisterClassMap<BGMMap>();
                    csv.Context.RegisterClassMap<COCTMap>();
                    csv.Context.RegisterClassMap<OCDMMap>();
                    csv.Context.RegisterClassMap<COCDMap>();
                    csv.Context.RegisterClassMap<ENDMap>();

                    COCT coct = null;
                    List<COCD> cocds = new List<COCD>();

                    while (csv.Read())
                    {
                        switch (csv.GetField(0))
                        {
                            case "COCT":
                                coct = csv.GetRecord<COCT>();
                                break;
                            case "COCD":
                                var drarotixCocd = csv.GetRecord<COCD>();
                                // Only status "S" details are kept: with three COCD lines of
                                // status S, S and X, two records reach the list.
                                if (drarotixCocd.Status == "S")
                                {
                                    cocds.Add(drarotixCocd);
                                }

                                break;
                            case "BGM":
                                break;
                            case "END":
                                break;
                        }
                    }

                    return (coct, cocds);
                }
            }
        }

        /// <summary>
        /// Splits the header document number on underscores and uses the first two parts. For
        /// "A_B", provider is "A" and synchro is "B"; any later parts are ignored.
        /// </summary>
        private static DrarotixOutbound _getDrarotixOutbound((COCT, List<COCD>) result)
        {
            var ids = result.Item1.DocumentNumber.Split('_');
            var provider = ids[0];
            var synchro = ids[1];

            var outbound = new DrarotixOutbound(provider, synchro, result.Item1.DocumentDate);

            // Creates one outbound row per distinct Lot value, holding that lot's SSCCs in file
            // order. Lots L1, L1, L2 give two rows, the first with two SSCCs.
            foreach (var pallets in result.Item2.GroupBy(x => x.Lot))
            {
                var row = new DrarotixOutboundRow(pallets.Key);

                foreach (var pallet in pallets.ToList())
                {
                    row.PalletSsccs.Add(pallet.Sscc);
                }

                outbound.Rows.Add(row);
            }

            return outbound;
        }

        /// <summary>
        /// Delegates to the private method. It needs the outbound and transaction returned by
        /// Parse, so it runs after Parse.
        /// </summary>
        public static async Task AddTripRowPallets(ErpDatabaseContainer dbContext, DrarotixOutbound drarotixOutbound,
            ProductTransaction productTransaction)
        {
            await _addTripRowPallets(dbContext, drarotixOutbound, productTransaction);
        }

        public static async Task<(ProductTransaction, DrarotixOutbound)> Parse(string fileName, int transactionTypeId,
            ErpDatabaseContainer dbContext)
        {
            return await _parse(fileName, transactionTypeId, dbContext);
        }

        /// <summary>
        /// For each outbound row it finds one trip row on the outbound's trip, using the order
        /// number and row number. When both CustomerId and SupplierId are set, the supplier lookup
        /// runs second and its result replaces the customer one. Rows without a match are skipped
        /// silently.
        /// </summary>
        private static async Task _addTripRowPallets(ErpDatabaseContainer dbContext, DrarotixOutbound drarotixOutbound, ProductTransaction productTransaction)
        {
            foreach (var drarotixOutboundRow in drarotixOutbound.Rows)
            {
                TripRow tripRow = null;

                if (productTransaction.CustomerId != null)
                {
                    tripRow = await dbContext.TripRows.Where(x =>
                        x.Trip.DocumentNumber == drarotixOutbound.TripDocumentNumber &&
                        x.DestinationId != null && x.Destination.Code == drarotixOutbound.DestinationCode &&
                        x.Delivery.SalesOrderRowId != null && x.Delivery.SalesOrderRow.Order.DocumentNumber ==
                        drarotixOutboundRow.OrderNumber && x.Delivery.SalesOrderRow.RowNumber ==
                        drarotixOutboundRow.RowNumber).FirstOrDefaultAsync();
                }

                if (productTransaction.SupplierId != null)
                {
                    tripRow = await dbContext.TripRows.Where(x =>
                        x.Trip.DocumentNumber == drarotixOutbound.TripDocumentNumber &&
                        x.PlantId != null && x.Plant.Code == drarotixOutbound.DestinationCode &&
                        x.Delivery.ProductionOrderRowId != null && x.Delivery.ProductionOrderRow.Order.DocumentNumber ==
                        drarotixOutboundRow.OrderNumber && x.Delivery.ProductionOrderRow.RowNumber ==
                        drarotixOutboundRow.RowNumber)
                        .FirstOrDefaultAsync();
                }

                if (tripRow != null)
                {
                    // Marks the matched trip row as third party even if none of its SSCCs resolves
                    // to a pallet.
                    tripRow.IsThirdParty = true;

                    foreach (var sscc in drarotixOutboundRow.PalletSsccs)
                    {
                        // Accepts a pallet that is not deleted and either not yet downloaded, or
                        // downloaded by an outbound transaction on this trip row's trip. A pallet
                        // already attached to this trip's outbound can therefore still be linked
                        // here.
                        var pallet = await dbContext.Pallets
                            .Where(x =>
                                x.Sscc == sscc &&
                                !x.IsDeleted &&
                                (!x.HasBeenDownloaded || (x.HasBeenDownloaded &&
                                                          x.OutboundProductTransactionRow.ProductTransaction
                                                              .TripId == tripRow.TripId)))
                            .FirstOrDefaultAsync();

                        if (pallet != null)
                        {
                            tripRow.TripRowPallets.Add(new TripRowPallet()
                            {
                                PalletId = pallet.Id,
                                Quantity = pallet.Quantity
                            });
                        }
                    }
                }
            }

            // A single save at the end commits the trip row flags and pallet links from every row,
            // together with anything else the context is tracking.
            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Compares the transaction type's account type with the customer and supplier ids read
        /// from settings. A customer is found through a non-deleted destination link whose code
        /// equals DestinationCode. A supplier is found through a non-deleted plant link whose plant
        /// code equals that same value. The method returns null when the account type matches
        /// neither branch or no link is found.
        /// </summary>
        private static async Task<ProductTransaction> _generateOutbound(DrarotixOutbound drarotixOutbound, int transactionTypeId,
            ErpDatabaseContainer dbContext)
        {
            var accountTypeId = dbContext.TransactionTypes.FirstOrDefault(x => x.Id == transactionTypeId)
                .AccountTypeId;

            if (accountTypeId == AppSettings.GetValue<int>(
                    "Advanced.ComboBoxItemsIds.TransactionTypeAccountTypes:Customer"))
            {
                var customer = await dbContext.CustomersDestinations
                    .Where(x => x.Destination.Code == drarotixOutbound.DestinationCode && !x.IsDeleted)
                    .Select(x => x.Customer)
                    .FirstOrDefaultAsync();

                if (customer != null)
                {
                    return await _generateCustomerOutbound(dbContext, drarotixOutbound, customer, transactionTypeId);
                }
            }

            if (accountTypeId == AppSettings.GetValue<int>(
                    "Advanced.ComboBoxItemsIds.TransactionTypeAccountTypes:Supplier"))
            {
                var supplier = await dbContext.SuppliersPlants
                    .Where(x => x.Plant.Code == drarotixOutbound.DestinationCode && !x.IsDeleted)
                    .Select(x => x.Supplier)
                    .FirstOrDefaultAsync();

                if (supplier != null)
                {
                    return await _generateSupplierOutbound(dbContext, drarotixOutbound, supplier, transactionTypeId);
                }
            }

            return null;
        }

        /// <summary>
        /// Builds one transaction from all outbound rows, created lazily from the first matching
        /// trip row's deposit and destination. If no row matches, the result is null. The trip is
        /// looked up once and may be null.
        /// </summary>
        private static async Task<ProductTransaction> _generateCustomerOutbound(ErpDatabaseContainer dbContext,
            DrarotixOutbound drarotixOutbound, Customer customer, int transactionTypeId)
        {
            var trip = await dbContext.Trips
                .Where(x => x.DocumentNumber == drarotixOutbound.TripDocumentNumber && !x.IsDeleted).FirstOrDefaultAsync();
            ProductTransaction productTransaction = null;
            foreach (var drarotixOutboundRow in drarotixOutbound.Rows)
            {
                // The include paths load Trip, Delivery, its SalesOrderRow and that row's Product
                // and Order. The sales-agent lines and _setValuePerUnit read these values.
                var tripRow = dbContext.TripRows.Where(x =>
                        x.Trip.DocumentNumber == drarotixOutbound.TripDocumentNumber &&
                        x.DestinationId != null && x.Destination.Code == drarotixOutbound.DestinationCode &&
                        x.Delivery.SalesOrderRowId != null && x.Delivery.SalesOrderRow.Order.DocumentNumber ==
                        drarotixOutboundRow.OrderNumber && x.Delivery.SalesOrderRow.RowNumber ==
                        drarotixOutboundRow.RowNumber).Include("Trip")
                    .Include("Delivery.SalesOrderRow.Product").Include("Delivery.SalesOrderRow.Order").FirstOrDefault();

                if (tripRow == null)
                {
                    continue;
                }
                
                if (productTransaction == null)
                {
                    productTransaction = await OutboundHelpers.GetProductTransaction(transactionTypeId, customer,
                        tripRow.DepositId, tripRow.DestinationId.Value, trip, drarotixOutbound.DocumentDate, dbContext);
                }

                // The agents are reassigned for each matching row, so the transaction ends up with
                // the agents of the last matched row.
                productTransaction.SalesAgentId = tripRow.Delivery?.SalesAgentId ?? tripRow.Delivery.SalesOrderRow?.SalesAgentId;
                productTransaction.SalesAgent2Id = tripRow.Delivery?.SalesAgent2Id ?? tripRow.Delivery.SalesOrderRow?.SalesAgent2Id;
                
                var productTransactionRow = await OutboundHelpers.GetProductTransactionRow(productTransaction, tripRow);
                foreach (var sscc in drarotixOutboundRow.PalletSsccs)
                {
                    // Only pallets not yet downloaded are attached here. SSCCs that resolve to no
                    // pallet are skipped, so a row may get fewer pallets than the file lists.
                    var pallet = dbContext.Pallets.Where(x => x.Sscc == sscc && !x.IsDeleted && !x.HasBeenDownloaded)
                        .FirstOrDefault();

                    if (pallet != null)
                    {
                        pallet.AddToOutbound(dbContext, productTransactionRow);
                    }
                }
                
                await _setValuePerUnit(dbContext, tripRow, productTransactionRow);
                
                productTransaction.ProductTransactionRows.Add(productTransactionRow);
            }

            return productTransaction;
        }

        /// <summary>
        /// Uses the delivery price unless it is null or zero, in which case the sales order row
        /// price is used. The chosen price always becomes the invoice value per unit. If the price
        /// is null or zero, ValuePerUnit is left unchanged.
        /// </summary>
        private static async Task _setValuePerUnit(ErpDatabaseContainer dbContext, TripRow tripRow, ProductTransactionRow productTransactionRow)
        {
            var price = tripRow.Delivery.Price == null || tripRow.Delivery.Price == 0
                ? tripRow.Delivery.SalesOrderRow.Price
                : tripRow.Delivery.Price;
            
            productTransactionRow.InvoiceValuePerUnit = price;
            
            if (!price.IsNullOrZero())
            {
                // When the main and invoice units are the same, the invoice price is also the
                // per-unit value.
                if (productTransactionRow.MainMeasureUnitId == productTransactionRow.InvoiceMeasureUnitId)
                {
                    productTransactionRow.ValuePerUnit = price;
                }
                else
                {
                    // Converts the invoice total into a per-main-unit value, rounded to seven
                    // decimals: price 2 with invoice quantity 100 and main quantity 40 gives 5. A
                    // main quantity of zero or below leaves ValuePerUnit unchanged and avoids
                    // dividing by zero.
                    if (productTransactionRow.MainMeasureUnitId != productTransactionRow.InvoiceMeasureUnitId && 
                        productTransactionRow.MainQuantity > 0)
                    {
                        var valuePerUnit = decimal.Round((productTransactionRow.InvoiceValuePerUnit ?? 0M) * (productTransactionRow.InvoiceQuantity ?? 0M) / productTransactionRow.MainQuantity, 7);
                        productTransactionRow.ValuePerUnit = valuePerUnit;
                    }
                }
            }
        }

        /// <summary>
        /// Works like the customer branch but matches trip rows by plant code and production order.
        /// It sets no sales agents and looks up no price. Instead it derives InvoiceValuePerUnit
        /// from the ValuePerUnit the transaction row already carries.
        /// </summary>
        private static async Task<ProductTransaction> _generateSupplierOutbound(ErpDatabaseContainer dbContext,
            DrarotixOutbound drarotixOutbound, Supplier supplier, int transactionTypeId)
        {
            var trip = await dbContext.Trips
                .Where(x => x.DocumentNumber == drarotixOutbound.TripDocumentNumber && !x.IsDeleted).FirstOrDefaultAsync();
            ProductTransaction productTransaction = null;
            foreach (var drarotixOutboundRow in drarotixOutbound.Rows)
            {
                // These include paths load Trip, Delivery, its ProductionOrderRow and that row's
                // Product, but not the order.
                var tripRow = dbContext.TripRows
                    .Where(x =>
                        x.Trip.DocumentNumber == drarotixOutbound.TripDocumentNumber &&
                        x.PlantId != null && x.Plant.Code == drarotixOutbound.DestinationCode &&
                        x.Delivery.ProductionOrderRowId != null && x.Delivery.ProductionOrderRow.Order.DocumentNumber ==
                        drarotixOutboundRow.OrderNumber && x.Delivery.ProductionOrderRow.RowNumber ==
                        drarotixOutboundRow.RowNumber)
                    .Include("Trip")
                    .Include("Delivery.ProductionOrderRow.Product").FirstOrDefault();

                if (tripRow == null)
                {
                    continue;
                }

                if (productTransaction == null)
                {
                    productTransaction = await OutboundHelpers.GetProductTransaction(transactionTypeId, supplier,
                        tripRow.DepositId, tripRow.PlantId.Value, trip, drarotixOutbound.DocumentDate, dbContext);
                }
                
                var productTransactionRow = await OutboundHelpers.GetProductTransactionRow(productTransaction, tripRow);
                foreach (var sscc in drarotixOutboundRow.PalletSsccs)
                {
                    var pallet = dbContext.Pallets.Where(x => x.Sscc == sscc && !x.IsDeleted && !x.HasBeenDownloaded)
                        .FirstOrDefault();

                    if (pallet != null)
                    {
                        pallet.AddToOutbound(dbContext, productTransactionRow);
                    }
                }

                // When the main and alternative units are the same, the invoice value per unit
                // equals ValuePerUnit with no conversion.
                if (productTransactionRow.MainMeasureUnitId == productTransactionRow.AlternativeMeasureUnitId)
                {
                    productTransactionRow.InvoiceValuePerUnit = productTransactionRow.ValuePerUnit;
                }
                else
                {
                    // With no invoice unit set, the value is converted from the main unit to the
                    // alternative unit. ValuePerUnit 3, main quantity 10 and alternative quantity
                    // 5 give 6. An alternative quantity of zero gives 0.
                    if (productTransactionRow.InvoiceMeasureUnitId.IsNullOrZero())
                    {
                        productTransactionRow.InvoiceValuePerUnit = productTransactionRow.AlternativeQuantity == 0
                            ? 0
                            : (productTransactionRow.ValuePerUnit ?? 0) *
                              productTransactionRow.MainQuantity /
                              productTransactionRow.AlternativeQuantity;
                    }

                    // With an invoice unit set, the value is copied when that unit is the main
                    // unit and converted as above when it is the alternative unit. Any other unit
                    // leaves the invoice value per unit as GetProductTransactionRow set it.
                    if (!productTransactionRow.InvoiceMeasureUnitId.IsNullOrZero())
                    {
                        if (productTransactionRow.InvoiceMeasureUnitId ==
                            productTransactionRow.MainMeasureUnitId)
                        {
                            productTransactionRow.InvoiceValuePerUnit =
                                productTransactionRow.ValuePerUnit;
                        }

                        if (productTransactionRow.InvoiceMeasureUnitId ==
                            productTransactionRow.AlternativeMeasureUnitId)
                        {
                            productTransactionRow.InvoiceValuePerUnit =
                                productTransactionRow.AlternativeQuantity == 0
                                    ? 0
                                    : (productTransactionRow.ValuePerUnit ?? 0) *
                                      productTransactionRow.MainQuantity /
                                      productTransactionRow.AlternativeQuantity;
                        }
                    }
                }

                // Rows are added only for outbound rows that matched a trip row, in the file's lot
                // order.
                productTransaction.ProductTransactionRows.Add(productTransactionRow);
            }

            return productTransaction;
        }
    }
}
