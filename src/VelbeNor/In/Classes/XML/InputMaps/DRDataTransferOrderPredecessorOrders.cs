/*
 * Wraps the Order elements that list an order's predecessors so the wrapper can carry a ForEach
 * attribute. The Order items sit directly inside it because the array uses XmlElementAttribute,
 * and they keep their document order.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderPredecessorOrders
    {

        private DRDataTransferOrderPredecessorOrdersOrder[] orderField;

        /// <summary>
        /// Read from an attribute of the PredecessorOrders element and stored as given.
        /// </summary>
        private string forEachField;
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Order")]
        public DRDataTransferOrderPredecessorOrdersOrder[] Order
        {
            get
            {
                return this.orderField;
            }
            set
            {
                this.orderField = value;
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
