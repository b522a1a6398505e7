/*
 * Creates or updates a non-deleted payment method keyed by external code and stamps it with the
 * printed customer and supplier bank information ids from the application settings. It then saves
 * the payment method and returns its Id.
 */
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SOLNONEX.Requests.PaymentMethods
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
                PaymentMethod paymentMethod = await dbContext.PaymentMethods.Where(x => x.ExternalCode == code && !x.IsDeleted).FirstOrDefaultAsync();
                if (paymentMethod == null)
                {
                    paymentMethod = new PaymentMethod();
                }

                paymentMethod.Code = code;
                paymentMethod.ExternalCode = code;
                paymentMethod.Description = description;
                // Both ids are assigned on every call, so existing payment methods are reset to
                // whatever the settings hold at the time of import, as well as new ones.
                paymentMethod.PrintedCustomerBankInformationsId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.PaymentMethodsPrintedBankInformations:CustomerInformations");
                paymentMethod.PrintedSupplierBankInformationsId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.PaymentMethodsPrintedBankInformations:SupplierInformations");

                // Only a new entity is detached here. A loaded one is already tracked and needs no
                // Add.
                if (dbContext.Entry(paymentMethod).State == EntityState.Detached)
                {
                    dbContext.PaymentMethods.Add(paymentMethod);
                }

                await BaseHelper.SaveChanges(dbContext);

                return paymentMethod.Id;
            }
        }
    }
}
