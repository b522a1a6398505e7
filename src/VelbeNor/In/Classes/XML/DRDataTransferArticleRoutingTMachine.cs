/*
 * Holds the Code, NumberIn and NumberOut attributes of one element as strings, letting
 * XmlSerializer move them between XML and the object unchanged.
 */
namespace CyroNor.VelbeNor.In.Classes.XML
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleRoutingTMachine
    {

        private string codeField;

        /// <summary>
        /// Despite the name, this is text and non-numeric input is accepted here. A caller
        /// converting it with int.Parse must expect FormatException, or ArgumentNullException when
        /// the attribute was missing.
        /// </summary>
        private string numberInField;

        private string numberOutField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Code
        {
            // Returns null if the Code attribute was absent from the XML.
            get
            {
                return this.codeField;
            }
            set
            {
                this.codeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NumberIn
        {
            get
            {
                return this.numberInField;
            }
            set
            {
                this.numberInField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NumberOut
        {
            get
            {
                return this.numberOutField;
            }
            set
            {
                this.numberOutField = value;
            }
        }
    }
}
