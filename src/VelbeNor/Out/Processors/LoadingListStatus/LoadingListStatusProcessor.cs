/*
 * Applies loading-list status messages to trips. The whole batch is gated by an enable flag, then
 * each message runs fixed checks before its transaction type picks discard, unschedule or
 * schedule. Trips are matched by the loading-list ID as text plus the calendar day of the ship
 * time, ignoring deleted trips. Every failure is recorded as an error on the message and reported
 * as false; nothing is thrown to the caller.
 */
using CyroNor.VelbeNor.Out.Classes;
using ERP.Database;
using ERP.Domain.Components.Notification;
using ERP.Domain.Utilities;
using ERP.Domain.Utilities.MathExtensions;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.VelbeNor.Out.Processors.LoadingListStatus
{
    public static class LoadingListStatusProcessor
    {
        /// <summary>
        /// The enable flag applies to the whole batch: when it is off, every message in the array
        /// gets the same error and nothing is processed.
        /// </summary>
        public static bool CanProcess(DRDataTransferOutLoadingListStatus[] loadingListStatusList)
        {

            if (DRUtils.IsLoadingListStatusEnabled)
            {
                return true;
            }
            else
            {
                loadingListStatusList.ToList().ForEach(x => x.AddError("Interface is not enabled"));
                return false;
            }
        }
        /// <summary>
        /// Any exception is turned into a "CRASH" error on the message, so callers learn of
        /// failures only from the false result and the message's errors.
        /// </summary>
        public static async Task<bool> Process(ErpDatabaseContainer dbContext, DRDataTransferOutLoadingListStatus loadingListStatus)
        {
            try
            {

                if (!await GetInitialChecksResult(loadingListStatus, dbContext))
                {
                    return false;
                }


                switch (LoadingListStatusFunctions.GetTransaction(loadingListStatus))
                {
                    case LoadingListStatusTransaction.Discard:
                        loadingListStatus.AddError($"Transaction {loadingListStatus.Transaction}: Discardddddddd");
                        return false;
                    case LoadingListStatusTransaction.Unscheduled:
                        return await Unschedule(loadingListStatus, dbContext);
                    // Any transaction that is neither Discard nor Unscheduled is scheduled.
                    default:
                        return await Schedule(loadingListStatus, dbContext);
                }

            }
            catch (System.Exception ex)
            {
                loadingListStatus.AddError($"CRASH {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, so a message gets at most one error
        /// here: default delivery mode, then non-empty orders, then a set ship time.
        /// </summary>
        public static async Task<bool> GetInitialChecksResult(DRDataTransferOutLoadingListStatus loadingListStatus, ErpDatabaseContainer dbContext)
        {
            // The cast to nullable int lets IsNullOrZero treat both a missing id and 0 as not
            // configured.
            if (((int?)await LoadingListStatusFunctions.GetDefaultDeliveryModeId(dbContext)).IsNullOrZero())
            {
                loadingListStatus.AddError("Need to set a default DeliveryMode");
                return false;
            }
            if (loadingListStatus.Orders == null || !loadingListStatus.Orders.Any())
            {
                loadingListStatus.AddError("No orders");
                return false;
            }
            // DateTime.MinValue is the unset default, so it stands for a missing ship time.
            if (loadingListStatus.ShipTime == System.DateTime.MinValue)
            {
                loadingListStatus.AddError("No ShipTime");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matching on the truncated date means a ship time in the afternoon finds a trip with the
        /// same document number at any hour of that day.
        /// </summary>
        public static async Task<bool> Unschedule(DRDataTransferOutLoadingListStatus loadingListStatus, ErpDatabaseContainer dbContext)
        {
            var documentNumber = loadingListStatus.LoadingListID.ToString();
            var date = loadingListStatus.ShipTime.Date;
            if (await dbContext.Trips.AsNoTracking().Where(x => x.DocumentNumber == documentNumber && DbFunctions.TruncateTime(x.TransportDateTime) == date && !x.IsDeleted).AnyAsync())
            {
                // The trip is loaded tracked, with its rows and their pallets, so
                // LoadingListStatusFunctions.Unschedule can work on the whole graph. If several
                // trips match, FirstAsync takes one.
                var trip = await dbContext.Trips.Where(x => x.DocumentNumber == documentNumber && DbFunctions.TruncateTime(x.TransportDateTime) == date && !x.IsDeleted).Include("TripRows.TripRowPallets").FirstAsync();

                // A trip that already has non-deleted product transactions is not removed.
                if (await dbContext.ProductTransactions.AsNoTracking().Where(x => x.TripId == trip.Id && !x.IsDeleted).AnyAsync())
                {
                    loadingListStatus.AddError($"Cannot delete trip {documentNumber} - {date}, generated transactions");
                    return false;
                }
                else if (!await LoadingListStatusFunctions.Unschedule(trip, dbContext))
                {
                    loadingListStatus.AddError($"Cannot delete trip  {documentNumber} - {date}, saveChanges Error");
                    return false;
                }

                return true;
            }
            else
            {
                loadingListStatus.AddError($"Cannot delete trip  {documentNumber} - {date}, no document exists");

                return false;
            }
        }
        /// <summary>
        /// Refuses to create a second live trip for the same document number on the same day.
        /// </summary>
        public static async Task<bool> Schedule(DRDataTransferOutLoadingListStatus loadingListStatus, ErpDatabaseContainer dbContext)
        {
            var documentNumber = loadingListStatus.LoadingListID.ToString();
            var date = loadingListStatus.ShipTime.Date;

            if (await dbContext.Trips.AsNoTracking().Where(x => x.DocumentNumber == documentNumber && DbFunctions.TruncateTime(x.TransportDateTime) == date && !x.IsDeleted).AnyAsync())
            {
                loadingListStatus.AddError($"{loadingListStatus.LoadingListID} - DocumentNumber already exists");
                return false;
            }
            var trip = await LoadingListStatusFunctions.Schedule(loadingListStatus, dbContext);

            // A trip-row pallet with PalletId 0 but an attached Pallet counts as missing, and its
            // SSCC is collected for the error and the notifications.
            var missingTripRows = trip.TripRows.SelectMany(x => x.TripRowPallets).Where(x => x.PalletId == 0 && x.Pallet != null).Select(x => x.Pallet.Sscc).ToList();

            if (missingTripRows.Any())
            {
                foreach (var missing in missingTripRows)
                {
                    loadingListStatus.AddError($"Missing Pallet {missing}");


                }
                // The SSCCs are joined one per line for the notification body. The method then
                // returns false without saving.
                var palletsMissing = string.Join(System.Environment.NewLine, missingTripRows);
                NotificationManager.SendNotification(1, 1110, $"Error Carga: {loadingListStatus.LoadingListID}", $"Missing Pallets: {System.Environment.NewLine}{palletsMissing}", false, null, false, true);
                NotificationManager.SendNotification(1, 1110, $"Error Carga: {loadingListStatus.LoadingListID}", $"Missing Pallets: {System.Environment.NewLine}{palletsMissing}", false, null, false, true);
                NotificationManager.SendNotification(1, 1114, $"Error Carga: {loadingListStatus.LoadingListID}", $"Missing Pallets: {System.Environment.NewLine}{palletsMissing}", false, null, false, true);
                NotificationManager.SendNotification(1, 1, $"Error Carga: {loadingListStatus.LoadingListID}", $"Missing Pallets: {System.Environment.NewLine}{palletsMissing}", false, null, false, true);

                return false;
            }

            // Only a detached trip is added, so a trip the context already tracks is not attached
            // a second time.
            if (dbContext.Entry(trip).State == System.Data.Entity.EntityState.Detached)
            {
                dbContext.Trips.Add(trip);
            }

            // Only a result of -1 is treated as a failed save; any other count counts as success.
            if (await dbContext.SaveChangesAsync() == -1)
            {
                loadingListStatus.AddError("SaveChanges Error");
                return false;
            }
            return true;
        }
    }
}
