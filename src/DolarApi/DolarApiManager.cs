/*
 * Fetches a list of dollar quotes and stores up to two exchange rates: one from the entry with
 * moneda USD and casa oficial, and one from the entry with casa blue. Each entry is matched to a
 * currency by its code, with DUSD or BUSD as a fallback. _setExchangeRate then inserts an inverted
 * rate dated on the quote's update day, unless that currency already has a rate for that day. A
 * null fetch or any exception returns false, and an absent entry is simply skipped.
 */
using CyroNor.DolarApi.Objects;
using CyroNor.DolarApi.Requests;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.DolarApi
{
    public class DolarApiManager
    {
        /// <summary>
        /// Find and Update USD Conversion.
        /// </summary>
        public static async Task<bool> UpdateUSDConvertion()
        {
            try
            {
                var apiResponses = await Api.GetUSDConvertions();

                if (apiResponses == null)
                {
                    return false;
                }

                using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
                {
                    // FirstOrDefault keeps only the first matching entry when the list holds
                    // several.
                    var usdResponse = apiResponses.Where(x => x.moneda == "USD" && x.casa == "oficial").FirstOrDefault();
                    if (usdResponse != null)
                    {
                        // Since moneda was already matched to "USD", this looks up code USD; DUSD
                        // is used only when no non-deleted USD currency exists. If neither exists,
                        // currency is null, the call below throws, and the catch returns false
                        // without handling the blue entry.
                        var currency = dbContext.Currencies.Where(x => x.Code == usdResponse.moneda && !x.IsDeleted).FirstOrDefault();
                        if (currency == null)
                        {
                            currency = dbContext.Currencies.Where(x => x.Code == "DUSD" && !x.IsDeleted).FirstOrDefault();
                        }
                        _setExchangeRate(dbContext, currency, usdResponse);
                    }


                    var usdBResponse = apiResponses.Where(x => x.moneda == "USD" && x.casa == "blue").FirstOrDefault();
                    if (usdBResponse != null)
                    {
                        var currency = dbContext.Currencies.Where(x => x.Code == usdBResponse.moneda && !x.IsDeleted).FirstOrDefault();
                        if (currency == null)
                        {
                            // Same lookup as above with BUSD as the fallback code, and the same
                            // outcome when neither currency exists.
                            currency = dbContext.Currencies.Where(x => x.Code == "BUSD" && !x.IsDeleted).FirstOrDefault();
                        }

                        _setExchangeRate(dbContext, currency, usdBResponse);
                    }
                }


                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        /// <summary>
        /// Adds at most one row per currency and calendar day. The existence check truncates both
        /// the stored date and fechaActualizacion to the day in SQL, and the new row keeps only the
        /// date part, so a quote updated at 15:00 is stored at midnight of that day.
        /// </summary>
        private static void _setExchangeRate(ErpDatabaseContainer dbContext, Currency currency, Response response)
        {

            if (!dbContext.ExchangeRates.Where(x => x.CurrencyId == currency.Id && DbFunctions.TruncateTime(x.Date) == DbFunctions.TruncateTime(response.fechaActualizacion) && !x.IsDeleted).Any())
            {


                // The quote is converted with en-US rules and inverted: compra 1000 gives 0.001,
                // rounded to 15 decimal places, while a quote of 0 throws on the division.
                decimal arsResponse = Convert.ToDecimal(response.compra, new CultureInfo("en-US"));

                decimal exchangeRateValue = decimal.One / arsResponse;
                exchangeRateValue = decimal.Round(exchangeRateValue, 15);

                var exchangeRate = new ExchangeRate()
                {
                    CurrencyId = currency.Id,
                    ExchangeRateValue = exchangeRateValue,
                    Date = response.fechaActualizacion.Date,
                };
                dbContext.ExchangeRates.Add(exchangeRate);
                // Saves at once, so the official rate is committed before the blue entry is
                // handled, and a later failure leaves it stored.
                dbContext.SaveChanges();


            }
        }
    }
}
