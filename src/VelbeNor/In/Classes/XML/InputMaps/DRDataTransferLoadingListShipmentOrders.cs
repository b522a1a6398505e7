/*
 * Wraps the order lines of a loading-list shipment so the wrapper element can carry a ForEach
 * attribute beside its repeated LoadingListOrder children. Because the array uses
 * XmlElementAttribute, the items appear directly inside the wrapper with no extra container
 * element, and they keep the order in which they appear.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferLoadingListShipmentOrders
    {

        private DRDataTransferLoadingListShipmentOrdersLoadingListOrder[] loadingListOrderField;

        /// <summary>
        /// Read from an attribute on the Orders element itself; the text is stored as given and not
        /// interpreted here.
        /// </summary>
        private string forEachField;
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("LoadingListOrder")]
        public DRDataTransferLoadingListShipmentOrdersLoadingListOrder[] LoadingListOrder
        {
            get
            {
                return this.loadingListOrderField;
            }
            set
            {
                this.loadingListOrderField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach
        {
            get
            {
                return this.forEachField;
            }
            set
            {
                this.forEachField = value;
            }
        }
    }
}
