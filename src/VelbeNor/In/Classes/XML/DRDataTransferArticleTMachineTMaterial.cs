/*
 * Holds one TMaterial item from the Materials array of DRDataTransferArticleTMachine, with ten
 * values read from attributes named after the properties. All are strings, including the count,
 * the sequence and the two Is flags, so XmlSerializer never rejects a value and every conversion
 * falls to the caller.
 */
namespace CyroNor.VelbeNor.In.Classes.XML
{
    using System.Xml.Serialization;
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleTMachineTMaterial
    {

        private string typeField;

        /// <summary>
        /// Number is text, so leading zeros and letters are kept as written.
        /// </summary>
        private string numberField;

        private string descriptionField;

        private string locationField;

        /// <summary>
        /// Stored as given: nothing checks or resolves the path, and backslashes need no escaping
        /// in XML.
        /// </summary>
        private string drawingPathField;

        /// <summary>
        /// Text. Convert it with int.TryParse to get false rather than an exception on empty or
        /// non-numeric input.
        /// </summary>
        private string numberRequiredField;

        /// <summary>
        /// Sorting by this string gives text order, so "10" comes before "9"; parse it to a number
        /// before ordering.
        /// </summary>
        private string sequenceField;

        private string passNumberField;

        /// <summary>
        /// Strings, not bool. bool.Parse accepts True or False in any case but rejects 1 and 0,
        /// which XmlConvert.ToBoolean accepts, so choose the parser to match the source.
        /// </summary>
        private string isUnavailableField;

        /// <summary>
        /// Independent of IsUnavailable; nothing here stops both from holding the same or
        /// conflicting values.
        /// </summary>
        private string isUndefinedField;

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

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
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
        [System.Xml.Serialization.XmlAttributeAttribute()]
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
        [System.Xml.Serialization.XmlAttributeAttribute()]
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

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DrawingPath
        {
            get
            {
                return this.drawingPathField;
            }
            set
            {
                this.drawingPathField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NumberRequired
        {
            get
            {
                return this.numberRequiredField;
            }
            set
            {
                this.numberRequiredField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Sequence
        {
            get
            {
                return this.sequenceField;
            }
            set
            {
                this.sequenceField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PassNumber
        {
            get
            {
                return this.passNumberField;
            }
            set
            {
                this.passNumberField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IsUnavailable
        {
            // Returns null when the attribute is missing, which is a third state beside whatever
            // the true and false spellings are.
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
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IsUndefined
        {
            get
            {
                return this.isUndefinedField;
            }
            set
            {
                this.isUndefinedField = value;
            }
        }
    }
}
