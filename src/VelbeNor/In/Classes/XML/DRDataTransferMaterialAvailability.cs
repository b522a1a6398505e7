/*
 * Maps a material availability record of the XML data transfer onto a type, a number, an
 * unavailability flag and a location. Each value is the text of a child element with the same
 * name, and nothing is converted or validated while deserializing.
 */
using System;
using System.Xml.Serialization;

namespace CyroNor.VelbeNor.In.Classes.XML
{
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferMaterialAvailability
    {

        private string typeField;

        private string numberField;

        /// <summary>
        /// IsUnavailable is a string, not a bool, so "true", "1" and "Y" all stay distinct texts.
        /// An absent element leaves it null rather than false, and interpreting it is left to the
        /// caller.
        /// </summary>
        private string isUnavailableField;

        private string locationField;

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
