/*
 * Checks the two GoogleMaps jobs: GetHTML prints a page carrying the map key and the centre
 * coordinates from the Trips settings, and Geocode asks a StandIn's GoogleMapsService for an
 * address and prints the first result's latitude and longitude.
 */
using RestStandIn;
using Xunit;

namespace CyroNor.Tests
{
    public class GoogleMapsTests
    {
        [DbFact]
        public void MapPageGetsTheKeyAndTheCentre() {
            using var db = new TestDatabase();
            db.Setting("Trips.MapKey", "map-key");
            db.Setting("Trips.CenterLatitude", "-25.2637");
            db.Setting("Trips.CenterLongitude", "-57.5759");

            var result = Start.Run("GoogleMaps.GetHTML");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("key=map-key", result.Output);
            Assert.Contains("lat: -25.2637, lng: -57.5759", result.Output);
        }

        [DbFact]
        public void GeocodeAnswersTheFirstResultsCoordinates() {
            using var db = new TestDatabase();
            using var standIn = StandIn.Start(0);
            db.Setting("Trips.MapKey", "map-key");
            db.Setting("CyroNor.GoogleMaps.GeocodeURL", standIn.BaseUrl + "/googlemaps/maps/api/geocode/json");
            var geocoder = standIn.Service<GoogleMapsService>();
            // The address holds #, & and a comma, and the service must still receive it whole,
            // together with the key.
            geocoder.Put("{\"address\":\"Calle 5 #23-10 & Ruta 2, Luque\",\"lat\":-25.27,\"lng\":-57.487}");

            var found = Start.Run("GoogleMaps.Geocode", "Calle 5 #23-10 & Ruta 2, Luque");
            var notFound = Start.Run("GoogleMaps.Geocode", "Nowhere 1");

            Assert.Equal(0, found.ExitCode);
            // Latitude and longitude are printed on one line, separated by a space.
            Assert.Equal("-25.27 -57.487", found.Output.Trim());
            Assert.Equal(("Calle 5 #23-10 & Ruta 2, Luque", "map-key"), geocoder.Queries[0]);
            // An address the service does not know ends with exit code 1.
            Assert.Equal(1, notFound.ExitCode);
        }
    }
}
