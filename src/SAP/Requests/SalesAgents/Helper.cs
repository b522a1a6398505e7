/*
 * Finds the non-deleted sales agent by Code, or creates one, sets Description and saves it in its
 * own context. A null or empty code returns null at once, before any context is opened. This is
 * why the return type is nullable, and why a customer with no agent code keeps a null
 * SalesAgentId. An existing match is updated in place. Only a new, Detached entity is added.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;

namespace CyroNor.SAP.Requests.SalesAgents
{
    public static class Helper
    {
        public static async Task<int?> CreateOrUpdate(string code, string description)
        {
            return await _createOrUpdate(code, description);
        }
        private static async Task<int?> _createOrUpdate(string code, string description)
        {
            if (string.IsNullOrEmpty(code))
                return null;
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                var item = await dbContext.SalesAgents
                                          .Where(x => x.Code == code && !x.IsDeleted)
                                          .FirstOrDefaultAsync();
                if (item == null)
                    item = new SalesAgent();

                item.Code = code;
                item.Description = description;

                if (dbContext.Entry(item).State == System.Data.Entity.EntityState.Detached)
                    dbContext.SalesAgents.Add(item);

                await BaseHelper.SaveChanges(dbContext);

                return item.Id;
            }
        }
    }
}
