/*
 * Finds the non-deleted transport type by Code, or creates one, sets Code and Description and
 * saves it in its own context. CopiesDescriptions is reset to empty and CopiesNumber to 0 on every
 * call, so any values already set on an existing transport type are overwritten. The Id is read
 * after SaveChanges, so a new row returns its assigned key.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.SAP.Requests.TransportTypes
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
                var item = await dbContext.TransportTypes
                                          .Where(x => x.Code == code && !x.IsDeleted)
                                          .FirstOrDefaultAsync();
                if (item == null)
                    item = new TransportType();

                item.Code = code;
                item.Description = description;
                item.CopiesDescriptions = string.Empty;
                item.CopiesNumber = 0;

                if (dbContext.Entry(item).State == System.Data.Entity.EntityState.Detached)
                    dbContext.TransportTypes.Add(item);

                await BaseHelper.SaveChanges(dbContext);

                return item.Id;
            }
        }
    }
}
