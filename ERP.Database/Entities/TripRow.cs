/*
 * One line of a trip: the delivery shipped, its destination, plant and deposits, distance,
 * shipping quantity, truckload volume, UDC number, and the pallets loaded. Removal through the
 * context sets IsDeleted.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class TripRow
    {
        public int Id { get; set; }
        public int? DeliveryId { get; set; }
        public int? DeliveryModeId { get; set; }
        /// <summary>
        /// DepositId is required and HolderDepositId is optional. Neither has a navigation
        /// property.
        /// </summary>
        public int DepositId { get; set; }
        public int? DestinationId { get; set; }
        public decimal Distance { get; set; }
        public int? HolderDepositId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsThirdParty { get; set; }
        public int? PlantId { get; set; }
        public int? Sequence { get; set; }
        public decimal ShippingQuantity { get; set; }
        public int? TripId { get; set; }
        public decimal TruckloadM3 { get; set; }
        public int? UdcNumber { get; set; }
        public virtual Delivery Delivery { get; set; }
        public virtual Destination Destination { get; set; }
        public virtual Plant Plant { get; set; }
        public virtual Trip Trip { get; set; }
        /// <summary>
        /// Starts empty, so pallets can be added to a new row without a null check.
        /// </summary>
        public virtual ICollection<TripRowPallet> TripRowPallets { get; set; } = new HashSet<TripRowPallet>();
    }
}
