/*
 * Creates or updates a non-deleted deadline keyed by its external code, saves it through
 * BaseHelper.SaveChanges and returns its Id.
 */
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SOLNONEX.Requests.Deadlines
{
    public static class Helper
    {
        public static async Task<int> CreateOrUpdate(string code, string description)
        {

            return await _createOrUpdate(code, description);
        }

        private static async Task<int> _createOrUpdate(string code, string description)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // An existing row is found by ExternalCode. Code and ExternalCode are then both
                // set to the same value, so an existing row's Code is overwritten with it.
                Deadline deadline = await dbContext.Deadlines.Where(x => x.ExternalCode == code && !x.IsDeleted).FirstOrDefaultAsync();
                if (deadline == null)
                {
                    deadline = new Deadline();
                }

                deadline.Code = code;
                deadline.ExternalCode = code;
                deadline.Description = description;

                // A newly built entity is still detached and must be added. One loaded by the
                // query is already tracked, so its changes are saved without Add.
                if (dbContext.Entry(deadline).State == EntityState.Detached)
                {
                    dbContext.Deadlines.Add(deadline);
                }

                await BaseHelper.SaveChanges(dbContext);

                return deadline.Id;
            }
        }
    }
}
