/*
 * Looks up a commercial by code, creating it if needed, and returns its key. It reads the live row
 * in a short-lived context, or starts a new one, then sets code and description, saves, and
 * returns the Id. An empty code returns null with no database work, so callers can pass an
 * optional code.
 */
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using Infralution.Localization.Wpf;
using Infralution.Localization.Wpf.Properties;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SAP.Requests.Commercials
{
    public static class Helper
    {
        public static async Task<int?> CreateOrUpdate(
            string code,
            string description
            )
        {
            return await _createOrUpdate(code, description);
        }

        private static async Task<int?> _createOrUpdate(string code, string description)
        {
            if (string.IsNullOrEmpty(code))
                return null;

            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Soft-deleted rows are skipped, so a code whose only match is deleted gets a
                // brand-new row rather than reviving the old one.
                Commercial commercial = await dbContext.Commercials.Where(
                    x => x.Code == code && !x.IsDeleted
                ).FirstOrDefaultAsync();

                if (commercial == null)
                {
                    commercial = new Commercial();
                }

                commercial.Code = code;
                commercial.Description = description;

                // A freshly constructed entity is still detached, while a loaded one is already
                // tracked, so only new commercials are added before the save.
                if (dbContext.Entry(commercial).State == System.Data.Entity.EntityState.Detached)
                    dbContext.Commercials.Add(commercial);

                await BaseHelper.SaveChanges(dbContext);

                // Read after the save, so for a new row this is the key produced by that save.
                return commercial.Id;
            }
        }
    }
}
