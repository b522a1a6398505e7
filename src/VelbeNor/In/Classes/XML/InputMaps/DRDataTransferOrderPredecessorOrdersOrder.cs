/*
 * Describes one predecessor Order entry. OrderNumber, PartNumber and PartsNeeded are XML
 * attributes, and the element text lands in Value. All four are strings, so nothing is parsed or
 * range-checked.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderPredecessorOrdersOrder
    {

        private string orderNumberField;

        private string partNumberField;

        /// <summary>
        /// Kept as text: PartsNeeded="3" gives the string "3", and a negative or non-numeric value
        /// is accepted as well.
        /// </summary>
        private string partsNeededField;

        /// <summary>
        /// Receives any text between the Order tags, so &lt;Order
        /// OrderNumber="A1"&gt;x&lt;/Order&gt; gives OrderNumber "A1" and Value "x".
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
