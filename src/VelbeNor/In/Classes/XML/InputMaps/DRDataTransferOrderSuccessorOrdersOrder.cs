/*
 * Describes one successor Order entry: OrderNumber, PartNumber and PartsNeeded are XML attributes,
 * and the element text goes to Value. Its members match DRDataTransferOrderPredecessorOrdersOrder,
 * yet the types are distinct, so code cannot pass one where the other is expected.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderSuccessorOrdersOrder
    {

        private string orderNumberField;

        private string partNumberField;

        /// <summary>
        /// Stored as text, so PartsNeeded="10" yields "10", and an invalid number is not rejected
        /// here.
        /// </summary>
        private string partsNeededField;

        /// <summary>
        /// Filled through XmlTextAttribute from the content between the Order tags, not from an
        /// attribute or a child element.
        /// </summary>
        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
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
        [System.Xml.Serialization.XmlAttributeAttribute()]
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
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PartsNeeded
        {
            get
            {
                return this.partsNeededField;
            }
            set
            {
                this.partsNeededField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
