/*
 * Maps a customer section: Number and Name as string child elements, Addresses and Comments as
 * nested objects, and DynaComments as a wrapped list. Absent parts stay null, and nothing here
 * checks that Number is set or unique.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferCustomer {
        
        private string numberField;
        
        private string nameField;
        
        private DRDataTransferCustomerAddresses addressesField;
        
        private DRDataTransferCustomerComments commentsField;
        
        private DRDataTransferCustomerDynaComment[] dynaCommentsField;
        
        /// <summary>
        /// Number and Name are independent strings, so a customer with a name but no number is
        /// stored as sent.
        /// </summary>
        public string Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public DRDataTransferCustomerAddresses Addresses {
            get {
                return this.addressesField;
            }
            set {
                this.addressesField = value;
            }
        }
        
        public DRDataTransferCustomerComments Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        /// <summary>
        /// XmlArrayItem puts the list inside a DynaComments wrapper with one DynaComment element
        /// per entry. IsNullable=false leaves null entries out when writing.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("DynaComment", IsNullable=false)]
        public DRDataTransferCustomerDynaComment[] DynaComments {
            get {
                return this.dynaCommentsField;
            }
            set {
                this.dynaCommentsField = value;
            }
        }
    }
}
