/*
 * Finds a non-deleted bank whose description, ABI, CAB, account number and IBAN all match the
 * arguments, or creates one. It saves through BaseHelper.SaveChanges and returns the bank's Id. A
 * blank description yields null and writes nothing.
 */
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SOLNONEX.Requests.Banks
{
    public static class Helper
    {
        public static async Task<int?> CreateOrUpdate(string description, string abi, string cab, string accountNumber, string iban)
        {
            return await _createOrUpdate(description, abi, cab, accountNumber, iban);
        }

        private static async Task<int?> _createOrUpdate(string description, string abi, string cab, string accountNumber, string iban)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Checked after the context is built but before any query, so a null or empty
                // description returns null with no database work.
                if (string.IsNullOrEmpty(description))
                {
                    return null;
                }

                // Every field is in the filter, so a match already holds these values. A change to
                // any one field creates a new row rather than updating the old one.
                Bank Bank = await dbContext.Banks.Where(x => x.Description == description && x.Abi == abi && x.Cab == cab && x.AccountNumber == accountNumber && x.Iban == iban && !x.IsDeleted).FirstOrDefaultAsync();
                if (Bank == null)
                {
                    Bank = new Bank();
                }

                Bank.Description = description;

                Bank.Abi = abi;

                Bank.Cab = cab;

                Bank.AccountNumber = accountNumber;

                Bank.Iban = iban;

                if (dbContext.Entry(Bank).State == EntityState.Detached)
                {
                    dbContext.Banks.Add(Bank);
                }
                await BaseHelper.SaveChanges(dbContext);

                return Bank.Id;
            }
        }
    }
}
