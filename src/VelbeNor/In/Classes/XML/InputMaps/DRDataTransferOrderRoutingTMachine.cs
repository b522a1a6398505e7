/*
 * Describes one TMachine routing entry entirely through XML attributes: Code, SettingNumber,
 * NumberIn, NumberOut and TargetSpeed. Every value is a string, so the serializer accepts any text
 * and consumers must convert numbers themselves.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderRoutingTMachine
    {

        /// <summary>
        /// Code is the only value identifying the entry here; this class does no lookup or check
        /// against a list of codes.
        /// </summary>
        private string codeField;

        private string settingNumberField;

        /// <summary>
        /// NumberIn and NumberOut are independent strings. For example, NumberIn="2" and
        /// NumberOut="4" are stored as "2" and "4", and no relation between them is enforced.
        /// </summary>
        private string numberInField;

        private string numberOutField;

        /// <summary>
        /// TargetSpeed carries no unit and is not converted, so "150" and "150.0" are both stored
        /// as written.
        /// </summary>
        private string targetSpeedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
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
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SettingNumber
        {
            get
            {
                return this.settingNumberField;
            }
            set
            {
                this.settingNumberField = value;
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

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetSpeed
        {
            get
            {
                return this.targetSpeedField;
            }
            set
            {
                this.targetSpeedField = value;
            }
        }
    }
}
