/*
 * Purchase order replies: the created order's id, guid, name and invoice fields, and a stock reply
 * whose flag and reception list are separate members, neither filled from the other.
 */
using System.Collections.Generic;

namespace CyroNor.Peltezo.Objects.PurchaseOrder
{

    public class Response
    {
        public int id { get; set; }
        public string guid { get; set; }
        public string name { get; set; }
        public string name_for_invoice { get; set; }
        public string nit_for_invoice { get; set; }
        public string delivery_date { get; set; }
    }

    public class StockResponse
    {
        public string syncStatus { get; set; }
        public bool isThereSomethingToReceive { get; set; }
        public List<ReceptionList> receptionLists { get; set; }
    }
}
