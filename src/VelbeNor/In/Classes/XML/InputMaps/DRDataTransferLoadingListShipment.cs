/*
 * Holds one loading-list shipment that XmlSerializer reads from or writes to XML. LoadingListID
 * and ShipDate are child elements holding raw text. Orders points to a wrapper whose
 * LoadingListOrder items each carry one order line. No value is parsed or checked here, so an
 * absent element leaves its member null.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferLoadingListShipment
    {

        private string loadingListIDField;

        /// <summary>
        /// Kept as text, so a date in any format passes through unchanged and the consumer must
        /// parse it.
        /// </summary>
        private string shipDateField;

        /// <summary>
        /// Null when the XML has no Orders element; the order lines sit one level deeper, in
        /// Orders.LoadingListOrder.
        /// </summary>
        private DRDataTransferLoadingListShipmentOrders ordersField;

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
        public DRDataTransferLoadingListShipmentOrders Orders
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
