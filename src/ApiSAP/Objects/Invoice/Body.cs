/*
 * Plain data shapes for invoice calls: Body holds header fields plus a list of DocumentLine items,
 * whose type comes from the SalesOrder namespace through the using below, and BulkResponse wraps
 * an array of Response items.
 */
using CyroNor.ApiSAP.Objects.SalesOrder;
using System.Collections.Generic;

namespace CyroNor.ApiSAP.Objects.Invoice
{
    public class Body
    {
        public string CardCode { get; set; }
        public string DocDate { get; set; }
        /// <summary>
        /// Nullable, so an unset rate stays null instead of defaulting to zero.
        /// </summary>
        public decimal? DocRate { get; set; }
        public string ReserveInvoice { get; set; }
        public string DocCurrency { get; set; }
        public string U_OC { get; set; }
        public string U_class { get; set; }
        public string U_FIS { get; set; }
        public string Address2 { get; set; }
        public string U_NOMT { get; set; }
        public string U_MARPA { get; set; }
        public string U_LICE { get; set; }
        public List<DocumentLine> DocumentLines { get; set; }
    }

    public class BulkResponse
    {
        public string odatametadata { get; set; }
        public Response[] value { get; set; }
       
    }

    public class Ewaybilldetails
    {


    }

}
