/*
 * One received product line, with requested and received quantities. It holds the unit price, unit
 * cost and Ppp both in the purchase order's currency and in the company currency that
 * companyCurrency names.
 */
namespace CyroNor.Peltezo.Objects.PurchaseOrder
{
    public class ReceptionListLine
    {
        public string status { get; set; }
        public string sku { get; set; }
        public string unitMeasure { get; set; }
        public decimal requestedQuantity { get; set; }
        public decimal receivedQuantity { get; set; }
        public decimal purchasePriceUnit { get; set; }
        public decimal purchaseOrderCurrencyUnitCost { get; set; }
        public decimal purchaseOrderCurrencyPpp { get; set; }
        public string companyCurrency { get; set; }
        public decimal companyCurrencyPurchasePriceUnit { get; set; }
        public decimal companyCurrencyUnitCost { get; set; }
        public decimal companyCurrencyPpp { get; set; }

    }
}
