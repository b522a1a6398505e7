/*
 * Represents one entry of PF_PersFields, a name/value pair that XmlSerializer maps to the
 * FieldName and FieldValue attributes of a PersField element, such as <PersField FieldName="A"
 * FieldValue="B" />. An absent attribute leaves its property null.
 */
namespace CyroNor.VelbeNor.In.Classes.XML {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferLabelPrintRequestPersField {
        
        private string fieldNameField;
        
        private string fieldValueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldName {
            get {
                return this.fieldNameField;
            }
            set {
                this.fieldNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldValue {
            get {
                return this.fieldValueField;
            }
            set {
                this.fieldValueField = value;
            }
        }
    }
}
