/*
 * Warehouse transfer payload: source and destination warehouse codes, an estimated delivery date
 * held as a string, internal notes, and product lines with quantity and optional lot name.
 */
using System.Collections.Generic;

namespace CyroNor.Peltezo.Objects.WareHouseTransferOrder
{
    public class Body
    {
        public string guid { get; set; }
        public string jalvovikId { get; set; }
        public string warehouseSrcCode { get; set; }
        public string warehouseDestCode { get; set; }
        public string estimatedDeliveryDate { get; set; }
        public string internalNotes { get; set; }
        public List<TransferProduct> products { get; set; }
    }

    public class TransferProduct
    {
        public string productGuid { get; set; }
        public decimal quantity { get; set; }
        public string lotName { get; set; }
    }
}
