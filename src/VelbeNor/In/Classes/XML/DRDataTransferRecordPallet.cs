/*
 * Carries one pallet record as XmlSerializer reads or writes it. Each public string property binds
 * to a child element of the same name, and an absent element leaves its property null. No value is
 * parsed, checked or combined, so quantities, dates and flags reach readers exactly as the sender
 * wrote them. It is the RecordPallet child of DRDataTransfer.
 */
namespace CyroNor.VelbeNor.In.Classes.XML {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferRecordPallet {

        /// <summary>
        /// Transaction is stored as plain text. The class does not restrict it to known values, so
        /// interpreting it is the reader's job.
        /// </summary>
        private string transactionField;

        private string orderNumberField;

        private string partNumberField;

        private string machineCodeField;

        private string quantityField;

        /// <summary>
        /// PalletNumber, PalletID and SSCCNumber are three separate elements, and none is derived
        /// from another here. A record may therefore carry any combination of them, including none.
        /// </summary>
        private string palletNumberField;

        private string palletIDField;

        /// <summary>
        /// ProductionDate keeps the sender's text format and is not filled from the clock when
        /// missing.
        /// </summary>
        private string productionDateField;

        /// <summary>
        /// PrintLabel and Cutoff are strings, not bool, so any text is accepted and an absent
        /// element gives null rather than false.
        /// </summary>
        private string printLabelField;

        private string cutoffField;

        private string sSCCNumberField;

        /// <summary>
        /// UserName is stored as sent and is not checked against any user list here.
        /// </summary>
        private string userNameField;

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

        public string Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }

        public string PalletNumber {
            get {
                return this.palletNumberField;
            }
            set {
                this.palletNumberField = value;
            }
        }

        public string PalletID {
            get {
                return this.palletIDField;
            }
            set {
                this.palletIDField = value;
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

        public string PrintLabel {
            get {
                return this.printLabelField;
            }
            set {
                this.printLabelField = value;
            }
        }

        public string Cutoff {
            get {
                return this.cutoffField;
            }
            set {
                this.cutoffField = value;
            }
        }

        public string SSCCNumber {
            get {
                return this.sSCCNumberField;
            }
            set {
                this.sSCCNumberField = value;
            }
        }

        public string UserName {
            get {
                return this.userNameField;
            }
            set {
                this.userNameField = value;
            }
        }
    }
}
