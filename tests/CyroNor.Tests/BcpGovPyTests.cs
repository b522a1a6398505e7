/*
 * Runs the BcpGovPy job twice against a StandIn serving EUR and USD buying quotes and checks that
 * a single exchange rate is stored, for USD only, even though both currencies exist.
 */
using System;
using System.Linq;
using RestStandIn;
using Xunit;

namespace CyroNor.Tests
{
    public class BcpGovPyTests
    {
        [DbFact]
        public void StoresTheDollarRateForTomorrowOnce() {
            using var db = new TestDatabase();
            using var standIn = StandIn.Start(0);
            db.Setting("CyroNor.BcpGovPy.URL", standIn.BaseUrl + "/bcpgovpy/webapps/web/cotizacion/diaria");
            db.Sql("INSERT INTO Currencies (Code) VALUES ('EUR'), ('USD')");
            standIn.Service<BcpGovPyService>().Put("[{\"abreviatura\":\"EUR\",\"compraCotizacion\":\"8100.50\"},{\"abreviatura\":\"USD\",\"compraCotizacion\":\"7300.00\"}]");

            Assert.Equal(0, Start.Run("BcpGovPy").ExitCode);
            // The second run must not add another row for the same day.
            Assert.Equal(0, Start.Run("BcpGovPy").ExitCode);

            using var context = db.Context();
            var rate = Assert.Single(context.ExchangeRates.ToList());
            Assert.Equal(2, rate.CurrencyId);
            // The stored value is the inverse of the buying quote rounded to 15 places: 1 / 7300
            // gives 0.000136986301370, dated tomorrow.
            Assert.Equal(decimal.Round(1m / 7300m, 15), rate.ExchangeRateValue);
            Assert.Equal(DateTime.Today.AddDays(1), rate.Date);
        }
    }
}
