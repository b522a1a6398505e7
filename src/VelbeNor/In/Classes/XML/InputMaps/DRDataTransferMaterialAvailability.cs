/*
 * Carries one material availability record. Type, Number, IsUnavailable and Location are child
 * elements, each a plain string that XmlSerializer fills without validation.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferMaterialAvailability
    {

        private string typeField;

        private string numberField;

        /// <summary>
        /// Stored as a string rather than bool, so the serializer does not enforce boolean syntax:
        /// whatever text the element holds is stored, and a missing element gives null rather than
        /// false.
        /// </summary>
        private string isUnavailableField;

        /// <summary>
        /// Null when the Location element is omitted; no default location is supplied.
        /// </summary>
        private string locationField;

        /// <remarks/>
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

        /// <remarks/>
        public string Number
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
            }
        }

        /// <remarks/>
        public string IsUnavailable
        {
            get
            {
                return this.isUnavailableField;
            }
            set
            {
                this.isUnavailableField = value;
            }
        }

        /// <remarks/>
        public string Location
        {
            get
            {
                return this.locationField;
            }
            set
            {
                this.locationField = value;
            }
        }
    }
}
