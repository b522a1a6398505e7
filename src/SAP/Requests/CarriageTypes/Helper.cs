/*
 * Finds the non-deleted carriage type with the given Code, or starts a new one, then sets Code and
 * Description and saves in a fresh context. A match is updated in place. Only a new entity is
 * added, because it is still Detached after construction while a queried one is tracked.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.SAP.Requests.CarriageTypes
{
    public static class Helper
    {
        public static async Task<int> CreateOrUpdate(string code, string description)
        {
            return await _createOrUpdate(code, description);
        }
        private static async Task<int> _createOrUpdate(string code, string description)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                var item = await dbContext.CarriageTypes
                                          .Where(x => x.Code == code && !x.IsDeleted)
                                          .FirstOrDefaultAsync();
                if (item == null)
                    item = new CarriageType();

                item.Code = code;
                item.Description = description;

                if (dbContext.Entry(item).State == System.Data.Entity.EntityState.Detached)
                    dbContext.CarriageTypes.Add(item);

                await BaseHelper.SaveChanges(dbContext);

                // Id is read after the save, so a new row returns the key it was given on saving.
                return item.Id;
            }
        }
    }
}
