/*
 * Holds one order sheets message as XmlSerializer reads or writes it, with each public string
 * property bound to a child element of the same name. All values are plain strings, including the
 * quantity, the date and the flag-like fields. Nothing is parsed or defaulted, and absent elements
 * leave null. It is the OrderSheets child of DRDataTransfer.
 */
namespace CyroNor.VelbeNor.In.Classes.XML {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOrderSheets {

        /// <summary>
        /// Transaction is raw text; any branching on its value happens in the code that reads this
        /// object, not here.
        /// </summary>
        private string transactionField;

        private string orderNumberField;

        private string partNumberField;

        private string supplierCodeField;

        /// <summary>
        /// ArrivalDate keeps the sender's format; no date parsing or time zone handling happens in
        /// this class.
        /// </summary>
        private string arrivalDateField;

        private string quantityField;

        /// <summary>
        /// OrderFinished, IsPallet and PrintLabel are strings rather than bool. The serializer
        /// accepts any text for them, and a missing element gives null instead of false.
        /// </summary>
        private string orderFinishedField;

        private string isPalletField;

        private string printLabelField;

        /// <summary>
        /// ExternalSSCCNumber and NumPallets are independent. A NumPallets of "3" does not cause
        /// three numbers to be expected or stored here.
        /// </summary>
        private string externalSSCCNumberField;

        private string numPalletsField;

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

        public string SupplierCode {
            get {
                return this.supplierCodeField;
            }
            set {
                this.supplierCodeField = value;
            }
        }

        public string ArrivalDate {
            get {
                return this.arrivalDateField;
            }
            set {
                this.arrivalDateField = value;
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

        public string OrderFinished {
            get {
                return this.orderFinishedField;
            }
            set {
                this.orderFinishedField = value;
            }
        }

        public string IsPallet {
            get {
                return this.isPalletField;
            }
            set {
                this.isPalletField = value;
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

        public string ExternalSSCCNumber {
            get {
                return this.externalSSCCNumberField;
            }
            set {
                this.externalSSCCNumberField = value;
            }
        }

        public string NumPallets {
            get {
                return this.numPalletsField;
            }
            set {
                this.numPalletsField = value;
            }
        }
    }
}
