/*
 * Holds an order's HighlightCode as four child elements, Code, DisplayChar, Description and
 * ColorCode, all plain strings. It matches DRDataTransferOrderDueDateCode member for member but is
 * a separate type, so the two XML shapes can change independently.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderHighlightCode
    {

        private string codeField;

        /// <summary>
        /// A string rather than char, so values of any length, including empty ones, are kept
        /// unchanged.
        /// </summary>
        private string displayCharField;

        private string descriptionField;

        /// <summary>
        /// ColorCode is not parsed into a color; the raw text is passed on.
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
