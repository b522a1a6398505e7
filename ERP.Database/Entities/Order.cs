/*
 * Order header with a required Customer and two child row collections, one for production rows and
 * one for sales rows. Dates, the document number and the lock flags are stored as plain columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class Order
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public int CustomerId { get; set; }
        public string CustomerReference { get; set; }
        public DateTime? CustomerReferenceDate { get; set; }
        public int? CustomerReferenceRow { get; set; }
        public DateTime Date { get; set; }
        public string DocumentNumber { get; set; }
        public bool IsConfirmationPrinted { get; set; }
        public bool IsLocked { get; set; }
        public int? MultiBomId { get; set; }
        public int? TypeId { get; set; }
        public int? UserId { get; set; }
        public virtual Customer Customer { get; set; }
        /// <summary>
        /// ProductionOrderRow has two navigations of type Order, Order and ProductionOrder, both on
        /// ProductionOrderId, so InverseProperty pins this collection to the Order one.
        /// </summary>
        [InverseProperty("Order")]
        public virtual ICollection<ProductionOrderRow> ProductionOrderRows { get; set; } = new HashSet<ProductionOrderRow>();
        public virtual ICollection<SalesOrderRow> SalesOrderRows { get; set; } = new HashSet<SalesOrderRow>();
    }
}
