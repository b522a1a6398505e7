/*
 * Gives Write_IN_Table its list of IN_Table records for record type 050 by opening and disposing
 * an ERP database context on the selected connection string inside Parse.
 */
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyroNor.IxdeRa.Records
{
    public static class ComponentsStock_050
    {
        public static async Task<List<IN_Table>> Parse(List<ProductTransactionRow> items)
        {
            List<IN_Table> ret = new List<IN_Table>();

            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {

            }

            return ret;
        }
    }
}
