/*
 * Holds a Measure and Type pair read by XmlSerializer from two attributes, both kept as strings
 * with no parsing or checks.
 */
namespace CyroNor.VelbeNor.In.Classes.XML
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleScore
    {

        /// <summary>
        /// Measure is text, so its number format is whatever the source wrote. Parse it with an
        /// explicit culture so that 1,5 and 1.5 are not read differently under different system
        /// locales.
        /// </summary>
        private string measureField;

        private string typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Measure
        {
            get
            {
                return this.measureField;
            }
            set
            {
                this.measureField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
    }
}
