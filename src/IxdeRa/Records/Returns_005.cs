/*
 * Declares field positions EventDateTime 0 and WorkOrder 1 for record type 005, and a Parse method
 * that returns a new IN_Table list.
 */
using ERP.Database;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyroNor.IxdeRa.Records
{
    public class Returns_005
    {
        public enum FieldsIndex
        {
            EventDateTime = 0,
            WorkOrder = 1
        }

        public static async Task<List<IN_Table>> Parse(List<ProductTransactionRow> items)
        {
            List<IN_Table> ret = new List<IN_Table>();



            return ret;
        }

    }
}
