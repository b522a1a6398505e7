/*
 * Creates or updates a certification by code. CreateOrUpdate awaits the private worker, which
 * takes the first non-deleted row with that code or a new one, sets its fields, saves and returns
 * its Id.
 */
using ERP.Database;
using ERP.Domain;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SAP.Requests.Certifications
{
    public static class Helper
    {

        public static async Task< int> CreateOrUpdate( string  code, string description)
        {
            return await _createOrUpdate( code, description);
        }

        private static async Task< int> _createOrUpdate(string code, string description)
        {

            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var entity = await dbContext.Certifications.Where(x => x.Code == code && !x.IsDeleted).FirstOrDefaultAsync();

                if (entity == null)
                    entity = new Certification();

                entity.Code = code;
                entity.Description = description;
                // These fixed values overwrite existing rows too, on every call.
                entity.Percentage = 0;
                entity.RegistrationCode = string.Empty;
                entity.TypeId = 415;

                // A new entity is Detached and must be added; a loaded one is already tracked, so
                // its changes save without Add.
                if (dbContext.Entry(entity).State == EntityState.Detached)
                    dbContext.Certifications.Add(entity);

                await BaseHelper.SaveChanges(dbContext);

                return entity.Id;
            }
        }

    }
}
