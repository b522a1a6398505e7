/*
 * Wraps a single SSCCNumber string element. DRDataTransfer holds a list of these as repeated
 * PalletStatusRequest elements directly under its root, and an absent SSCCNumber leaves the
 * property null.
 */
namespace CyroNor.VelbeNor.In.Classes.XML {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferPalletStatusRequest {
        
        private string sSCCNumberField;
        
        public string SSCCNumber {
            get {
                return this.sSCCNumberField;
            }
            set {
                this.sSCCNumberField = value;
            }
        }
    }
}
