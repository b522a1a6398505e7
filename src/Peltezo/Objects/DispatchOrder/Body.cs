/*
 * Shapes a dispatch order with a header holding the customer, dates, warehouse and currencies.
 * Each line carries the product, unit, prices in both currencies, quantity, order references and
 * lot name. The dates and the exchange rate are strings, not typed values.
 */
using System.Collections.Generic;

namespace CyroNor.Peltezo.Objects.DispatchOrder
{
    public class Body
    {
        public string guid {get; set;}
        public string jalvovikId { get; set; }
        public string customerGuid { get; set; }
        public string requestDate { get; set; }
        public string deliveryDate { get; set; }
        public string warehouseCode { get; set; }
        public string businessUnit { get; set; }
        public string jalvovikRemissionNote { get; set; }
        public string jalvovikSalesType { get; set; }
        /// <summary>
        /// Unless set, companyCurrency is "BOB" and exchangeRate is "0". lines has no default and
        /// stays null until assigned.
        /// </summary>
        public string companyCurrency { get; set; } = "BOB";
        public string transactionCurrency { get; set; }
        public string exchangeRate { get; set; } = "0";
        public List<DispatchOrderLine> lines { get; set; }
    }

    public class DispatchOrderLine
    {
        public string productGuid { get; set; }
        public string unitOfMeasureGuid { get; set; }
        public decimal priceTransactionCurrency { get; set; }
        public decimal priceCompanyCurrency { get; set; }
        public decimal quantity { get; set; }
        public string jalvovikSaleOrder { get; set; }
        public string jalvovikPurchaseOrder { get; set; }
        public string lotName { get; set; }
    }
    
    public class Response
    {
        public string guid { get; set; }
    }
}
