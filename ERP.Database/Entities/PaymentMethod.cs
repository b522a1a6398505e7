/*
 * Payment method lookup with two non-nullable decimal discounts that default to 0, and an optional
 * FirstPaymentIn integer. The two bank information Ids have no navigation properties.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class PaymentMethod
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public decimal Discount1 { get; set; }
        public decimal Discount2 { get; set; }
        public string ExternalCode { get; set; }
        public int? FirstPaymentIn { get; set; }
        public bool IsDeleted { get; set; }
        public int? PrintedCustomerBankInformationsId { get; set; }
        public int? PrintedSupplierBankInformationsId { get; set; }
    }
}
