/*
 * Finds or creates a live product category by code and returns its id, saving in a short-lived
 * context. Code, ExternalCode and Description are all set from the same code on every call,
 * overwriting earlier values. Product and transaction-row parsing rely on this to fill missing
 * category ids.
 */
using CyroNor.SAP.Objects.Clients;
using CyroNor.SAP.Objects.PaymentMethods;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using Infralution.Localization.Wpf;
using Infralution.Localization.Wpf.Properties;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SAP.Requests.ProductCategories
{
    public static class Helper
    {
        public static async Task<int> CreateOrUpdate(string code)
        {
            return await _createOrUpdate(code);
        }

        private static async Task<int> _createOrUpdate(string code)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Soft-deleted categories are ignored, so a code matching only deleted rows gets a
                // new category; the code itself is not checked for emptiness.
                ProductCategory productCategory = await dbContext.ProductCategories.Where(
                    x => x.Code == code && !x.IsDeleted
                ).FirstOrDefaultAsync();

                if (productCategory == null)
                {
                    productCategory = new ProductCategory();
                }

                productCategory.Code = code;
                productCategory.ExternalCode = code;
                productCategory.Description = code;

                // Only a newly constructed category is detached and needs adding; a loaded one is
                // tracked and saved as modified.
                if (dbContext.Entry(productCategory).State == System.Data.Entity.EntityState.Detached)
                    dbContext.ProductCategories.Add(productCategory);

                await BaseHelper.SaveChanges(dbContext);

                // Taken after the save, so a new category returns the key assigned by that save.
                return productCategory.Id;
            }
        }
    }
}
