/*
 * Creates or updates a declaration by code. CreateOrUpdate awaits the private worker, which takes
 * the first non-deleted row with that code or a new one, sets its fields, saves and returns its
 * Id.
 */
using ERP.Database;
using ERP.Domain;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SAP.Requests.Declarations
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
                var entity = await dbContext.Declarations.Where(x => x.Code == code && !x.IsDeleted).FirstOrDefaultAsync();

                if (entity == null)
                    entity = new Declaration();

                entity.Code = code;
                entity.Description = description;
                // TypeId is set to this fixed value on every call, replacing any existing type.
                entity.TypeId = 546;

                // A new entity is Detached and needs Add; a loaded one is already tracked.
                if (dbContext.Entry(entity).State == EntityState.Detached)
                    dbContext.Declarations.Add(entity);

                await BaseHelper.SaveChanges(dbContext);

                return entity.Id;
            }
        }

    }
}
