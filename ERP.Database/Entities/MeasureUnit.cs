/*
 * Measure unit lookup row that Product and ProductTransactionRow reference several times under
 * different navigation names. Type is a plain int with no related entity.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class MeasureUnit
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string ExternalCode { get; set; }
        public bool IsAvailableOnSheetsOrders { get; set; }
        public bool IsDeleted { get; set; }
        public int Type { get; set; }
    }
}
