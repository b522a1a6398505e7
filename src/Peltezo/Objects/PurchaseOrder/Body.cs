/*
 * Purchase order payload: a header with provider, warehouse, currency, payment term and incoterm
 * fields, one line per product with quantity and unit price, and a separate confirmation body
 * naming documents.
 */
using System.Collections.Generic;

namespace CyroNor.Peltezo.Objects.PurchaseOrder
{
    public class Body
    {
        public string guid { get; set; }
        public string jalvovikId { get; set; }
        public string providerGuid { get; set; }
        public string purchaseType { get; set; }
        /// <summary>
        /// Held as a string, so its date format is whatever the caller writes.
        /// </summary>
        public string deliveryDate { get; set; }
        public string businessUnit { get; set; }
        public string warehouseDestCode { get; set; }
        public string currency { get; set; }
        public string accountPaymentTermName { get; set; }
        public string originDocument { get; set; }
        public string jalvovikDocumentNumber { get; set; }
        public string notes { get; set; }
        public string originOfPlace { get; set; }
        public string transportType { get; set; }
        public string incoterm { get; set; }
        public string agreedPlaceIncoterm { get; set; }
        public List<PurchaseOrderLine> purchaseOrderLines { get; set; }
    }

    public class PurchaseOrderLine
    {
        public string productGuid { get; set; }
        public string unitOfMeasureGuid { get; set; }
        public decimal quantity { get; set; }
        public decimal priceUnit { get; set; }
        public string comments { get; set; }
    }

    public class InboundConfirmation
    {
        public List<string> receptionLists { get; set; }

        /// <summary>
        /// Wraps one document number in a one-element list, so a confirmation built here names
        /// exactly that one document.
        /// </summary>
        public InboundConfirmation(string documentNumber)
        {
            receptionLists = new List<string> { documentNumber };
        }
    }
}
