/*
 * Finds the non-deleted VAT by ExternalCode, or creates one, writes the code into both Code and
 * ExternalCode, sets Description and saves it in its own context. A null or empty code returns
 * null, which is why the return type is nullable. The check comes after the context is created,
 * and the using block disposes that context on return. An existing match is updated in place. Only
 * a new, Detached entity is added.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.SAP.Requests.Vats
{
    public static class Helper
    {
        public static async Task<int?> CreateOrUpdate(string code, string description)
        {
            return await _createOrUpdate(code, description);
        }
        private static async Task<int?> _createOrUpdate(string code, string description)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                if (string.IsNullOrEmpty(code))
                    return null;

                var item = await dbContext.Vats
                                          .Where(x => x.ExternalCode == code && !x.IsDeleted)
                                          .FirstOrDefaultAsync();
                if (item == null)
                    item = new Vat();

                item.Code = code;
                item.ExternalCode = code;
                item.Description = description;

                if (dbContext.Entry(item).State == System.Data.Entity.EntityState.Detached)
                    dbContext.Vats.Add(item);

                await BaseHelper.SaveChanges(dbContext);

                return item.Id;
            }
        }
    }
}
