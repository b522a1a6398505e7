/*
 * Carries one material stock record as XmlSerializer maps it. Each public string property binds to
 * a child element of the same name, and an absent element leaves its property null. Nothing is
 * parsed, looked up or checked, so the type, supplier and material codes are not verified against
 * their names. It appears as the MaterialStock child of DRDataTransfer.
 */
namespace CyroNor.VelbeNor.In.Classes.XML {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferMaterialStock {
        
        /// <summary>
        /// Codes and names come in pairs for material type, supplier and material. The class keeps
        /// no link between them, so a code with a mismatched name is stored as sent.
        /// </summary>
        private string materialTypeCodeField;

        private string materialTypeNameField;

        private string supplierCodeField;

        private string supplierNameField;

        private string materialCodeField;

        private string materialNameField;

        private string materialLocationField;

        /// <summary>
        /// StockQuantity is text, so "12.5", "12,5" and an empty string are all kept unchanged.
        /// Converting it and handling failure is up to the reader.
        /// </summary>
        private string stockQuantityField;

        public string MaterialTypeCode {
            get {
                return this.materialTypeCodeField;
            }
            set {
                this.materialTypeCodeField = value;
            }
        }

        public string MaterialTypeName {
            get {
                return this.materialTypeNameField;
            }
            set {
                this.materialTypeNameField = value;
            }
        }

        public string SupplierCode {
            get {
                return this.supplierCodeField;
            }
            set {
                this.supplierCodeField = value;
            }
        }

        public string SupplierName {
            get {
                return this.supplierNameField;
            }
            set {
                this.supplierNameField = value;
            }
        }

        public string MaterialCode {
            get {
                return this.materialCodeField;
            }
            set {
                this.materialCodeField = value;
            }
        }

        public string MaterialName {
            get {
                return this.materialNameField;
            }
            set {
                this.materialNameField = value;
            }
        }

        public string MaterialLocation {
            get {
                return this.materialLocationField;
            }
            set {
                this.materialLocationField = value;
            }
        }

        public string StockQuantity {
            get {
                return this.stockQuantityField;
            }
            set {
                this.stockQuantityField = value;
            }
        }
    }
}
