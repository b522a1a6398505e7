/*
 * Defines the XML message model that XmlSerializer reads into: a DRDataTransferOut root holding
 * one unwrapped array per kind of status record, plus the classes for pallet preparation and order
 * status records. An order status record has nested next-machine, paper-composition and
 * machine-list parts. Both record classes derive from DRDataTransferOutErrors, and the processors
 * use it to attach AddError messages to the record that failed. Apart from Id and TransactionDate,
 * every member is a plain field-backed property with no checks. Any range or presence rule
 * therefore comes only from the property's CLR type and from how the serializer treats it.
 */
namespace CyroNor.VelbeNor.Out.Classes
{
    using System;

    /// <summary>
    /// XmlRoot with an empty Namespace makes the reader expect an unqualified DRDataTransferOut
    /// element at the top of the document. AnonymousType keeps generated schemas from giving this
    /// type its own named complexType.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOut
    {
        
        /// <summary>
        /// Nothing here initialises the arrays, so a newly constructed instance holds null in every
        /// one of them until the serializer or a caller assigns it.
        /// </summary>
        private CustomDRDataTransferOutPalletPreparationStatus[] _palletPreparationStatus;

        /// <summary>
        /// Serialization goes through the public properties below, not these private fields, so the
        /// field order here has no effect on the XML. In practice the order of the properties is
        /// the order in which elements are written.
        /// </summary>
        private DRDataTransferOutOrderStatus[] orderStatusField;
        
        private DRDataTransferOutCombinationStatus[] combinationStatusField;
        
        private DRDataTransferOutPalletStatus[] palletStatusField;
        
        private DRDataTransferOutLoadingListStatus[] loadingListStatusField;
        
        private DRDataTransferOutShiftStatus[] shiftStatusField;
        
        private DRDataTransferOutExternalLabelPrintRequest[] externalLabelPrintRequestField;
        
        private DRDataTransferOutRollStatus[] rollStatusField;
        
        private DRDataTransferOutMaterialStatus[] materialStatusField;
        
        private DRDataTransferOutOrderTransferStatus[] orderTransferStatusField;
        
        private DRDataTransferOutMachineLoad[] machineLoadField;
        
        private DRDataTransferOutInternalComplaint[] internalComplaintField;

        private DRDataTransferOutArticleStatus[] articleStatusField;

        /// <summary>
        /// XmlElement without an array wrapper makes each record a direct child of the root named
        /// PalletPreparationStatus, repeated once per array item, instead of being nested in a
        /// collection element. A null array writes no such children.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("PalletPreparationStatus")]
        public CustomDRDataTransferOutPalletPreparationStatus[] PalletPreparationStatus
        {
            get
            {
                return this._palletPreparationStatus;
            }
            set
            {
                this._palletPreparationStatus = value;
            }
        }

        /// <summary>
        /// The element type matches what ArticleStatusProcessor.CanProcess takes as its list and
        /// what ArticleStatusProcessor.Process takes as a single record.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ArticleStatus")]
        public DRDataTransferOutArticleStatus[] ArticleStatus
        {
            get
            {
                return this.articleStatusField;
            }
            set
            {
                this.articleStatusField = value;
            }
        }

        /// <summary>
        /// Each OrderStatus element maps to one DRDataTransferOutOrderStatus, which carries its own
        /// MachineList, NextMachine and PaperComposition children.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("OrderStatus")]
        public DRDataTransferOutOrderStatus[] OrderStatus
        {
            get
            {
                return this.orderStatusField;
            }
            set
            {
                this.orderStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CombinationStatus")]
        public DRDataTransferOutCombinationStatus[] CombinationStatus
        {
            get
            {
                return this.combinationStatusField;
            }
            set
            {
                this.combinationStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PalletStatus")]
        public DRDataTransferOutPalletStatus[] PalletStatus
        {
            get
            {
                return this.palletStatusField;
            }
            set
            {
                this.palletStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("LoadingListStatus")]
        public DRDataTransferOutLoadingListStatus[] LoadingListStatus
        {
            get
            {
                return this.loadingListStatusField;
            }
            set
            {
                this.loadingListStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ShiftStatus")]
        public DRDataTransferOutShiftStatus[] ShiftStatus
        {
            get
            {
                return this.shiftStatusField;
            }
            set
            {
                this.shiftStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ExternalLabelPrintRequest")]
        public DRDataTransferOutExternalLabelPrintRequest[] ExternalLabelPrintRequest
        {
            get
            {
                return this.externalLabelPrintRequestField;
            }
            set
            {
                this.externalLabelPrintRequestField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("RollStatus")]
        public DRDataTransferOutRollStatus[] RollStatus
        {
            get
            {
                return this.rollStatusField;
            }
            set
            {
                this.rollStatusField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("MaterialStatus")]
        public DRDataTransferOutMaterialStatus[] MaterialStatus
        {
            get
            {
                return this.materialStatusField;
            }
            set
            {
                this.materialStatusField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("OrderTransferStatus")]
        public DRDataTransferOutOrderTransferStatus[] OrderTransferStatus
        {
            get
            {
                return this.orderTransferStatusField;
            }
            set
            {
                this.orderTransferStatusField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("MachineLoad")]
        public DRDataTransferOutMachineLoad[] MachineLoad
        {
            get
            {
                return this.machineLoadField;
            }
            set
            {
                this.machineLoadField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("InternalComplaint")]
        public DRDataTransferOutInternalComplaint[] InternalComplaint
        {
            get
            {
                return this.internalComplaintField;
            }
            set
            {
                this.internalComplaintField = value;
            }
        }
    }

    /// <summary>
    /// Carries one pallet preparation event. PalletPreparationStatusProcessor finds the pallet
    /// whose Sscc equals SSCCNumber and casts Status to PalletPreparationStatusEnum to choose
    /// between recording a start and an end. Unlike the other record classes, it has no Xml or
    /// Serializable attributes, so element names default to the property names.
    /// </summary>
    public class CustomDRDataTransferOutPalletPreparationStatus : DRDataTransferOutErrors
    {
        private System.DateTime timeStampField;

        /// <summary>
        /// SSCCNumber is the only key used to find the pallet. It is compared for equality with
        /// Pallet.Sscc among pallets not marked deleted, and it is echoed in each error text.
        /// </summary>
        private string sSCCNumberField;

        private string machineCodeField;

        /// <summary>
        /// Being a ushort, Status must hold a value from 0 to 65535 in the XML. Any value other
        /// than IN or OUT ends in an error on this record and nothing is saved.
        /// </summary>
        private ushort statusField;

        /// <summary>
        /// TimeStamp is copied unchanged into Pallet.PreparationStart or Pallet.PreparationEnd by
        /// the processor.
        /// </summary>
        public System.DateTime TimeStamp
        {
            get
            {
                return this.timeStampField;
            }
            set
            {
                this.timeStampField = value;
            }
        }

        public string SSCCNumber
        {
            get
            {
                return this.sSCCNumberField;
            }
            set
            {
                this.sSCCNumberField = value;
            }
        }

        public string MachineCode
        {
            get
            {
                return this.machineCodeField;
            }
            set
            {
                this.machineCodeField = value;
            }
        }

        public ushort Status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }
    }

    /// <summary>
    /// Each instance is one order-status record. No XmlElement names are given on its members, so
    /// every child element is named exactly like its property, for example M3_Sequence.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOutOrderStatus : DRDataTransferOutErrors
    {
        
        /// <summary>
        /// Value-type fields, such as the ushort, ulong, bool and DateTime ones, are always written
        /// on output. An element missing on input leaves the default: 0, false or
        /// DateTime.MinValue.
        /// </summary>
        private System.DateTime timeStampField;
        
        /// <summary>
        /// String fields left null are not written, and a missing string element leaves null on
        /// input.
        /// </summary>
        private string orderNumberField;
        
        private string partNumberField;

        private string machineCodeField;

        private string productionMachineCodeField;

        private ushort sequenceField;

        /// <summary>
        /// M3_Sequence is the one signed sequence field, a short with a range of -32768 to 32767.
        /// Sequence, RouteNumber and the Next values are ushort, so negative text fails when read.
        /// </summary>
        private short m3_SequenceField;

        private ushort routeNumberField;

        private bool isLastMachineField;
        
        private ushort statusField;
        
        private ushort scheduleStatusField;
        
        private bool isShiftChangeField;
        
        /// <summary>
        /// NumPartsScheduled is a ushort capped at 65535, while the three quantities are ulong.
        /// Nothing in this class relates them to each other.
        /// </summary>
        private ushort numPartsScheduledField;
        
        private ulong quantityToScheduleField;
        
        private ulong quantityScheduledField;
        
        private ulong quantityProducedField;
        
        private ushort divisorField;
        
        /// <summary>
        /// StartTime and EndTime are independent. Nothing here requires EndTime to follow
        /// StartTime, and either stays DateTime.MinValue if its element is absent.
        /// </summary>
        private System.DateTime startTimeField;
        
        private System.DateTime endTimeField;

        private ushort nextSequenceField;

        private ushort nextRouteNumberField;

        private string nextMachineCodeField;

        private string nextProductionMachineCodeField;

        /// <summary>
        /// NextMachine holds next-machine data as XML attributes on one element, alongside the
        /// separate NextMachineCode and NextProductionMachineCode elements. The two are set
        /// independently, and nothing here keeps them in agreement.
        /// </summary>
        private DRDataTransferOutOrderStatusNextMachine nextMachineField;

        private DRDataTransferOutOrderStatusPaperComposition paperCompositionField;

        private DRDataTransferOutOrderStatusMachine[] machineListField;

        private DRDataTransferOutOrderStatusProductionData productionDataField;
        
        public System.DateTime TimeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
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
        
        public string ProductionMachineCode {
            get {
                return this.productionMachineCodeField;
            }
            set {
                this.productionMachineCodeField = value;
            }
        }
        
        public ushort Sequence {
            get {
                return this.sequenceField;
            }
            set {
                this.sequenceField = value;
            }
        }

        public short M3_Sequence {
            get {
                return this.m3_SequenceField;
            }
            set {
                this.m3_SequenceField = value;
            }
        }

        public ushort RouteNumber {
            get {
                return this.routeNumberField;
            }
            set {
                this.routeNumberField = value;
            }
        }
        
        public bool IsLastMachine {
            get {
                return this.isLastMachineField;
            }
            set {
                this.isLastMachineField = value;
            }
        }
        
        public ushort Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public ushort ScheduleStatus {
            get {
                return this.scheduleStatusField;
            }
            set {
                this.scheduleStatusField = value;
            }
        }
        
        public bool IsShiftChange {
            get {
                return this.isShiftChangeField;
            }
            set {
                this.isShiftChangeField = value;
            }
        }
        
        public ushort NumPartsScheduled {
            get {
                return this.numPartsScheduledField;
            }
            set {
                this.numPartsScheduledField = value;
            }
        }
        
        public ulong QuantityToSchedule {
            get {
                return this.quantityToScheduleField;
            }
            set {
                this.quantityToScheduleField = value;
            }
        }
        
        public ulong QuantityScheduled {
            get {
                return this.quantityScheduledField;
            }
            set {
                this.quantityScheduledField = value;
            }
        }
        
        public ulong QuantityProduced {
            get {
                return this.quantityProducedField;
            }
            set {
                this.quantityProducedField = value;
            }
        }
        
        public ushort Divisor {
            get {
                return this.divisorField;
            }
            set {
                this.divisorField = value;
            }
        }
        
        public System.DateTime StartTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
        
        public System.DateTime EndTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
            }
        }

        public ushort NextSequence {
            get {
                return this.nextSequenceField;
            }
            set {
                this.nextSequenceField = value;
            }
        }

        public ushort NextRouteNumber {
            get {
                return this.nextRouteNumberField;
            }
            set {
                this.nextRouteNumberField = value;
            }
        }

        public string NextMachineCode {
            get {
                return this.nextMachineCodeField;
            }
            set {
                this.nextMachineCodeField = value;
            }
        }

        public string NextProductionMachineCode {
            get {
                return this.nextProductionMachineCodeField;
            }
            set {
                this.nextProductionMachineCodeField = value;
            }
        }

        public DRDataTransferOutOrderStatusNextMachine NextMachine {
            get {
                return this.nextMachineField;
            }
            set {
                this.nextMachineField = value;
            }
        }

        public DRDataTransferOutOrderStatusPaperComposition PaperComposition {
            get {
                return this.paperCompositionField;
            }
            set {
                this.paperCompositionField = value;
            }
        }

        /// <summary>
        /// XmlArrayItem makes MachineList a wrapper element holding one Machine child per entry,
        /// unlike the unwrapped arrays on the root. IsNullable=false means null entries are left
        /// out instead of being written as nil elements.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Machine", IsNullable=false)]
        public DRDataTransferOutOrderStatusMachine[] MachineList {
            get {
                return this.machineListField;
            }
            set {
                this.machineListField = value;
            }
        }

        public DRDataTransferOutOrderStatusProductionData ProductionData {
            get {
                return this.productionDataField;
            }
            set {
                this.productionDataField = value;
            }
        }

        /// <summary>
        /// Not part of the message: the lowest routing status id a repeated file or event is looked for from. 0, as
        /// every message reads, looks among all of them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int Id { get; set; }

        /// <summary>
        /// Not part of the message: the date the status is booked on, its TimeStamp.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.DateTime TransactionDate {
            // With only this getter reading timeStampField, setting TimeStamp is the one way to
            // change this value.
            get {
                return this.timeStampField;
            }
        }
    }

    /// <summary>
    /// Puts Code, ProductionCode and IsLast on the NextMachine tag as XML attributes rather than as
    /// child elements.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOutOrderStatusNextMachine {
        
        private string codeField;

        private string productionCodeField;
        
        private bool isLastField;
        
        /// <summary>
        /// A null string attribute is not written, and a missing attribute leaves null on input.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProductionCode {
            get {
                return this.productionCodeField;
            }
            set {
                this.productionCodeField = value;
            }
        }

        /// <summary>
        /// As a bool attribute, IsLast is always written and must parse as xs:boolean: true, false,
        /// 1 or 0. A missing attribute leaves false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsLast {
            get {
                return this.isLastField;
            }
            set {
                this.isLastField = value;
            }
        }
    }

    /// <summary>
    /// Groups the order's liner and flute names as plain strings, together with its roll size and
    /// meter counts as signed ints.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOutOrderStatusPaperComposition {
        
        private string fluteTypeField;
        
        private string outerLinerField;
        
        private string flute1Field;
        
        private string innerLiner1Field;
        
        private string flute2Field;
        
        private string innerLiner2Field;
        
        private string flute3Field;
        
        private string innerLiner3Field;
        
        /// <summary>
        /// The element name keeps the lowercase s of Rollsize, and XML names are case-sensitive. An
        /// element spelled RollSize would not bind, and the value would stay 0.
        /// </summary>
        private int rollsizeField;
        
        /// <summary>
        /// The meter fields are signed ints, so negative values pass through unchanged. Nothing
        /// here ties Meters, MetersScheduled and MetersProduced together.
        /// </summary>
        private int metersField;
        
        private int metersScheduledField;
        
        private int metersProducedField;
        
        public string FluteType {
            get {
                return this.fluteTypeField;
            }
            set {
                this.fluteTypeField = value;
            }
        }
        
        public string OuterLiner {
            get {
                return this.outerLinerField;
            }
            set {
                this.outerLinerField = value;
            }
        }
        
        public string Flute1 {
            get {
                return this.flute1Field;
            }
            set {
                this.flute1Field = value;
            }
        }
        
        public string InnerLiner1 {
            get {
                return this.innerLiner1Field;
            }
            set {
                this.innerLiner1Field = value;
            }
        }
        
        public string Flute2 {
            get {
                return this.flute2Field;
            }
            set {
                this.flute2Field = value;
            }
        }
        
        public string InnerLiner2 {
            get {
                return this.innerLiner2Field;
            }
            set {
                this.innerLiner2Field = value;
            }
        }
        
        public string Flute3 {
            get {
                return this.flute3Field;
            }
            set {
                this.flute3Field = value;
            }
        }
        
        public string InnerLiner3 {
            get {
                return this.innerLiner3Field;
            }
            set {
                this.innerLiner3Field = value;
            }
        }
        
        public int Rollsize {
            get {
                return this.rollsizeField;
            }
            set {
                this.rollsizeField = value;
            }
        }
        
        public int Meters {
            get {
                return this.metersField;
            }
            set {
                this.metersField = value;
            }
        }
        
        public int MetersScheduled {
            get {
                return this.metersScheduledField;
            }
            set {
                this.metersScheduledField = value;
            }
        }
        
        public int MetersProduced {
            get {
                return this.metersProducedField;
            }
            set {
                this.metersProducedField = value;
            }
        }
    }

    /// <summary>
    /// One entry of an order status MachineList, written as a Machine element inside the
    /// MachineList wrapper. It repeats per machine the MachineCode, Sequence, RouteNumber,
    /// IsLastMachine and Status fields that the order status also carries at its top level.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOutOrderStatusMachine {
        
        private string machineCodeField;
        
        /// <summary>
        /// As at the top level, Sequence, RouteNumber and Status are ushort. Each must parse as 0
        /// to 65535 and defaults to 0 when its element is missing.
        /// </summary>
        private ushort sequenceField;
        
        private ushort routeNumberField;
        
        private bool isLastMachineField;
        
        private ushort statusField;
        
        public string MachineCode {
            get {
                return this.machineCodeField;
            }
            set {
                this.machineCodeField = value;
            }
        }
        
        public ushort Sequence {
            get {
                return this.sequenceField;
            }
            set {
                this.sequenceField = value;
            }
        }
        
        public ushort RouteNumber {
            get {
                return this.routeNumberField;
            }
            set {
                this.routeNumberField = value;
            }
        }
        
        public bool IsLastMachine {
            get {
                return this.isLastMachineField;
            }
            set {
                this.isLastMachineField = value;
            }
        }
        
        public ushort Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    }
}
