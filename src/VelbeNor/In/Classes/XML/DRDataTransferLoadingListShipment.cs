/*
 * Maps one shipment of an XML data transfer onto objects that
 * System.Xml.Serialization.XmlSerializer fills: a loading list ID, a ship date and a list of
 * orders. Each LoadingListOrder element inside the Orders wrapper becomes one
 * DRDataTransferLoadingListShipmentLoadingListOrder entry.
 */
using System;
using System.Xml.Serialization;

namespace CyroNor.VelbeNor.In.Classes.XML
{
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferLoadingListShipment
    {

        private string loadingListIDField;

        /// <summary>
        /// ShipDate keeps the raw text of its element and is not parsed as a date, so any format
        /// passes through unchanged, and an empty element gives an empty string.
        /// </summary>
        private string shipDateField;

        private DRDataTransferLoadingListShipmentLoadingListOrder[] ordersField;

        public string LoadingListID
        {
            get
            {
                return this.loadingListIDField;
            }
            set
            {
                this.loadingListIDField = value;
            }
        }

        public string ShipDate
        {
            get
            {
                return this.shipDateField;
            }
            set
            {
                this.shipDateField = value;
            }
        }

        /// <summary>
        /// Orders becomes an Orders wrapper with one LoadingListOrder child per entry, in array
        /// order. If the wrapper is absent, the array stays null. Null entries are not written.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("LoadingListOrder", IsNullable = false)]
        public DRDataTransferLoadingListShipmentLoadingListOrder[] Orders
        {
            get
            {
                return this.ordersField;
            }
            set
            {
                this.ordersField = value;
            }
        }
    }
}
