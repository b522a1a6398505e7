/*
 * Turns a loading-list status message into an unsaved Trip, and can soft-delete a trip. Schedule
 * builds the trip header, then a TripRow for each shipped order in message order. Each row is tied
 * to a matching Delivery, a deposit and pallets found by SSCC. Lookups use AsNoTracking, so
 * existing records are linked by id while unmatched deliveries and pallets are attached as new
 * objects. Status, deposit-type and location-type ids are read from AppSettings keys. Unschedule
 * marks a trip, its rows and their pallets deleted and saves.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.VelbeNor.Out.Classes;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.VelbeNor.Out.Processors.LoadingListStatus
{
    public static class LoadingListStatusFunctions
    {
        public static LoadingListStatusTransaction GetTransaction(DRDataTransferOutLoadingListStatus loadingListStatus)
        {
            // The cast throws InvalidCastException when Transaction holds any other type.
            return (LoadingListStatusTransaction)loadingListStatus.Transaction;
        }

        public static async Task<Trip> Schedule(DRDataTransferOutLoadingListStatus loadingListStatus, ErpDatabaseContainer dbContext)
        {
            int tripStatusIdPicking = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TripStatus:Picking");
            Trip trip = _getTrip(loadingListStatus);
            // Incremented for every order, so row sequences follow message order starting at 0.
            int index = 0;
            foreach (DRDataTransferOutLoadingListStatusLoadingListOrder shippedOrder in loadingListStatus.Orders)
            {
                TripRow tripRow = await _getTripRow(loadingListStatus, shippedOrder, index, dbContext);
                if (tripRow != null)
                {
                    trip.TripRows.Add(tripRow);
                }
                index++;
            }
            // A trip stays in the scheduled status unless at least one row has a pallet; then it
            // moves to picking.
            if (trip.TripRows.Any(x => x.TripRowPallets.Any()))
            {
                trip.StatusId = tripStatusIdPicking;
            }
            return trip;
        }

        private static Trip _getTrip(DRDataTransferOutLoadingListStatus loadingListStatus)
        {
            int tripStatusIdScheduled = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.TripStatus:Scheduled");
            return new Trip
            {
                DocumentNumber = loadingListStatus.LoadingListID.ToString(),
                TransportDateTime = loadingListStatus.ShipTime,
                LoadDateTime = loadingListStatus.ShipTime,
                StatusId = tripStatusIdScheduled
            };
        }

        private static async Task<TripRow> _getTripRow(DRDataTransferOutLoadingListStatus loadingListStatus, DRDataTransferOutLoadingListStatusLoadingListOrder shippedOrder, int index, ErpDatabaseContainer dbContext)
        {
            TripRow tripRow = new TripRow();
            tripRow.Sequence = index;
            Delivery delivery = await _getDelivery(shippedOrder.OrderNumber, shippedOrder.PartNumber, dbContext);
            if (delivery != null)
            {
                // An Id of zero marks a copy of an already used delivery (see _getDelivery), so it
                // is attached as a new Delivery with the shipped quantity and dates. A found,
                // unused delivery is linked by its id only.
                if (((int?)delivery.Id).IsNullOrZero())
                {
                    delivery.ShippingQuantity = Convert.ToInt32(shippedOrder.Quantity);
                    delivery.ShippingDate = loadingListStatus.ShipTime;
                    delivery.OriginalDate = loadingListStatus.ShipTime;
                    tripRow.Delivery = delivery;
                }
                else
                {
                    tripRow.DeliveryId = delivery.Id;
                }
                // Destination and plant are copied only when the delivery has a non-zero value.
                if (!delivery.DestinationId.IsNullOrZero())
                {
                    tripRow.DestinationId = delivery.DestinationId;
                }
                if (!delivery.PlantId.IsNullOrZero())
                {
                    tripRow.PlantId = delivery.PlantId;
                }
            }
            tripRow.ShippingQuantity = Convert.ToInt32(shippedOrder.Quantity);
            tripRow.DeliveryModeId = await GetDefaultDeliveryModeId(dbContext);
            tripRow.Distance = Convert.ToDecimal(shippedOrder.Distance);
            tripRow.TruckloadM3 = Convert.ToDecimal(shippedOrder.Volume);
            if (shippedOrder.Pallets != null && shippedOrder.Pallets.Any())
            {
                foreach (DRDataTransferOutLoadingListStatusLoadingListOrderLoadingListPallet shippedPallet in shippedOrder.Pallets)
                {
                    TripRowPallet tripRowPallet = await _getTripRowPallet(shippedPallet, dbContext);
                    if (tripRowPallet != null)
                    {
                        tripRow.TripRowPallets.Add(tripRowPallet);
                    }
                }
                // The row's deposit is taken from the first pallet's deposit location. A new
                // pallet has PalletId 0, so the query finds nothing and returns the default, which
                // leads to the fallback below.
                if (tripRow.TripRowPallets.Any())
                {
                    int palletId = tripRow.TripRowPallets.First().PalletId;
                    tripRow.DepositId = await dbContext.Pallets.Where(x => x.Id == palletId).AsNoTracking().Select(x => x.DepositLocation.DepositId).FirstOrDefaultAsync();
                }
            }
            if (((int?)tripRow.DepositId).IsNullOrZero())
            {
                int depositInternalTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositTypes:Internal");
                int finishedGood = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.DepositLocationTypes:FinishedGood");
                // The fallback is the first non-deleted finished-good location inside an internal
                // deposit. First throws InvalidOperationException when no such location exists,
                // and this query runs synchronously.
                tripRow.DepositId = dbContext.DepositLocations.Where(x => x.LocationTypeId == finishedGood && x.Deposit.DepositTypeId == depositInternalTypeId && !x.IsDeleted).Select(x => x.DepositId).First();
            }
            return tripRow;
        }

        private static async Task<Delivery> _getDelivery(string documentNumber, string partNumber, ErpDatabaseContainer dbContext)
        {
            if (OutputProcessorsUtils.IsSELSAVIA())
            {
                // For this setup only the first two characters of the part number are used;
                // Substring throws when it is shorter than two.
                partNumber = partNumber.Substring(0, 2);
            }
            // Convert.ToInt32 throws FormatException on non-numeric text. Part numbers count from 1,
            // row numbers from 0.
            int rowNumber = Convert.ToInt32(partNumber) - 1;

            // The search runs in three steps and stops at the first hit. This first step looks at
            // production order rows and keeps a delivery only if no live trip row or live product
            // transaction row already refers to it. Example: part "03" in order "A1" gives row 2
            // of order A1.
            Delivery delivery = await dbContext.Deliveries.Where(x => x.ProductionOrderRow.Order.DocumentNumber == documentNumber && x.ProductionOrderRow.RowNumber == rowNumber && !x.IsDeleted
                && !dbContext.TripRows.Any(y => y.DeliveryId == x.Id && !y.IsDeleted))
                .Where(x => !dbContext.ProductTransactions.Any(k => !k.IsDeleted && k.ProductTransactionRows.Any(y => y.DeliveryId == (int?)x.Id && !y.IsDeleted))).AsNoTracking().FirstOrDefaultAsync();
            if (delivery != null)
            {
                return delivery;
            }

            // The second step applies the same rules to sales order rows.
            delivery = await dbContext.Deliveries.Where(x => x.SalesOrderRow.Order.DocumentNumber == documentNumber && x.SalesOrderRow.RowNumber == rowNumber && !x.IsDeleted
                && !dbContext.TripRows.Any(y => y.DeliveryId == x.Id && !y.IsDeleted))
                .Where(x => !dbContext.ProductTransactions.Any(k => !k.IsDeleted && k.ProductTransactionRows.Any(y => y.DeliveryId == x.Id && !y.IsDeleted))).AsNoTracking().FirstOrDefaultAsync();
            if (delivery != null)
            {
                return delivery;
            }

            // The last resort takes any live delivery on the sales order row, even one that is
            // already used on a trip or in a transaction.
            delivery = dbContext.Deliveries.Where(x => x.SalesOrderRow.Order.DocumentNumber == documentNumber && x.SalesOrderRow.RowNumber == rowNumber && !x.IsDeleted)
                .AsNoTracking().FirstOrDefault();
            if (delivery != null)
            {
                // The entity is untracked, so resetting Id changes no stored record; it tells
                // _getTripRow to insert a copy.
                delivery.Id = 0;
                return delivery;
            }
            return null;
        }

        private static async Task<TripRowPallet> _getTripRowPallet(DRDataTransferOutLoadingListStatusLoadingListOrderLoadingListPallet shippedPallet, ErpDatabaseContainer dbContext)
        {
            TripRowPallet tripRowPallet = new TripRowPallet();
            tripRowPallet.PalletId = await _getPalletId(shippedPallet.SSCCNumber, dbContext);
            tripRowPallet.Quantity = Convert.ToDecimal(shippedPallet.Quantity);
            // An SSCC that matches no pallet gets a new Pallet carrying that SSCC, saved together
            // with the trip row.
            if (((int?)tripRowPallet.PalletId).IsNullOrZero())
            {
                tripRowPallet.Pallet = new Pallet
                {
                    Sscc = shippedPallet.SSCCNumber
                };
            }
            return tripRowPallet;
        }

        private static async Task<int> _getPalletId(string sscc, ErpDatabaseContainer dbContext)
        {
            // A pallet that has not been downloaded is preferred. Otherwise any live pallet with
            // the SSCC is used, and the result is 0 when there is none.
            int palletId = await dbContext.Pallets.Where(x => x.Sscc == sscc && !x.IsDeleted && !x.HasBeenDownloaded).AsNoTracking().Select(x => x.Id).FirstOrDefaultAsync();
            if (((int?)palletId).IsNullOrZero())
            {
                palletId = await dbContext.Pallets.Where(x => x.Sscc == sscc && !x.IsDeleted).AsNoTracking().Select(x => x.Id).FirstOrDefaultAsync();
            }
            return palletId;
        }

        public static async Task<bool> Unschedule(Trip trip, ErpDatabaseContainer dbContext)
        {
            // This is a soft delete: nothing is removed, and the method returns true if the save
            // wrote at least one change.
            trip.IsDeleted = true;
            foreach (TripRow tripRow in trip.TripRows)
            {
                tripRow.IsDeleted = true;
                foreach (TripRowPallet tripRowPallet in tripRow.TripRowPallets)
                {
                    tripRowPallet.IsDeleted = true;
                }
            }
            return await dbContext.SaveChangesAsync() > 0;
        }

        public static async Task<int> GetDefaultDeliveryModeId(ErpDatabaseContainer dbContext)
        {
            // DefaultIfEmpty(0) turns an empty result into 0. The flagged default mode wins, then
            // the first live mode; 0 means no live mode exists.
            int deliveryModeId = await dbContext.DeliveryModes.Where(x => x.IsDefault && !x.IsDeleted).Select(x => x.Id).DefaultIfEmpty(0).FirstOrDefaultAsync();
            if (((int?)deliveryModeId).IsNullOrZero())
            {
                deliveryModeId = await dbContext.DeliveryModes.Where(x => !x.IsDeleted).Select(x => x.Id).DefaultIfEmpty(0).FirstOrDefaultAsync();
            }
            return deliveryModeId;
        }
    }
}
