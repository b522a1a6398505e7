/*
 * Returns the id of the non-deleted currency whose code matches, creating it when none exists.
 * Code and Description are both set to the given code on every call, and the change is saved
 * through Requests.BaseHelper.SaveChanges.
 */
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SOLNONEX.Requests.Currencies
{
    public static class Helper
    {
        public static async Task<int> CreateOrUpdate(string code)
        {
            return await _createOrUpdate(code);
        }

        private static async Task<int> _createOrUpdate(string code)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                var currency = await dbContext.Currencies.Where(x => x.Code == code && !x.IsDeleted).FirstOrDefaultAsync();

                if (currency == null)
                {
                    currency = new Currency();
                }

                currency.Code = code;
                currency.Description = code;

                // A currency created just above is detached and must be added; a loaded one is
                // already tracked, so its edits save without Add.
                if (dbContext.Entry(currency).State == EntityState.Detached)
                {
                    dbContext.Currencies.Add(currency);
                }

                await Requests.BaseHelper.SaveChanges(dbContext);

                return currency.Id;
            }
        }
    }
}
