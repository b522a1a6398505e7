/*
 * Stores one PersField item as a FieldName/FieldValue pair of XML attributes, which lets an order
 * carry extra named values inside its PersFields list.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderPersField
    {

        /// <summary>
        /// Names are not checked for uniqueness, so two PersField items with the same FieldName
        /// both stay in the array.
        /// </summary>
        private string fieldNameField;

        private string fieldValueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldName
        {
            get
            {
                return this.fieldNameField;
            }
            set
            {
                this.fieldNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldValue
        {
            get
            {
                return this.fieldValueField;
            }
            set
            {
                this.fieldValueField = value;
            }
        }
    }
}
