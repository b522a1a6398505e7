/*
 * Tests trip weighing. The XPORT.TripWeight job reads a weight from a ScaleStandIn scale, and
 * SetWeightAndUpdateOthers keeps the gross, tare and net weights consistent. ScaleDatabase points
 * the XPORT settings at the scale's port and seeds trip 5 with a tare of 14200.
 */
using CyroNor.XPORT.TripWeightMeasurement;
using ERP.Database;
using Xunit;

namespace CyroNor.Tests
{
    public class XPORTTests
    {
        private static TestDatabase ScaleDatabase(ScaleStandIn.Scale scale) {
            var db = new TestDatabase();
            db.Setting("CyroNor.XPORT.IsConnected", "true");
            db.Setting("CyroNor.XPORT.IPAddress", "127.0.0.1");
            db.Setting("CyroNor.XPORT.Port", scale.Port);
            db.Sql("INSERT INTO Trips (Id, TareWeight, TransportDateTime) VALUES (5, 14200, '2025-05-01')");
            return db;
        }

        [DbFact]
        public void TripWeightSetsTheGrossWeightFromTheScaleAndTheNet() {
            // The net weight follows from the gross reading: 38650.5 - 14200 = 24450.5.
            using var scale = new ScaleStandIn.Scale(0) { Weight = 38650.5m };
            scale.Start();
            using var db = ScaleDatabase(scale);

            // The arguments are the trip id and which weight the reading becomes.
            var result = Start.Run("XPORT.TripWeight", "5", "gross");

            Assert.Equal(0, result.ExitCode);
            using var dbContext = db.Context();
            var trip = dbContext.Trips.Find(5);
            Assert.Equal((38650.5m, 14200m, 24450.5m), (trip.GrossWeight, trip.TareWeight, trip.NetWeight));
        }

        [DbFact]
        public void AScaleThatDoesNotAcknowledgeLeavesTheTripAsItWas() {
            // No Weight is set on this scale, and the job reports its reply as an unhandled
            // response.
            using var scale = new ScaleStandIn.Scale(0);
            scale.Start();
            using var db = ScaleDatabase(scale);

            var result = Start.Run("XPORT.TripWeight", "5", "gross");

            Assert.Equal(1, result.ExitCode);
            Assert.Equal("Unhandled response from the scale: -", result.Error.Trim());
            using var dbContext = db.Context();
            // The failed reading must leave the gross weight unset.
            Assert.Null(dbContext.Trips.Find(5).GrossWeight);
        }

        [Fact]
        public void TareAndGrossKeepTheNetWeightInStep() {
            // The callback counts saves, so the final total shows which calls changed the trip.
            int saves = 0;
            var trip = new Trip { GrossWeight = 1500 };
            // With gross 1500, a tare of 500 gives net 1500 - 500 = 1000.
            TripWeightMeasurementHelper.SetWeightAndUpdateOthers(trip, nameof(Trip.TareWeight), 500, () => saves++);
            Assert.Equal((1500m, 500m, 1000m), (trip.GrossWeight, trip.TareWeight, trip.NetWeight));

            // A known net and a new tare rebuild a missing gross; the same weight again saves nothing.
            trip = new Trip { NetWeight = 1000 };
            // No gross is known, so it is rebuilt from net and tare: 1000 + 400 = 1400.
            TripWeightMeasurementHelper.SetWeightAndUpdateOthers(trip, nameof(Trip.TareWeight), 400, () => saves++);
            // The tare is already 400, so this call does not invoke the save callback.
            TripWeightMeasurementHelper.SetWeightAndUpdateOthers(trip, nameof(Trip.TareWeight), 400, () => saves++);
            Assert.Equal((1400m, 400m, 1000m), (trip.GrossWeight, trip.TareWeight, trip.NetWeight));

            // Without a tare the net cannot stand.
            trip = new Trip { GrossWeight = 900, NetWeight = 700 };
            // The new gross has no tare to subtract, so the net of 700 is cleared rather than
            // kept.
            TripWeightMeasurementHelper.SetWeightAndUpdateOthers(trip, nameof(Trip.GrossWeight), 950, () => saves++);
            Assert.Equal((950m, (decimal?)null), (trip.GrossWeight, trip.NetWeight));
            Assert.Equal(3, saves);
        }
    }
}
