/*
 * Fetches the daily quote list, takes the USD buying quote, inverts it and stores it as tomorrow's
 * exchange rate for the non-deleted currency with code USD, unless that currency already has a
 * rate for that date. A fetch that yields null, or any exception, returns false.
 */
using CyroNor.BcpGovPy.Objects;
using CyroNor.BcpGovPy.Requests;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.BcpGovPy
{
    public class BcpGovPyManager
    {
        /// <summary>
        /// Find and Update USD Conversion.
        /// </summary>
        public static async Task<bool> UpdatePyConvertion()
        {
            try
            {
                var apiResponses = await Api.GetPyConvertions();

                if (apiResponses == null)
                {
                    return false;
                }

                // The quote string is parsed with en-US rules, so "7300.50" reads as 7300.50; with
                // no USD entry the null string converts to 0, the division below throws, and the
                // catch returns false.
                decimal usdResponse = Convert.ToDecimal(apiResponses.Where(x => x.abreviatura == "USD").Select(x => x.compraCotizacion).FirstOrDefault(), new CultureInfo("en-US"));

                // Stores the rate as USD per local unit: a quote of 8000 gives 0.000125, which is
                // then rounded to 15 decimal places.
                decimal exchangeRateValue = decimal.One / usdResponse;
                exchangeRateValue = decimal.Round(exchangeRateValue, 15);

                using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                {
                    DateTime tomorrow = DateTime.Today.AddDays(1);
                    int PYGCurrencyId = dbContext.Currencies.Where(x => x.Code == "USD" && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();

                    // An existing non-deleted row for this currency and exact date ends the run
                    // with true, so repeated runs on the same day add no second row.
                    if (dbContext.ExchangeRates.Where(x => x.CurrencyId == PYGCurrencyId && x.Date == tomorrow && !x.IsDeleted).Any())
                    {
                        return true;
                    }

                    var exchangeRate = new ExchangeRate()
                    {
                        CurrencyId = PYGCurrencyId,
                        ExchangeRateValue = exchangeRateValue,
                        Date = tomorrow
                    };
                    dbContext.ExchangeRates.Add(exchangeRate);
                    dbContext.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
