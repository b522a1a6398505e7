/*
 * Maps a paper definition element whose Code, Grammage and PricePerTon are XML attributes and
 * whose text content is Value, as in <PaperDefinition Code="A" Grammage="125"
 * PricePerTon="600">text</PaperDefinition>. All four members are strings, so the numbers are not
 * parsed, and a missing attribute gives null.
 */
namespace CyroNor.VelbeNor.In.Classes.XML {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferPaperDefinition {
        
        private string codeField;
        
        private string grammageField;
        
        private string pricePerTonField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Grammage {
            get {
                return this.grammageField;
            }
            set {
                this.grammageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PricePerTon {
            get {
                return this.pricePerTonField;
            }
            set {
                this.pricePerTonField = value;
            }
        }
        
        /// <summary>
        /// XmlText binds Value to the element's inner text rather than to a child element. It is
        /// the only member here that reads the element body instead of an attribute.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
