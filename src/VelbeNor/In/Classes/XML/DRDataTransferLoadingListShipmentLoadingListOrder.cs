/*
 * Holds one LoadingListOrder entry of a shipment, with order number, part number and ship quantity
 * each read as text from a child element of the same name.
 */
using System;
using System.Xml.Serialization;

namespace CyroNor.VelbeNor.In.Classes.XML
{
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferLoadingListShipmentLoadingListOrder
    {

        private string orderNumberField;

        private string partNumberField;

        /// <summary>
        /// ShipQuantity stays a string, so "12.5", "12,5" or a blank are all accepted as they are.
        /// Converting the value to a number, and handling a failed conversion, is left to the code
        /// that reads it.
        /// </summary>
        private string shipQuantityField;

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
