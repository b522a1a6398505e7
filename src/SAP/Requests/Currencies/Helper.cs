/*
 * Finds the non-deleted currency by Code, or creates one, and saves it in its own context. The
 * code is also written as the Description, so an existing description is overwritten on each call.
 * The method returns the Id, read after SaveChanges so that a new row has its key.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.SAP.Requests.Currencies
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
                var item = await dbContext.Currencies
                                          .Where(x => x.Code == code && !x.IsDeleted)
                                          .FirstOrDefaultAsync();
                if (item == null)
                    item = new Currency();

                item.Code = code;
                item.Description = code;

                if (dbContext.Entry(item).State == System.Data.Entity.EntityState.Detached)
                    dbContext.Currencies.Add(item);

                await BaseHelper.SaveChanges(dbContext);

                return item.Id;
            }
        }
    }
}
