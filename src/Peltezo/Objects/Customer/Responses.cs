/*
 * Reply shapes for customer calls: a guid-only reply, one customer's credit and debt status, and
 * stock and bulk risk figures, all plain settable properties with amounts held as decimal.
 */
using System.Collections.Generic;

namespace CyroNor.Peltezo.Objects.Customer
{
    public class CustomerStockRisk
    {
        public decimal stockRiskAmount { get; set; }
        public decimal pendingOrderRiskAmount { get; set; }
    }

    public class Response
    {
        public string guid { get; set; }
    }

    public class CustomerStatusResponse
    {
        public bool hasExpiredDebts { get; set; }
        public string creditLineState { get; set; }
        public decimal creditLineTotalAmount { get; set; }
        public decimal creditLineBalance { get; set; }
        /// <summary>
        /// A count of days, yet typed decimal like the amounts around it.
        /// </summary>
        public decimal creditLinePaymentLimitInDays { get; set; }
        public decimal customerTotalDebtAmount { get; set; }
        public decimal customerTotalOverdueDebtAmount { get; set; }
        public decimal customerTotalCurrentDebtAmount { get; set; }
        public decimal customerTotalAmountNonInvoiceSales { get; set; }
        public decimal customerPositiveBalance { get; set; }
        public bool isBlacklisted { get; set; }
    }

    public class CustomerBulkRiskInfo
    {
        public List<CustomerRiskInfo> data { get; set; }
    }

    public class CustomerRiskInfo
    {
        /// <summary>
        /// These members use snake_case, unlike the camelCase members of the other classes here; if
        /// the reply is bound by name, their spelling must match the keys sent.
        /// </summary>
        public int customer_id { get; set; }
        public decimal vigent_amount { get; set; }
        public decimal due_amount { get; set; }
        public decimal credit_days { get; set; }
        public decimal credit_line_amount { get; set; }
    }
}
