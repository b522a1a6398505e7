/*
 * Stores a currency's rate value for a date. The date is nullable and nothing here keeps it unique
 * per currency.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ExchangeRate
    {
        public int Id { get; set; }
        public int? CurrencyId { get; set; }
        public DateTime? Date { get; set; }
        public decimal ExchangeRateValue { get; set; }
        public bool IsDeleted { get; set; }
        public virtual Currency Currency { get; set; }
    }
}
