/*
 * Carries one machine scheduling message as XmlSerializer maps it. It holds Transaction, order,
 * part and machine identifiers plus a schedule date and quantity, each a string child element of
 * the same name that is null when absent. It is the ScheduleMachine child of DRDataTransfer.
 */
namespace CyroNor.VelbeNor.In.Classes.XML {
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferScheduleMachine {
        
        /// <summary>
        /// Transaction is kept as raw text and is not interpreted here.
        /// </summary>
        private string transactionField;

        private string orderNumberField;

        private string partNumberField;

        private string machineCodeField;

        /// <summary>
        /// ScheduleDate and ScheduleQuantity are raw text, so a date in any format or a quantity
        /// such as "0" or "" is stored as sent. No parsing or range check happens here.
        /// </summary>
        private string scheduleDateField;

        private string scheduleQuantityField;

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

        public string ScheduleDate {
            get {
                return this.scheduleDateField;
            }
            set {
                this.scheduleDateField = value;
            }
        }

        public string ScheduleQuantity {
            get {
                return this.scheduleQuantityField;
            }
            set {
                this.scheduleQuantityField = value;
            }
        }
    }
}
