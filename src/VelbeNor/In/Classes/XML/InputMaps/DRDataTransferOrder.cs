/*
 * Models one order record for XmlSerializer. Most members are child elements holding raw text.
 * DueDateCode and HighlightCode are nested code objects, while Routing, Comments, DynaComments,
 * PersFields, PredecessorOrders and SuccessorOrders hold repeated sub-records. Two collection
 * styles are mixed: Routing, Comments and the two order-link members go through wrapper classes
 * that also carry a ForEach attribute. DynaComments and PersFields use XmlArrayItemAttribute
 * instead, so the serializer builds their wrapper element itself and no attribute can be placed on
 * it. Nothing is parsed or validated, so quantities, dates and prices reach consumers exactly as
 * written.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrder
    {

        /// <summary>
        /// Written as a Transaction child element; the value is stored verbatim, and its allowed
        /// values are not checked in this class.
        /// </summary>
        private string transactionField;

        /// <summary>
        /// OrderNumber and PartNumber also appear in the loading-list, predecessor and successor
        /// records, but these types enforce no link between them.
        /// </summary>
        private string orderNumberField;

        private string partNumberField;

        private string salesOrderNumberField;

        private string customerOrderNumberField;

        /// <summary>
        /// Quantity stays text: "1500" and "1.500" are both stored unchanged, so culture-dependent
        /// parsing is the consumer's job.
        /// </summary>
        private string orderedQuantityField;

        /// <summary>
        /// DueDate is a plain string while DueDateCode is a separate object, and this class does
        /// not keep the two consistent.
        /// </summary>
        private string dueDateField;

        /// <summary>
        /// Serialized as a DueDateCode element whose Code, DisplayChar, Description and ColorCode
        /// are child elements; null when that element is absent.
        /// </summary>
        private DRDataTransferOrderDueDateCode dueDateCodeField;

        /// <summary>
        /// Has the same shape as DueDateCode but is a distinct type, so a change to one leaves the
        /// other untouched.
        /// </summary>
        private DRDataTransferOrderHighlightCode highlightCodeField;

        private string shipDateField;

        private string customerNumberField;

        private string articleNumberField;

        private string articleRevisionNumberField;

        /// <summary>
        /// BlockedBySales and BlockedByPlanning are strings, not bool, so any text is accepted and
        /// an omitted element reads back as null.
        /// </summary>
        private string blockedBySalesField;

        private string blockedByPlanningField;

        private string shippingAddressCodeField;

        private string shippingStatusField;

        /// <summary>
        /// XmlSerializer works from the public properties, not these private fields. The field
        /// order here, which differs from the property order for ContainerOuts, therefore does not
        /// shape the XML.
        /// </summary>
        private string containerParentOrderNumberField;

        private string containerParentPartNumberField;

        /// <summary>
        /// ContainerOuts, ContainerSequence and ContainerPosition are text, and no numeric range is
        /// enforced on them.
        /// </summary>
        private string containerOutsField;

        private string containerSequenceField;
        private string containerPositionField;

        /// <summary>
        /// Price stays text, so decimal separators and currency formats are not normalised here.
        /// </summary>
        private string salesPriceField;

        private string salesAgentField;

        private string salesBoardGradeField;

        /// <summary>
        /// MaximumOverrun and MinimumOverrun are independent strings; nothing here checks that the
        /// minimum does not exceed the maximum.
        /// </summary>
        private string maximumOverrunField;

        private string minimumOverrunField;

        private string maxCorrRunsField;

        private string productFamilyField;

        /// <summary>
        /// SheetWidth and SheetLength carry no unit and are not converted to numbers here.
        /// </summary>
        private string sheetWidthField;

        private string sheetLengthField;

        private string minCorrOutsField;

        /// <summary>
        /// Points to the wrapper whose TMachine elements list the routing entries in document
        /// order; null when the order has no Routing element.
        /// </summary>
        private DRDataTransferOrderRouting routingField;

        /// <summary>
        /// Comments go through a wrapper class that carries a ForEach attribute, unlike
        /// DynaComments, which is an array serialized directly.
        /// </summary>
        private DRDataTransferOrderComments commentsField;

        /// <summary>
        /// With XmlArrayItemAttribute the XML is a DynaComments element holding DynaComment
        /// children. IsNullable=false means null entries are not written as xsi:nil elements.
        /// </summary>
        private DRDataTransferOrderDynaComment[] dynaCommentsField;

        /// <summary>
        /// Uses the same wrapper-plus-items layout with PersField children, each a
        /// FieldName/FieldValue attribute pair, so extra named values travel without any change to
        /// this class.
        /// </summary>
        private DRDataTransferOrderPersField[] persFieldsField;

        /// <summary>
        /// Predecessor and successor links use separate types with identical members; each Order
        /// entry names an order, a part and PartsNeeded.
        /// </summary>
        private DRDataTransferOrderPredecessorOrders predecessorOrdersField;

        private DRDataTransferOrderSuccessorOrders successorOrdersField;

        /// <remarks/>
        public string Transaction
        {
            get
            {
                return this.transactionField;
            }
            set
            {
                this.transactionField = value;
            }
        }

        /// <remarks/>
        public string OrderNumber
        {
            get
            {
                return this.orderNumberField;
            }
            set
            {
                this.orderNumberField = value;
            }
        }

        /// <remarks/>
        public string PartNumber
        {
            get
            {
                return this.partNumberField;
            }
            set
            {
                this.partNumberField = value;
            }
        }

        /// <remarks/>
        public string SalesOrderNumber
        {
            get
            {
                return this.salesOrderNumberField;
            }
            set
            {
                this.salesOrderNumberField = value;
            }
        }

        /// <remarks/>
        public string CustomerOrderNumber
        {
            get
            {
                return this.customerOrderNumberField;
            }
            set
            {
                this.customerOrderNumberField = value;
            }
        }

        /// <remarks/>
        public string OrderedQuantity
        {
            get
            {
                return this.orderedQuantityField;
            }
            set
            {
                this.orderedQuantityField = value;
            }
        }

        /// <remarks/>
        public string DueDate
        {
            get
            {
                return this.dueDateField;
            }
            set
            {
                this.dueDateField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferOrderDueDateCode DueDateCode
        {
            get
            {
                return this.dueDateCodeField;
            }
            set
            {
                this.dueDateCodeField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferOrderHighlightCode HighlightCode
        {
            get
            {
                return this.highlightCodeField;
            }
            set
            {
                this.highlightCodeField = value;
            }
        }

        /// <remarks/>
        public string ShipDate
        {
            get
            {
                return this.shipDateField;
            }
            set
            {
                this.shipDateField = value;
            }
        }

        /// <remarks/>
        public string CustomerNumber
        {
            get
            {
                return this.customerNumberField;
            }
            set
            {
                this.customerNumberField = value;
            }
        }

        /// <remarks/>
        public string ArticleNumber
        {
            get
            {
                return this.articleNumberField;
            }
            set
            {
                this.articleNumberField = value;
            }
        }

        /// <remarks/>
        public string ArticleRevisionNumber
        {
            get
            {
                return this.articleRevisionNumberField;
            }
            set
            {
                this.articleRevisionNumberField = value;
            }
        }

        /// <remarks/>
        public string BlockedBySales
        {
            get
            {
                return this.blockedBySalesField;
            }
            set
            {
                this.blockedBySalesField = value;
            }
        }

        /// <remarks/>
        public string BlockedByPlanning
        {
            get
            {
                return this.blockedByPlanningField;
            }
            set
            {
                this.blockedByPlanningField = value;
            }
        }

        /// <remarks/>
        public string ShippingAddressCode
        {
            get
            {
                return this.shippingAddressCodeField;
            }
            set
            {
                this.shippingAddressCodeField = value;
            }
        }

        /// <remarks/>
        public string ShippingStatus
        {
            get
            {
                return this.shippingStatusField;
            }
            set
            {
                this.shippingStatusField = value;
            }
        }

        /// <remarks/>
        public string ContainerOuts
        {
            get
            {
                return this.containerOutsField;
            }
            set
            {
                this.containerOutsField = value;
            }
        }

        /// <remarks/>
        public string ContainerParentOrderNumber
        {
            get
            {
                return this.containerParentOrderNumberField;
            }
            set
            {
                this.containerParentOrderNumberField = value;
            }
        }

        /// <remarks/>
        public string ContainerParentPartNumber
        {
            get
            {
                return this.containerParentPartNumberField;
            }
            set
            {
                this.containerParentPartNumberField = value;
            }
        }

        /// <remarks/>
        public string ContainerSequence
        {
            get
            {
                return this.containerSequenceField;
            }
            set
            {
                this.containerSequenceField = value;
            }
        }

        /// <remarks/>
        public string ContainerPosition
        {
            get
            {
                return this.containerPositionField;
            }
            set
            {
                this.containerPositionField = value;
            }
        }

        /// <remarks/>
        public string SalesPrice
        {
            get
            {
                return this.salesPriceField;
            }
            set
            {
                this.salesPriceField = value;
            }
        }

        /// <remarks/>
        public string SalesAgent
        {
            get
            {
                return this.salesAgentField;
            }
            set
            {
                this.salesAgentField = value;
            }
        }

        /// <remarks/>
        public string SalesBoardGrade
        {
            get
            {
                return this.salesBoardGradeField;
            }
            set
            {
                this.salesBoardGradeField = value;
            }
        }

        /// <remarks/>
        public string MaximumOverrun
        {
            get
            {
                return this.maximumOverrunField;
            }
            set
            {
                this.maximumOverrunField = value;
            }
        }

        /// <remarks/>
        public string MinimumOverrun
        {
            get
            {
                return this.minimumOverrunField;
            }
            set
            {
                this.minimumOverrunField = value;
            }
        }

        /// <remarks/>
        public string MaxCorrRuns
        {
            get
            {
                return this.maxCorrRunsField;
            }
            set
            {
                this.maxCorrRunsField = value;
            }
        }

        /// <remarks/>
        public string ProductFamily
        {
            get
            {
                return this.productFamilyField;
            }
            set
            {
                this.productFamilyField = value;
            }
        }

        /// <remarks/>
        public string SheetWidth
        {
            get
            {
                return this.sheetWidthField;
            }
            set
            {
                this.sheetWidthField = value;
            }
        }

        /// <remarks/>
        public string SheetLength
        {
            get
            {
                return this.sheetLengthField;
            }
            set
            {
                this.sheetLengthField = value;
            }
        }

        /// <remarks/>
        public string MinCorrOuts
        {
            get
            {
                return this.minCorrOutsField;
            }
            set
            {
                this.minCorrOutsField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferOrderRouting Routing
        {
            get
            {
                return this.routingField;
            }
            set
            {
                this.routingField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferOrderComments Comments
        {
            get
            {
                return this.commentsField;
            }
            set
            {
                this.commentsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("DynaComment", IsNullable = false)]
        public DRDataTransferOrderDynaComment[] DynaComments
        {
            // An empty DynaComments element yields a zero-length array, while a missing one leaves
            // the property null, so callers need both checks before iterating.
            get
            {
                return this.dynaCommentsField;
            }
            set
            {
                this.dynaCommentsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("PersField", IsNullable = false)]
        public DRDataTransferOrderPersField[] PersFields
        {
            get
            {
                return this.persFieldsField;
            }
            set
            {
                this.persFieldsField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferOrderPredecessorOrders PredecessorOrders
        {
            get
            {
                return this.predecessorOrdersField;
            }
            set
            {
                this.predecessorOrdersField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferOrderSuccessorOrders SuccessorOrders
        {
            get
            {
                return this.successorOrdersField;
            }
            set
            {
                this.successorOrdersField = value;
            }
        }
    }
}
