/*
 * Maps the Addresses element: its Address children become the Address array and its ForEach
 * attribute becomes a string, as in <Addresses ForEach="x"><Address/><Address/></Addresses>.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferCustomerAddresses {
        
        private DRDataTransferCustomerAddressesAddress[] addressField;
        
        private string forEachField;
        
        /// <summary>
        /// XmlElement makes Address entries direct children with no extra wrapper, and the array
        /// keeps them in the order they appear in the XML.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Address")]
        public DRDataTransferCustomerAddressesAddress[] Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach {
            get {
                return this.forEachField;
            }
            set {
                this.forEachField = value;
            }
        }
    }
}
