/*
 * Wraps an order's routing so the Routing element can carry a ForEach attribute beside its
 * repeated TMachine children. XmlElementAttribute puts each TMachine directly inside Routing, and
 * the array keeps them in the order they appear.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderRouting
    {

        private DRDataTransferOrderRoutingTMachine[] tMachineField;

        /// <summary>
        /// An attribute on the Routing element, stored without interpretation.
        /// </summary>
        private string forEachField;
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("TMachine")]
        public DRDataTransferOrderRoutingTMachine[] TMachine
        {
            get
            {
                return this.tMachineField;
            }
            set
            {
                this.tMachineField = value;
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
