/*
 * Per-product quantity and value for one Month and Year, keyed only by scalar Ids with no
 * navigations.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class MonthlyValue
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
        public int Month { get; set; }
        public int ProductId { get; set; }
        public decimal Quantity { get; set; }
        /// <summary>
        /// This is a double, unlike the decimal Quantity, so it is subject to binary floating-point
        /// rounding.
        /// </summary>
        public double Value { get; set; }
        public int Year { get; set; }
    }
}
