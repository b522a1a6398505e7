/*
 * Holds one TInkColor item from the InkColors array of DRDataTransferArticleTMachine. Its seven
 * values are read from attributes named after the properties and kept as strings, unchanged by
 * XmlSerializer.
 */
namespace CyroNor.VelbeNor.In.Classes.XML
{
    using System.Xml.Serialization;
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleTMachineTInkColor
    {

        /// <summary>
        /// InkName and ShortName are separate values; nothing here derives one from the other or
        /// checks their length.
        /// </summary>
        private string inkNameField;

        private string shortNameField;

        /// <summary>
        /// Text, not a number, so its decimal separator is whatever the source wrote. Parse it with
        /// an explicit culture such as CultureInfo.InvariantCulture, or 1.5 may be read wrongly
        /// under a locale that expects 1,5.
        /// </summary>
        private string weightPer1000Field;

        private string aniloxRollerField;

        /// <summary>
        /// Stored as given; no location format is checked.
        /// </summary>
        private string inkLocationField;

        private string defaultPrintUnitField;

        /// <summary>
        /// PassNumber also appears on DRDataTransferArticleTMachineTMaterial, but nothing here
        /// links an ink to a material by it.
        /// </summary>
        private string passNumberField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InkName
        {
            get
            {
                return this.inkNameField;
            }
            set
            {
                this.inkNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShortName
        {
            get
            {
                return this.shortNameField;
            }
            set
            {
                this.shortNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WeightPer1000
        {
            get
            {
                return this.weightPer1000Field;
            }
            set
            {
                this.weightPer1000Field = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AniloxRoller
        {
            get
            {
                return this.aniloxRollerField;
            }
            set
            {
                this.aniloxRollerField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InkLocation
        {
            get
            {
                return this.inkLocationField;
            }
            set
            {
                this.inkLocationField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DefaultPrintUnit
        {
            get
            {
                return this.defaultPrintUnitField;
            }
            set
            {
                this.defaultPrintUnitField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PassNumber
        {
            // Returns null when the PassNumber attribute is missing. Compare it as a string only
            // with care, since "02" and "2" differ as text.
            get
            {
                return this.passNumberField;
            }
            set
            {
                this.passNumberField = value;
            }
        }
    }
}
