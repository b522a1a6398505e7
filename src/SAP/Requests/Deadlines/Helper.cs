/*
 * Finds the non-deleted deadline whose ExternalCode equals the given code, or creates a new one.
 * It writes the code into both Code and ExternalCode, sets Description, and saves in a fresh
 * context. An existing match is updated in place. Only a new, still Detached entity is added. The
 * Id is read after saving, so a new row returns its assigned key.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.SAP.Requests.Deadlines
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
                var item = await dbContext.Deadlines
                                          .Where(x => x.ExternalCode == code && !x.IsDeleted)
                                          .FirstOrDefaultAsync();
                if (item == null)
                    item = new Deadline();

                item.Code = code;
                item.ExternalCode = code;
                item.Description = description;

                if (dbContext.Entry(item).State == System.Data.Entity.EntityState.Detached)
                    dbContext.Deadlines.Add(item);

                await BaseHelper.SaveChanges(dbContext);

                return item.Id;
            }
        }
    }
}
