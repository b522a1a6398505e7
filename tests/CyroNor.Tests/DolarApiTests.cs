/*
 * Runs the DolarApi job against a StandIn's DolarApiService and checks the exchange rates it
 * stores. Quote builds one JSON quote and writes the buying price in invariant culture, so the
 * decimal point stays a dot whatever the machine's culture. The first test stores two quotes and
 * then offers a later one of the same day. The second points the URL at another path, which makes
 * the run fail, and expects no rows.
 */
using System.Linq;
using RestStandIn;
using Xunit;

namespace CyroNor.Tests
{
    public class DolarApiTests
    {
        private static string Quote(string casa, decimal compra, string fecha) =>
            $"{{\"moneda\":\"USD\",\"casa\":\"{casa}\",\"compra\":{compra.ToString(System.Globalization.CultureInfo.InvariantCulture)},\"venta\":0,\"fechaActualizacion\":\"{fecha}\"}}";

        [DbFact]
        public void StoresOneRatePerCurrencyPerDay() {
            using var db = new TestDatabase();
            using var standIn = StandIn.Start(0);
            db.Setting("CyroNor.DolarApi.URL", standIn.BaseUrl + "/dolarapi/v1/dolares");
            db.Sql("INSERT INTO Currencies (Code) VALUES ('DUSD'), ('BUSD')");
            var quotes = standIn.Service<DolarApiService>();
            // Judging by the rates read back below, the oficial quote is stored for DUSD and the
            // blue one for BUSD.
            quotes.Put($"[{Quote("oficial", 1000m, "2026-03-02T09:00:00")}, {Quote("blue", 1250m, "2026-03-02T09:30:00")}]");

            Assert.Equal(0, Start.Run("DolarApi").ExitCode);
            // A later quote of the same day adds nothing.
            quotes.Put(Quote("oficial", 1100m, "2026-03-02T17:00:00"));
            Assert.Equal(0, Start.Run("DolarApi").ExitCode);

            using var context = db.Context();
            var rates = context.ExchangeRates.OrderBy(x => x.Id).ToList()
                .Select(x => (context.Currencies.Find(x.CurrencyId).Code, x.ExchangeRateValue, x.Date.Value)).ToList();
            // Each value is the inverse of the buying price, 1 / 1000 = 0.001 and 1 / 1250 =
            // 0.0008, and the date keeps only the day of the update time.
            Assert.Equal(new[] {
                ("DUSD", 0.001m, new System.DateTime(2026, 3, 2)),
                ("BUSD", 0.0008m, new System.DateTime(2026, 3, 2)),
            }, rates);
        }

        [DbFact]
        public void FailedResponseStoresNothing() {
            using var db = new TestDatabase();
            using var standIn = StandIn.Start(0);
            db.Setting("CyroNor.DolarApi.URL", standIn.BaseUrl + "/dolarapi/v1/missing");
            db.Sql("INSERT INTO Currencies (Code) VALUES ('USD')");
            standIn.Service<DolarApiService>().Put(Quote("oficial", 1000m, "2026-03-02T09:00:00"));

            Assert.Equal(1, Start.Run("DolarApi").ExitCode);
            using var context = db.Context();
            Assert.Empty(context.ExchangeRates);
        }
    }
}
