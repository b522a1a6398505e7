/*
 * Describes one purchase reception: its name, time, warehouse and ERP state, all as strings, plus
 * its lines.
 */
using System.Collections.Generic;

namespace CyroNor.Peltezo.Objects.PurchaseOrder
{
    public class ReceptionList
    {
        public string name { get; set; }
        public string receptionDatetime { get; set; }
        public string receptionWarehouseCode { get; set; }
        public string erpState { get; set; }
        public List<ReceptionListLine> receptionListLines { get; set; }


    }
}
