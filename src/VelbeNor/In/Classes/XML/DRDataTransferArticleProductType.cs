/*
 * Holds four string values that, unlike the attribute-bound classes beside it, carry no
 * XmlAttribute marking. XmlSerializer therefore reads and writes each one as a child element named
 * after its property, such as <Code>.
 */
namespace CyroNor.VelbeNor.In.Classes.XML
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleProductType
    {

        private string codeField;

        /// <summary>
        /// A string, so nothing limits it to a single character.
        /// </summary>
        private string displayCharField;

        private string descriptionField;

        /// <summary>
        /// Stored as given; no colour format is checked.
        /// </summary>
        private string colorCodeField;

        /// <remarks/>
        public string Code
        {
            // Null if the Code element is absent, while an empty <Code/> element yields an empty
            // string instead.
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
