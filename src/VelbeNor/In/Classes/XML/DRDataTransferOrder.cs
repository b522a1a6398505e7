/*
 * Maps an order of the XML data transfer onto classes for XmlSerializer. DRDataTransferOrder holds
 * the plain order data as string child elements, two nested code objects for due date and
 * highlight, and six wrapped lists: routing machines, comments, dyna comments, pers fields, and
 * predecessor and successor order links. The list item classes keep their data as XML attributes,
 * and Comment and the two order-link classes also take the element's text. Every leaf value is a
 * string, so parsing, defaults and validation belong to the code that consumes these objects.
 */
using System;
using System.Xml.Serialization;

namespace CyroNor.VelbeNor.In.Classes.XML
{
    /// <summary>
    /// Serializable only permits runtime serialization; the XML shape comes from the public
    /// properties and their XmlSerializer attributes. DesignerCategory("code") makes Visual Studio
    /// open the file in the code editor. AnonymousType marks the type as anonymous in a generated
    /// schema.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferOrder
    {

        /// <summary>
        /// Transaction is checked against no list of allowed values, so any text in its element is
        /// accepted, and acting on it is left to the consumer.
        /// </summary>
        private string transactionField;

        /// <summary>
        /// OrderNumber and PartNumber are child elements here. The members with the same names on
        /// DRDataTransferOrderOrder and DRDataTransferOrderOrder1 are attributes, so they cannot be
        /// read with the same XML path.
        /// </summary>
        private string orderNumberField;

        private string partNumberField;

        /// <summary>
        /// SalesOrderNumber and CustomerOrderNumber are separate strings, and nothing here ties
        /// either one to OrderNumber.
        /// </summary>
        private string salesOrderNumberField;

        private string customerOrderNumberField;

        /// <summary>
        /// OrderedQuantity is text, so "1000" and "1 000" are both accepted here. Only the
        /// consumer's own conversion decides whether one of them fails.
        /// </summary>
        private string orderedQuantityField;

        /// <summary>
        /// DueDate is plain text, while DueDateCode next to it is a nested object; the two are
        /// never checked against each other.
        /// </summary>
        private string dueDateField;

        /// <summary>
        /// A DueDateCode element with Code, DisplayChar, Description and ColorCode children fills
        /// one DRDataTransferOrderDueDateCode. When that element is absent the field stays null, so
        /// reading DueDateCode.Code needs a null check first.
        /// </summary>
        private DRDataTransferOrderDueDateCode dueDateCodeField;

        /// <summary>
        /// Has the same four members as the due date code but is a separate class, so each maps
        /// from its own element name and its values are not shared.
        /// </summary>
        private DRDataTransferOrderHighlightCode highlightCodeField;

        /// <summary>
        /// ShipDate is raw text, like DueDate, with no date parsing or ordering check between the
        /// two.
        /// </summary>
        private string shipDateField;

        private string customerNumberField;

        private string articleNumberField;

        private string articleRevisionNumberField;

        /// <summary>
        /// BlockedBySales and BlockedByPlanning are strings, not bools. "true" and "1" stay
        /// different values, and an absent element is null, not false.
        /// </summary>
        private string blockedBySalesField;

        private string blockedByPlanningField;

        /// <summary>
        /// ShippingAddressCode and ShippingStatus are opaque text, and no lookup or allowed set is
        /// applied during deserialization.
        /// </summary>
        private string shippingAddressCodeField;

        private string shippingStatusField;

        /// <summary>
        /// The container fields (outs, parent order and part number, sequence, position) are
        /// independent strings. Nothing here checks that a parent order number names an order
        /// present in the same transfer.
        /// </summary>
        private string containerOutsField;

        private string containerParentOrderNumberField;

        private string containerParentPartNumberField;

        private string containerSequenceField;

        private string containerPositionField;

        /// <summary>
        /// SalesPrice keeps the input's decimal separator and digits. No culture is applied, so
        /// "12.50" and "12,50" are stored as they arrive.
        /// </summary>
        private string salesPriceField;

        private string salesAgentField;

        private string salesBoardGradeField;

        /// <summary>
        /// No rule keeps MinimumOverrun at or below MaximumOverrun. Because both are strings, an
        /// ordinal comparison would put "10" before "5", so convert them to numbers before
        /// comparing.
        /// </summary>
        private string maximumOverrunField;

        private string minimumOverrunField;

        /// <summary>
        /// MaxCorrRuns and MinCorrOuts are text counts with no range check, so negative or
        /// non-numeric input is stored unchanged.
        /// </summary>
        private string maxCorrRunsField;

        private string productFamilyField;

        /// <summary>
        /// SheetWidth and SheetLength carry no unit and are not parsed, so their units follow
        /// whatever the sending side writes.
        /// </summary>
        private string sheetWidthField;

        private string sheetLengthField;

        private string minCorrOutsField;

        /// <summary>
        /// Routing items come from TMachine elements, and their order in the array follows their
        /// order in the document.
        /// </summary>
        private DRDataTransferOrderTMachine[] routingField;

        private DRDataTransferOrderComment[] commentsField;

        /// <summary>
        /// Comments and DynaComments use separate item classes, which differ by one flag attribute
        /// and by whether element text is kept.
        /// </summary>
        private DRDataTransferOrderDynaComment[] dynaCommentsField;

        /// <summary>
        /// PersFields is a list of name and value pairs, not a dictionary, so two entries with the
        /// same FieldName are both kept.
        /// </summary>
        private DRDataTransferOrderPersField[] persFieldsField;

        /// <summary>
        /// Predecessor and successor links have identical members but separate types. The wrapper
        /// element, not the item, decides which list receives an Order item.
        /// </summary>
        private DRDataTransferOrderOrder[] predecessorOrdersField;

        private DRDataTransferOrderOrder1[] successorOrdersField;

        /// <summary>
        /// A property without an XML attribute maps to a child element of the same name; when
        /// serializing, a null value writes no element at all.
        /// </summary>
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

        /// <summary>
        /// Maps to a nested DueDateCode element rather than text. Replacing the object replaces all
        /// four code values together.
        /// </summary>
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

        /// <summary>
        /// Maps to a nested HighlightCode element; absent input leaves it null, exactly as for
        /// DueDateCode.
        /// </summary>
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

        /// <summary>
        /// Routing is a Routing wrapper of TMachine items; for example, two TMachine children give
        /// an array of length 2. An empty wrapper gives an empty array, a missing one leaves null,
        /// and null entries are not written.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("TMachine", IsNullable = false)]
        public DRDataTransferOrderTMachine[] Routing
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

        /// <summary>
        /// Comments become a Comments wrapper of Comment items, each carrying flag attributes plus
        /// text content.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Comment", IsNullable = false)]
        public DRDataTransferOrderComment[] Comments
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

        /// <summary>
        /// DynaComments become a DynaComments wrapper of DynaComment items, which have attributes
        /// only.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("DynaComment", IsNullable = false)]
        public DRDataTransferOrderDynaComment[] DynaComments
        {
            get
            {
                return this.dynaCommentsField;
            }
            set
            {
                this.dynaCommentsField = value;
            }
        }

        /// <summary>
        /// PersFields become a PersFields wrapper of PersField items. Because duplicates are kept,
        /// code that looks up a name must choose which entry wins.
        /// </summary>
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

        /// <summary>
        /// PredecessorOrders holds Order items typed as DRDataTransferOrderOrder inside a
        /// PredecessorOrders wrapper.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Order", IsNullable = false)]
        public DRDataTransferOrderOrder[] PredecessorOrders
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

        /// <summary>
        /// Uses the same item element name, Order, as PredecessorOrders. Only the SuccessorOrders
        /// wrapper routes these items into DRDataTransferOrderOrder1.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Order", IsNullable = false)]
        public DRDataTransferOrderOrder1[] SuccessorOrders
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

    /// <summary>
    /// Maps the DueDateCode element's four children. DisplayChar is a string, so nothing limits it
    /// to a single character.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferOrderDueDateCode
    {

        private string codeField;

        private string displayCharField;

        private string descriptionField;

        /// <summary>
        /// ColorCode is raw text; no colour format is parsed or checked here.
        /// </summary>
        private string colorCodeField;

        public string Code
        {
            get
            {
                return this.codeField;
            }
            set
            {
                this.codeField = value;
            }
        }

        public string DisplayChar
        {
            get
            {
                return this.displayCharField;
            }
            set
            {
                this.displayCharField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        public string ColorCode
        {
            get
            {
                return this.colorCodeField;
            }
            set
            {
                this.colorCodeField = value;
            }
        }
    }

    /// <summary>
    /// Same shape as DRDataTransferOrderDueDateCode, kept as its own type, so a change to one class
    /// leaves the other's mapping as it is.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferOrderHighlightCode
    {

        private string codeField;

        private string displayCharField;

        private string descriptionField;

        private string colorCodeField;

        public string Code
        {
            get
            {
                return this.codeField;
            }
            set
            {
                this.codeField = value;
            }
        }

        public string DisplayChar
        {
            get
            {
                return this.displayCharField;
            }
            set
            {
                this.displayCharField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        public string ColorCode
        {
            get
            {
                return this.colorCodeField;
            }
            set
            {
                this.colorCodeField = value;
            }
        }
    }

    /// <summary>
    /// All five members are XML attributes. For example, &lt;TMachine Code="A" SettingNumber="3"
    /// NumberIn="1" NumberOut="2" TargetSpeed="150"/&gt; fills every property, and child elements
    /// inside TMachine are not mapped.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferOrderTMachine
    {

        private string codeField;

        private string settingNumberField;

        private string numberInField;

        private string numberOutField;

        private string targetSpeedField;

        /// <summary>
        /// An attribute missing from the element leaves the property null; a null value writes no
        /// attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Code
        {
            get
            {
                return this.codeField;
            }
            set
            {
                this.codeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SettingNumber
        {
            get
            {
                return this.settingNumberField;
            }
            set
            {
                this.settingNumberField = value;
            }
        }

        /// <summary>
        /// NumberIn and NumberOut are strings, so the "1" and "2" from the example stay text until
        /// a consumer converts them.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NumberIn
        {
            get
            {
                return this.numberInField;
            }
            set
            {
                this.numberInField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NumberOut
        {
            get
            {
                return this.numberOutField;
            }
            set
            {
                this.numberOutField = value;
            }
        }

        /// <summary>
        /// TargetSpeed has no unit or range here and is passed through as written.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetSpeed
        {
            get
            {
                return this.targetSpeedField;
            }
            set
            {
                this.targetSpeedField = value;
            }
        }
    }

    /// <summary>
    /// Maps a Comment element whose nine ShowIn and ShowOn flags and its CommentType and
    /// CommentText are attributes, while Value takes the element's text. In &lt;Comment
    /// CommentText="a"&gt;b&lt;/Comment&gt;, CommentText is "a" and Value is "b", two separate
    /// texts.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferOrderComment
    {

        /// <summary>
        /// Each visibility flag is a string, so "true", "1" and "Y" are kept as different values,
        /// and an absent attribute is null.
        /// </summary>
        private string showInConversionSchedulingField;

        private string showInConversionTerminalField;

        private string showInCorrugatorSchedulingField;

        private string showInCorrugatorTerminalField;

        private string showOnPalletLabelField;
        
        private string showInMaterialPreparationField;
        
        private string showInShopFloorTerminalField;
        
        private string showInShippingSchedulingField;

        /// <summary>
        /// ShowInWarehouseTerminal appears on Comment but not on DynaComment, so the warehouse flag
        /// is lost if a Comment is copied into a DynaComment.
        /// </summary>
        private string showInWarehouseTerminalField;

        private string commentTypeField;

        private string commentTextField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionScheduling
        {
            get
            {
                return this.showInConversionSchedulingField;
            }
            set
            {
                this.showInConversionSchedulingField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionTerminal
        {
            get
            {
                return this.showInConversionTerminalField;
            }
            set
            {
                this.showInConversionTerminalField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorScheduling
        {
            get
            {
                return this.showInCorrugatorSchedulingField;
            }
            set
            {
                this.showInCorrugatorSchedulingField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorTerminal
        {
            get
            {
                return this.showInCorrugatorTerminalField;
            }
            set
            {
                this.showInCorrugatorTerminalField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowOnPalletLabel
        {
            get
            {
                return this.showOnPalletLabelField;
            }
            set
            {
                this.showOnPalletLabelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInMaterialPreparation
        {
            get
            {
                return this.showInMaterialPreparationField;
            }
            set
            {
                this.showInMaterialPreparationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShopFloorTerminal
        {
            get
            {
                return this.showInShopFloorTerminalField;
            }
            set
            {
                this.showInShopFloorTerminalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShippingScheduling
        {
            get
            {
                return this.showInShippingSchedulingField;
            }
            set
            {
                this.showInShippingSchedulingField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInWarehouseTerminal
        {
            get
            {
                return this.showInWarehouseTerminalField;
            }
            set
            {
                this.showInWarehouseTerminalField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CommentType
        {
            get
            {
                return this.commentTypeField;
            }
            set
            {
                this.commentTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CommentText
        {
            get
            {
                return this.commentTextField;
            }
            set
            {
                this.commentTextField = value;
            }
        }

        /// <summary>
        /// XmlText maps the element's character content, not an attribute or child element, so
        /// Value sits between the Comment tags.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    /// <summary>
    /// Has ten attributes: the flags of Comment without ShowInWarehouseTerminal, plus CommentType
    /// and CommentText. There is no XmlText member, so text inside a DynaComment element is not
    /// captured.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferOrderDynaComment
    {

        private string showInConversionSchedulingField;

        private string showInConversionTerminalField;

        private string showInCorrugatorSchedulingField;

        private string showInCorrugatorTerminalField;

        private string showOnPalletLabelField;
        
        private string showInMaterialPreparationField;
        
        private string showInShopFloorTerminalField;
        
        private string showInShippingSchedulingField;

        /// <summary>
        /// CommentType and CommentText are attributes here too. The comment wording can only come
        /// from CommentText, since element text has no member.
        /// </summary>
        private string commentTypeField;

        private string commentTextField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionScheduling
        {
            get
            {
                return this.showInConversionSchedulingField;
            }
            set
            {
                this.showInConversionSchedulingField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionTerminal
        {
            get
            {
                return this.showInConversionTerminalField;
            }
            set
            {
                this.showInConversionTerminalField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorScheduling
        {
            get
            {
                return this.showInCorrugatorSchedulingField;
            }
            set
            {
                this.showInCorrugatorSchedulingField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorTerminal
        {
            get
            {
                return this.showInCorrugatorTerminalField;
            }
            set
            {
                this.showInCorrugatorTerminalField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowOnPalletLabel
        {
            get
            {
                return this.showOnPalletLabelField;
            }
            set
            {
                this.showOnPalletLabelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInMaterialPreparation
        {
            get
            {
                return this.showInMaterialPreparationField;
            }
            set
            {
                this.showInMaterialPreparationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShopFloorTerminal
        {
            get
            {
                return this.showInShopFloorTerminalField;
            }
            set
            {
                this.showInShopFloorTerminalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShippingScheduling
        {
            get
            {
                return this.showInShippingSchedulingField;
            }
            set
            {
                this.showInShippingSchedulingField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CommentType
        {
            get
            {
                return this.commentTypeField;
            }
            set
            {
                this.commentTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CommentText
        {
            get
            {
                return this.commentTextField;
            }
            set
            {
                this.commentTextField = value;
            }
        }
    }

    /// <summary>
    /// One PersField element carries its name and value as the attributes FieldName and FieldValue.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferOrderPersField
    {

        private string fieldNameField;

        private string fieldValueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldName
        {
            get
            {
                return this.fieldNameField;
            }
            set
            {
                this.fieldNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldValue
        {
            get
            {
                return this.fieldValueField;
            }
            set
            {
                this.fieldValueField = value;
            }
        }
    }

    /// <summary>
    /// Maps one predecessor Order item: OrderNumber, PartNumber and PartsNeeded as attributes and
    /// the element's text as Value.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferOrderOrder
    {

        private string orderNumberField;

        private string partNumberField;

        private string partsNeededField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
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

        [System.Xml.Serialization.XmlAttributeAttribute()]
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

        /// <summary>
        /// PartsNeeded is a string and is not checked as a count, so "0" or a blank passes through.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PartsNeeded
        {
            get
            {
                return this.partsNeededField;
            }
            set
            {
                this.partsNeededField = value;
            }
        }

        /// <summary>
        /// Value holds whatever text sits inside the Order element, separate from its attributes.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    /// <summary>
    /// Same members and mapping as DRDataTransferOrderOrder, used only for SuccessorOrders items.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferOrderOrder1
    {

        private string orderNumberField;

        private string partNumberField;

        private string partsNeededField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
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

        [System.Xml.Serialization.XmlAttributeAttribute()]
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

        /// <summary>
        /// As on the predecessor item, PartsNeeded is unparsed text.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PartsNeeded
        {
            get
            {
                return this.partsNeededField;
            }
            set
            {
                this.partsNeededField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
