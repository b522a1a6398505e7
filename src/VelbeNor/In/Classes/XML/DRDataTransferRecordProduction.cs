/*
 * Holds one production record as XmlSerializer maps it. Each public string property binds to a
 * child element of the same name, and null is left wherever an element is absent. Nothing is
 * parsed or validated, so numeric and date values are kept exactly as sent. It appears as the
 * RecordProduction child of DRDataTransfer.
 */
namespace CyroNor.VelbeNor.In.Classes.XML {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferRecordProduction {
        
        private string transactionField;
        
        private string orderNumberField;
        
        private string partNumberField;
        
        private string machineCodeField;
        
        /// <summary>
        /// Sequence is text, so "10" sorts before "9" under string comparison. Readers that order
        /// by it need to convert it first.
        /// </summary>
        private string sequenceField;
        
        private string productionDateField;
        
        /// <summary>
        /// Quantity and QuantityOut are separate strings. This class computes no difference between
        /// them and does not check that one fits within the other.
        /// </summary>
        private string quantityField;
        
        private string quantityOutField;
        
        /// <summary>
        /// OrderFinished is a string, so a missing element gives null, not false.
        /// </summary>
        private string orderFinishedField;
        
        public string Transaction {
            get {
                return this.transactionField;
            }
            set {
                this.transactionField = value;
            }
        }
        
        public string OrderNumber {
            get {
                return this.orderNumberField;
            }
            set {
                this.orderNumberField = value;
            }
        }
        
        public string PartNumber {
            get {
                return this.partNumberField;
            }
            set {
                this.partNumberField = value;
            }
        }
        
        public string MachineCode {
            get {
                return this.machineCodeField;
            }
            set {
                this.machineCodeField = value;
            }
        }
        
        public string Sequence {
            get {
                return this.sequenceField;
            }
            set {
                this.sequenceField = value;
            }
        }
        
        public string ProductionDate {
            get {
                return this.productionDateField;
            }
            set {
                this.productionDateField = value;
            }
        }
        
        public string Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        public string QuantityOut {
            get {
                return this.quantityOutField;
            }
            set {
                this.quantityOutField = value;
            }
        }
        
        public string OrderFinished {
            get {
                return this.orderFinishedField;
            }
            set {
                this.orderFinishedField = value;
            }
        }
    }
}
