/*
 * Creates or updates a non-deleted sales agent matched on Code, saves it and returns its Id, or
 * returns null for a blank code.
 */
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SOLNONEX.Requests.SalesAgents
{
    public static class Helper
    {
        public static async Task<int?> CreateOrUpdate(string code, string description)
        {
            return await _createOrUpdate(code, description);
        }

        private static async Task<int?> _createOrUpdate(string code, string description)
        {
            // Tested before the context is created, so a null or empty code opens no connection
            // and writes nothing.
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Unlike the other lookups here, this matches on Code rather than ExternalCode,
                // and this method never sets ExternalCode.
                SalesAgent salesAgent = await dbContext.SalesAgents.Where(x => x.Code == code && !x.IsDeleted).FirstOrDefaultAsync();
                if (salesAgent == null)
                {
                    salesAgent = new SalesAgent();
                }

                salesAgent.Code = code;
                salesAgent.Description = description;

                if (dbContext.Entry(salesAgent).State == EntityState.Detached)
                {
                    dbContext.SalesAgents.Add(salesAgent);
                }

                await BaseHelper.SaveChanges(dbContext);

                return salesAgent.Id;
            }
        }
    }
}
