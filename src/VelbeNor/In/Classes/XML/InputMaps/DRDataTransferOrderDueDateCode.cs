/*
 * Holds an order's DueDateCode as four child elements, Code, DisplayChar, Description and
 * ColorCode, each a plain string. Unlike the comment types, nothing here is an XML attribute, so
 * every value is written as its own nested element.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderDueDateCode
    {

        private string codeField;

        /// <summary>
        /// Typed as string, not char, so a longer or empty value is accepted unchanged.
        /// </summary>
        private string displayCharField;

        private string descriptionField;

        /// <summary>
        /// Stored as given; no color format is parsed or checked.
        /// </summary>
        private string colorCodeField;

        /// <remarks/>
        public string Code
        {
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
        public string DisplayChar
        {
            get
            {
                return this.displayCharField;
            }
            set
            {
                this.displayCharField = value;
            }
        }

        /// <remarks/>
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public string ColorCode
        {
            get
            {
                return this.colorCodeField;
            }
            set
            {
                this.colorCodeField = value;
            }
        }
    }
}
