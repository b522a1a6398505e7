/*
 * Creates or updates a purchase order reason by code. CreateOrUpdate awaits the private worker,
 * which takes the first non-deleted row with that code or a new one, sets code and description,
 * saves and returns its Id.
 */
namespace CyroNor.SAP.Requests.PurchaseOrderReasons
{
    using ERP.Database;
    using ERP.Domain;
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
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
                // Rows flagged IsDeleted are skipped, so a code whose only row is deleted gets a
                // new row.
                var entity = await dbContext.PurchaseOrderReasons.Where(x => x.Code == code && !x.IsDeleted).FirstOrDefaultAsync();

                if (entity == null)
                    entity = new PurchaseOrderReason();

                entity.Code = code;
                entity.Description = description;

                // A new entity is Detached and needs Add; a loaded one is already tracked, so its
                // changes save without Add.
                if (dbContext.Entry(entity).State == EntityState.Detached)
                    dbContext.PurchaseOrderReasons.Add(entity);

                await BaseHelper.SaveChanges(dbContext);

                return entity.Id;
            }
        }

    }
}
