/*
 * Defines the root object that XmlSerializer reads a transfer message into and writes it back
 * from. Each property holds one optional section, such as Customer, LabelPrintRequest or
 * ScheduleMachine, bound to a child element of the same name. A section missing from the XML stays
 * null, and the class does not require exactly one to be present, so readers must check which
 * properties are set. Several section types, such as DRDataTransferLabelPrintRequest, live in the
 * enclosing CyroNor.VelbeNor.In.Classes.XML namespace and resolve here without a using directive
 * because InputMaps is nested inside it.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    using System.Xml.Serialization;


    /// <summary>
    /// XmlRoot with Namespace="" makes the root element &lt;DRDataTransfer&gt; with no XML
    /// namespace, so the serializer rejects a document whose root carries a default namespace.
    /// IsNullable=false means a null root is not written as a nil element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class DRDataTransfer {
        
        /// <summary>
        /// Section fields start as null, and the serializer sets only those whose elements appear.
        /// Unknown elements are skipped, so a misspelled section name shows up as a null property
        /// rather than an error.
        /// </summary>
        private DRDataTransferCustomer customerField;

        private DRDataTransferArticle articleField;

        private DRDataTransferOrder orderField;

        private DRDataTransferRollStock rollStockField;

        private DRDataTransferLoadingListShipment loadingListShipmentField;

        private DRDataTransferMaterialAvailability materialAvailabilityField;

        private DRDataTransferLabelPrintRequest labelPrintRequestField;

        private DRDataTransferOrderSheets orderSheetsField;

        private DRDataTransferRecordProduction recordProductionField;

        private DRDataTransferRecordPallet recordPalletField;

        /// <summary>
        /// Unlike the other sections, pallet status requests are held in an array, so one message
        /// can carry several of them.
        /// </summary>
        private DRDataTransferPalletStatusRequest[] palletStatusRequestField;

        private DRDataTransferMaterialStock materialStockField;

        private DRDataTransferPaperDefinition paperDefinitionField;

        private DRDataTransferScheduleMachine scheduleMachineField;

        /// <summary>
        /// Setters store whatever section object they are given, including null, and do not copy
        /// it.
        /// </summary>
        public DRDataTransferCustomer Customer {
            get {
                return this.customerField;
            }
            set {
                this.customerField = value;
            }
        }

        public DRDataTransferArticle Article {
            get {
                return this.articleField;
            }
            set {
                this.articleField = value;
            }
        }

        public DRDataTransferOrder Order {
            get {
                return this.orderField;
            }
            set {
                this.orderField = value;
            }
        }

        public DRDataTransferRollStock RollStock {
            get {
                return this.rollStockField;
            }
            set {
                this.rollStockField = value;
            }
        }

        public DRDataTransferLoadingListShipment LoadingListShipment {
            get {
                return this.loadingListShipmentField;
            }
            set {
                this.loadingListShipmentField = value;
            }
        }

        public DRDataTransferMaterialAvailability MaterialAvailability {
            get {
                return this.materialAvailabilityField;
            }
            set {
                this.materialAvailabilityField = value;
            }
        }

        public DRDataTransferLabelPrintRequest LabelPrintRequest {
            get {
                return this.labelPrintRequestField;
            }
            set {
                this.labelPrintRequestField = value;
            }
        }

        public DRDataTransferOrderSheets OrderSheets {
            get {
                return this.orderSheetsField;
            }
            set {
                this.orderSheetsField = value;
            }
        }

        public DRDataTransferRecordProduction RecordProduction {
            get {
                return this.recordProductionField;
            }
            set {
                this.recordProductionField = value;
            }
        }

        public DRDataTransferRecordPallet RecordPallet {
            get {
                return this.recordPalletField;
            }
            set {
                this.recordPalletField = value;
            }
        }
        
        /// <summary>
        /// XmlElement on the array makes each entry a PalletStatusRequest element directly under
        /// the root with no wrapper, so two requests become two sibling PalletStatusRequest
        /// elements. Removing the attribute would change the layout to a wrapper element with
        /// nested items, and existing messages would no longer match.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("PalletStatusRequest")]
        public DRDataTransferPalletStatusRequest[] PalletStatusRequest {
            get {
                return this.palletStatusRequestField;
            }
            set {
                this.palletStatusRequestField = value;
            }
        }
        
        public DRDataTransferMaterialStock MaterialStock {
            get {
                return this.materialStockField;
            }
            set {
                this.materialStockField = value;
            }
        }
        
        public DRDataTransferPaperDefinition PaperDefinition {
            get {
                return this.paperDefinitionField;
            }
            set {
                this.paperDefinitionField = value;
            }
        }
        
        public DRDataTransferScheduleMachine ScheduleMachine {
            get {
                return this.scheduleMachineField;
            }
            set {
                this.scheduleMachineField = value;
            }
        }
    }
}
