/*
 * Describes one LoadingListOrder line, with OrderNumber, PartNumber and ShipQuantity as child
 * elements, all kept as raw strings for the code that consumes the shipment.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferLoadingListShipmentOrdersLoadingListOrder
    {

        private string orderNumberField;

        private string partNumberField;

        /// <summary>
        /// No numeric conversion happens here: element text of 120 becomes the string "120", and a
        /// malformed value such as "12x" is accepted just the same, so range and format checks
        /// belong to the consumer.
        /// </summary>
        private string shipQuantityField;

        /// <remarks/>
        public string OrderNumber
        {
            get
            {
                return this.orderNumberField;
            }
            set
            {
                this.orderNumberField = value;
            }
        }

        /// <remarks/>
        public string PartNumber
        {
            get
            {
                return this.partNumberField;
            }
            set
            {
                this.partNumberField = value;
            }
        }

        /// <remarks/>
        public string ShipQuantity
        {
            get
            {
                return this.shipQuantityField;
            }
            set
            {
                this.shipQuantityField = value;
            }
        }
    }
}
