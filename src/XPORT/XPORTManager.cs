/*
 * Reads the scale settings and weighs a trip, answering with an error text rather than throwing,
 * an empty text meaning success. GetTripWeight checks in turn that the interface is enabled, that
 * an address and a non-zero port are set, and that the trip exists, returning a localized message
 * for the first check that fails. It then reads the weight through TripWeightMeasurementHelper and
 * stores it as gross or tare, and any exception from reading or saving becomes the returned
 * message.
 */
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.Utilities.MathExtensions;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.XPORT {
    public class XPORTManager {
        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.XPORT.IsConnected");
        public static string IPAddress => AppSettings.GetValue("CyroNor.XPORT.IPAddress");
        public static int Port => AppSettings.GetValue<int>("CyroNor.XPORT.Port");

        public static async Task<string> GetTripWeight(int tripId, ERP.Database.ErpDatabaseContainer dbContext, bool isGrossWeight)
        {
            if (!XPORTManager.IsConnected)
            {
                return $"{Infralution.Localization.Wpf.Properties.Resources.XPORT_DisabledInterface_Text}";
            }

            if (string.IsNullOrWhiteSpace(XPORTManager.IPAddress) || ((int?)XPORTManager.Port).IsNullOrZero())
            {
                return $"{Infralution.Localization.Wpf.Properties.Resources.XPORT_MissingScaleAddress_Text}";
            }

            var trip = dbContext.Trips.FirstOrDefault(x => x.Id == tripId);
            if (trip == null)
            {
                return $"{Infralution.Localization.Wpf.Properties.Resources.XPORT_CannotFindTrip_Text}";
            }

            // Establish connection and retrieve data
            try
            {
                var weight = await TripWeightMeasurement.TripWeightMeasurementHelper.GetTripWeight(trip);

                string propertyName = isGrossWeight ? nameof(Trip.GrossWeight) : nameof(Trip.TareWeight);

                TripWeightMeasurement.TripWeightMeasurementHelper.SetWeightAndUpdateOthers(
                    trip, propertyName, weight,
                    saveAction: () =>
                    {
                        // The save counts as done only when exactly one row is written, e.g. the
                        // trip alone; any other count throws, which the catch turns into the
                        // returned message.
                        if (dbContext.SaveChanges() != 1)
                        {
                            throw new Exception(Infralution.Localization.Wpf.Properties.Resources.Default_Notifications_ErrorSaving_Text);
                        }
                    }
                );

                return string.Empty; // None error message (successfull run)
            }
            catch (Exception ex)
            {
                // Errors from the connection, the scale's reply or the save all come back as plain
                // text, so callers tell success from failure only by an empty result.
                return ex.Message; // Return error message
            }
        }
    }
}
