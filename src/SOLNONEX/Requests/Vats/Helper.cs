/*
 * Creates or updates a non-deleted Vat row keyed by external code, saves it through
 * BaseHelper.SaveChanges and returns its Id. A blank code returns null instead.
 */
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SOLNONEX.Requests.Vats
{
    public static class Helper
    {
        public static async Task<int?> CreateOrUpdate(string code, string description)
        {
            return await _createOrUpdate(code, description);
        }

        private static async Task<int?> _createOrUpdate(string code, string description)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Returns null for a null or empty code after the context is built but before any
                // query is run.
                if(string.IsNullOrEmpty(code))
                {
                    return null;
                }

                Vat vat = await dbContext.Vats.Where(x => x.ExternalCode == code && !x.IsDeleted).FirstOrDefaultAsync();
                if (vat == null)
                {
                    vat = new Vat();
                }

                // Code mirrors ExternalCode, so after a save both hold the imported value, even if
                // a found row had a different Code before.
                vat.Code = code;
                vat.ExternalCode = code;
                vat.Description = description;

                if (dbContext.Entry(vat).State == EntityState.Detached)
                {
                    dbContext.Vats.Add(vat);
                }

                await BaseHelper.SaveChanges(dbContext);

                return vat.Id;
            }
        }
    }
}
