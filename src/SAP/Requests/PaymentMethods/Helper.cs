/*
 * Finds the non-deleted payment method by ExternalCode, or creates a new one, and stores the code
 * in both Code and ExternalCode along with the Description. It then saves in its own context.
 * Because the lookup uses ExternalCode, a row whose Code matches but whose ExternalCode differs is
 * not found. In that case a new entity is added. The Id returned is read after the save.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.SAP.Requests.PaymentMethods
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
                var item = await dbContext.PaymentMethods
                                          .Where(x => x.ExternalCode == code && !x.IsDeleted)
                                          .FirstOrDefaultAsync();
                if (item == null)
                    item = new PaymentMethod();

                item.Code = code;
                item.ExternalCode = code;
                item.Description = description;

                if (dbContext.Entry(item).State == System.Data.Entity.EntityState.Detached)
                    dbContext.PaymentMethods.Add(item);

                await BaseHelper.SaveChanges(dbContext);

                return item.Id;
            }
        }
    }
}
