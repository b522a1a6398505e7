/*
 * Plain data classes that XmlSerializer turns into outgoing XML messages: pallet status, loading
 * list status, shift status and an external label print request, each with the nested records it
 * carries. Every public property reads or writes one private backing field and nothing else, so no
 * value is checked, converted or derived anywhere in these classes. Serialization starts at a root
 * object and walks down through nested objects and arrays. Each public property becomes a child
 * element named after the property, written in declaration order, except members marked
 * XmlAttribute, which become attributes of their element. No state is shared between instances,
 * and the only call order needed is to fill the properties before serializing.
 */
namespace CyroNor.VelbeNor.Out.Classes {
    using System.Xml.Serialization;

    /// <summary>
    /// Serializable lets runtime formatters copy the private fields, so renaming a field changes
    /// that form even though the XML, which follows property names, stays the same.
    /// AnonymousType=true keeps this type out of generated schemas as a named type, and
    /// DesignerCategory only affects design-time tooling. Because the class derives from
    /// DRDataTransferOutErrors, XmlSerializer writes the inherited members before the elements
    /// declared here.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutPalletStatus : DRDataTransferOutErrors {
        
        /// <summary>
        /// Starts as DateTime.MinValue, and no TimeStampSpecified member is declared here, so an
        /// unset stamp is written as the minimum date rather than left out. The offset written
        /// follows the value's Kind: Utc gets a Z, Local gets the machine's offset, and Unspecified
        /// gets none.
        /// </summary>
        private System.DateTime timeStampField;
        
        /// <summary>
        /// The range is 0 to 65535. An incoming element such as 70000 cannot be read into this
        /// field, and deserialization fails with an exception instead of wrapping the value.
        /// </summary>
        private ushort transactionField;
        
        /// <summary>
        /// String fields stay null until set. XmlSerializer leaves a null string out entirely but
        /// writes an empty string as an empty element, so readers can tell the two cases apart.
        /// </summary>
        private string orderNumberField;
        
        private string partNumberField;
        
        private string articleNumberField;
        
        /// <summary>
        /// Width and length are unsigned 16-bit, so 0 is the lowest value that can be sent and
        /// 65535 the highest. A negative or larger value must be rejected or clamped before it is
        /// assigned.
        /// </summary>
        private ushort sheetWidthField;
        
        private ushort sheetLengthField;
        
        /// <summary>
        /// RunID is numeric while CorrRunID below is a string, so moving a value from one to the
        /// other needs an explicit conversion. Nothing here keeps the two in step.
        /// </summary>
        private ulong runIDField;
        
        private ushort programNumberField;
        
        private ushort runNumberField;
        
        private string corrRunIDField;
        
        private string machineCodeField;
        
        private string productionMachineCodeField;
        
        /// <summary>
        /// Sequence is unsigned but M3_Sequence just below is signed. Copying a Sequence above
        /// 32767 into M3_Sequence with an unchecked cast wraps it: 40000 becomes 40000 - 65536 =
        /// -25536.
        /// </summary>
        private ushort sequenceField;
        
        /// <summary>
        /// Being a short, this can carry negative values down to -32768 but tops out at 32767.
        /// </summary>
        private short m3_SequenceField;
        
        private ushort routeNumberField;
        
        /// <summary>
        /// Status is unsigned while LocationStatus is signed, so only LocationStatus can hold
        /// values below zero.
        /// </summary>
        private ushort statusField;
        
        private short locationStatusField;
        
        private string locationCodeField;
        
        /// <summary>
        /// Booleans are written as "true" or "false". On reading, "1" and "0" are also accepted,
        /// but any other text fails deserialization.
        /// </summary>
        private bool inQuarantineField;
        
        /// <summary>
        /// Stored separately from InQuarantine and the location fields, with no rule here tying
        /// them together, so each flag must be set on its own.
        /// </summary>
        private bool isInStockField;
        
        /// <summary>
        /// The numeric counter and the SSCCNumber string are two independent members, and setting
        /// one never fills in the other.
        /// </summary>
        private ulong sSCCCounterField;
        
        private string sSCCNumberField;
        
        private ulong palletNumberField;
        
        /// <summary>
        /// Unsigned, so a quantity can't go below zero. QuantityDiff is not worked out from it
        /// here; the caller must set both.
        /// </summary>
        private ulong quantityField;
        
        /// <summary>
        /// Signed 64-bit, so unlike Quantity it can carry a negative difference. It cannot hold
        /// every ulong: anything above 9223372036854775807 does not fit.
        /// </summary>
        private long quantityDiffField;
        
        private ulong expectedNumPalletsField;
        
        /// <summary>
        /// Has the same MinValue default and Kind-dependent offset as TimeStamp, and is always
        /// written.
        /// </summary>
        private System.DateTime productionTimeField;
        
        /// <summary>
        /// A null NextMachine is left out of the output. When it is set, its three members become
        /// attributes on one NextMachine element. Its Code, ProductionCode and IsLast overlap
        /// NextMachineCode, NextProductionMachineCode and IsLastMachine below, but nothing
        /// synchronises them, so an update must set both places.
        /// </summary>
        private DRDataTransferOutPalletStatusNextMachine nextMachineField;
        
        /// <summary>
        /// Is independent of NextMachine.IsLast and of the IsLastMachine flags inside MachineList
        /// entries.
        /// </summary>
        private bool isLastMachineField;
        
        private string nextMachineCodeField;
        
        private string nextProductionMachineCodeField;
        
        /// <summary>
        /// The quarantine group, code and name exist only in this class. The label print request's
        /// own pallet status copy has no such members, so they are lost when data is copied across.
        /// </summary>
        private string quarantineGroupField;
        
        private string quarantineCodeField;
        
        private string quarantineNameField;
        
        /// <summary>
        /// Written as a MachineList wrapper element with one Machine child per entry.
        /// IsNullable=false means null entries are skipped rather than written with xsi:nil. A null
        /// array drops the wrapper, while a zero-length array writes an empty wrapper.
        /// </summary>
        private DRDataTransferOutPalletStatusMachine[] machineListField;
        
        public System.DateTime TimeStamp {
            // Getters and setters pass values through unchanged. Nothing here enforces the ranges
            // or cross-field rules noted on the fields.
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
        
        public ushort Transaction {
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
        
        public string ArticleNumber {
            get {
                return this.articleNumberField;
            }
            set {
                this.articleNumberField = value;
            }
        }
        
        public ushort SheetWidth {
            get {
                return this.sheetWidthField;
            }
            set {
                this.sheetWidthField = value;
            }
        }
        
        public ushort SheetLength {
            get {
                return this.sheetLengthField;
            }
            set {
                this.sheetLengthField = value;
            }
        }
        
        public ulong RunID {
            get {
                return this.runIDField;
            }
            set {
                this.runIDField = value;
            }
        }
        
        public ushort ProgramNumber {
            get {
                return this.programNumberField;
            }
            set {
                this.programNumberField = value;
            }
        }
        
        public ushort RunNumber {
            get {
                return this.runNumberField;
            }
            set {
                this.runNumberField = value;
            }
        }
        
        public string CorrRunID {
            get {
                return this.corrRunIDField;
            }
            set {
                this.corrRunIDField = value;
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
        
        public ushort Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public short LocationStatus {
            get {
                return this.locationStatusField;
            }
            set {
                this.locationStatusField = value;
            }
        }
        
        public string LocationCode {
            get {
                return this.locationCodeField;
            }
            set {
                this.locationCodeField = value;
            }
        }
        
        public bool InQuarantine {
            get {
                return this.inQuarantineField;
            }
            set {
                this.inQuarantineField = value;
            }
        }
        
        public bool IsInStock {
            get {
                return this.isInStockField;
            }
            set {
                this.isInStockField = value;
            }
        }
        
        public ulong SSCCCounter {
            get {
                return this.sSCCCounterField;
            }
            set {
                this.sSCCCounterField = value;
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
        
        public ulong PalletNumber {
            get {
                return this.palletNumberField;
            }
            set {
                this.palletNumberField = value;
            }
        }
        
        public ulong Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        public long QuantityDiff {
            get {
                return this.quantityDiffField;
            }
            set {
                this.quantityDiffField = value;
            }
        }
        
        public ulong ExpectedNumPallets {
            get {
                return this.expectedNumPalletsField;
            }
            set {
                this.expectedNumPalletsField = value;
            }
        }
        
        public System.DateTime ProductionTime {
            get {
                return this.productionTimeField;
            }
            set {
                this.productionTimeField = value;
            }
        }
        
        public DRDataTransferOutPalletStatusNextMachine NextMachine {
            get {
                return this.nextMachineField;
            }
            set {
                this.nextMachineField = value;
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
        
        public string QuarantineGroup {
            get {
                return this.quarantineGroupField;
            }
            set {
                this.quarantineGroupField = value;
            }
        }
        
        public string QuarantineCode {
            get {
                return this.quarantineCodeField;
            }
            set {
                this.quarantineCodeField = value;
            }
        }
        
        public string QuarantineName {
            get {
                return this.quarantineNameField;
            }
            set {
                this.quarantineNameField = value;
            }
        }
        
        /// <summary>
        /// Only the item element name is set, so the wrapper keeps the property name MachineList.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Machine", IsNullable=false)]
        public DRDataTransferOutPalletStatusMachine[] MachineList {
            get {
                return this.machineListField;
            }
            set {
                // The setter stores the array reference itself, so later changes to the caller's
                // array show up in this object and in anything serialized from it.
                this.machineListField = value;
            }
        }
    }

    /// <summary>
    /// Every member carries XmlAttribute, so an instance is written as one element with no child
    /// content. A null Code or ProductionCode drops that attribute, while IsLast is a value type
    /// and is always present.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutPalletStatusNextMachine {
        
        /// <summary>
        /// Attribute names come straight from the property names, so renaming Code or
        /// ProductionCode changes the XML attribute name that readers look for.
        /// </summary>
        private string codeField;
        
        private string productionCodeField;
        
        /// <summary>
        /// Starts false and is always written, so "not set" cannot be told apart from false.
        /// </summary>
        private bool isLastField;
        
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
    /// One entry of a pallet status MachineList. Unlike NextMachine, its members are child elements
    /// rather than attributes, and the entry is serialized under the item name Machine.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutPalletStatusMachine {
        
        /// <summary>
        /// A null code drops the MachineCode element for this entry only. The entry itself is still
        /// written because the array element is not null.
        /// </summary>
        private string machineCodeField;
        
        /// <summary>
        /// Sequence, RouteNumber and Status use the same unsigned 16-bit type as on the parent
        /// pallet status, so values copy across without conversion.
        /// </summary>
        private ushort sequenceField;
        
        private ushort routeNumberField;
        
        /// <summary>
        /// Each entry carries its own flag. Nothing here checks that exactly one entry, or only the
        /// final one, has it set.
        /// </summary>
        private bool isLastMachineField;
        
        private ushort statusField;
        
        /// <summary>
        /// As on the parent, reads and writes go straight to the field without any check.
        /// </summary>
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

    /// <summary>
    /// Also derives from DRDataTransferOutErrors, so the inherited members come first, followed by
    /// the timestamp, identifiers, times, totals, instructions and the Orders list.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutLoadingListStatus : DRDataTransferOutErrors {
        
        /// <summary>
        /// Written with the same MinValue default and Kind-based offset rules as the pallet status
        /// timestamp.
        /// </summary>
        private System.DateTime timeStampField;
        
        private ushort transactionField;
        
        /// <summary>
        /// The list ID is limited to 65535 while InternalID can take the full 64-bit range. The two
        /// are separate keys and neither is derived from the other.
        /// </summary>
        private ushort loadingListIDField;
        
        private ulong internalIDField;
        
        /// <summary>
        /// ScheduleTime and ShipTime are not compared, so a ship time earlier than the schedule
        /// time is stored and sent as given.
        /// </summary>
        private System.DateTime scheduleTimeField;
        
        private System.DateTime shipTimeField;
        
        /// <summary>
        /// Stored rather than summed from each order's TravelTime. Changing an order leaves this
        /// total as it was, and a sum such as 40000 + 30000 = 70000 would not fit into a ushort.
        /// </summary>
        private ushort totalTravelTimeField;
        
        /// <summary>
        /// Like the travel time, it is held as given and not computed from the per-order Distance
        /// values.
        /// </summary>
        private ushort totalDistanceField;
        
        /// <summary>
        /// Free text. XmlSerializer escapes characters such as &lt; and &amp;, so they arrive
        /// intact, but a null value omits the element.
        /// </summary>
        private string instructionsField;
        
        /// <summary>
        /// The wrapper element is named Orders and each item is named LoadingListOrder. Null items
        /// are skipped because IsNullable is false.
        /// </summary>
        private DRDataTransferOutLoadingListStatusLoadingListOrder[] ordersField;
        
        public System.DateTime TimeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
        
        public ushort Transaction {
            get {
                return this.transactionField;
            }
            set {
                this.transactionField = value;
            }
        }
        
        public ushort LoadingListID {
            get {
                return this.loadingListIDField;
            }
            set {
                this.loadingListIDField = value;
            }
        }
        
        public ulong InternalID {
            get {
                return this.internalIDField;
            }
            set {
                this.internalIDField = value;
            }
        }
        
        public System.DateTime ScheduleTime {
            get {
                return this.scheduleTimeField;
            }
            set {
                this.scheduleTimeField = value;
            }
        }
        
        public System.DateTime ShipTime {
            get {
                return this.shipTimeField;
            }
            set {
                this.shipTimeField = value;
            }
        }
        
        public ushort TotalTravelTime {
            get {
                return this.totalTravelTimeField;
            }
            set {
                this.totalTravelTimeField = value;
            }
        }
        
        public ushort TotalDistance {
            get {
                return this.totalDistanceField;
            }
            set {
                this.totalDistanceField = value;
            }
        }
        
        public string Instructions {
            get {
                return this.instructionsField;
            }
            set {
                this.instructionsField = value;
            }
        }
        
        /// <summary>
        /// The item name differs from the element type's class name, so readers must match
        /// LoadingListOrder, not the class name.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("LoadingListOrder", IsNullable=false)]
        public DRDataTransferOutLoadingListStatusLoadingListOrder[] Orders {
            get {
                return this.ordersField;
            }
            set {
                // The array reference is kept as passed in, so the caller and this object share
                // it.
                this.ordersField = value;
            }
        }
    }

    /// <summary>
    /// One order on a loading list. It carries quantities, physical measures and travel data, plus
    /// the pallets assigned to it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutLoadingListStatusLoadingListOrder {
        
        private string orderNumberField;
        
        private string partNumberField;
        
        /// <summary>
        /// Quantity and Area are unsigned 64-bit integers, so fractional areas cannot be expressed
        /// here. Volume and Weight below are doubles.
        /// </summary>
        private ulong quantityField;
        
        private ulong areaField;
        
        /// <summary>
        /// Doubles are written in culture-invariant form, so 12.5 always appears as "12.5" with a
        /// dot regardless of machine locale. NaN and infinity are written as "NaN" and "INF".
        /// </summary>
        private double volumeField;
        
        private double weightField;
        
        /// <summary>
        /// Not derived from the Pallets array. An order can claim 5 pallets while listing 3, and
        /// nothing here reconciles the two counts.
        /// </summary>
        private ushort numPalletsField;
        
        /// <summary>
        /// Orders are serialized in array order, not sorted by this value. Any ordering by
        /// TravelSequence has to be done before assignment.
        /// </summary>
        private ushort travelSequenceField;
        
        /// <summary>
        /// Per-order travel time and distance are limited to 65535 each and feed no total on the
        /// parent list.
        /// </summary>
        private ushort travelTimeField;
        
        private ushort distanceField;
        
        /// <summary>
        /// The wrapper element is named Pallets and each item is named LoadingListPallet. A null
        /// array leaves the wrapper out.
        /// </summary>
        private DRDataTransferOutLoadingListStatusLoadingListOrderLoadingListPallet[] palletsField;
        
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
        
        public ulong Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        public ulong Area {
            get {
                return this.areaField;
            }
            set {
                this.areaField = value;
            }
        }
        
        public double Volume {
            get {
                return this.volumeField;
            }
            set {
                this.volumeField = value;
            }
        }
        
        public double Weight {
            get {
                return this.weightField;
            }
            set {
                this.weightField = value;
            }
        }
        
        public ushort NumPallets {
            get {
                return this.numPalletsField;
            }
            set {
                this.numPalletsField = value;
            }
        }
        
        public ushort TravelSequence {
            get {
                return this.travelSequenceField;
            }
            set {
                this.travelSequenceField = value;
            }
        }
        
        public ushort TravelTime {
            get {
                return this.travelTimeField;
            }
            set {
                this.travelTimeField = value;
            }
        }
        
        public ushort Distance {
            get {
                return this.distanceField;
            }
            set {
                this.distanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("LoadingListPallet", IsNullable=false)]
        public DRDataTransferOutLoadingListStatusLoadingListOrderLoadingListPallet[] Pallets {
            get {
                return this.palletsField;
            }
            set {
                // Stores the caller's array reference without copying it.
                this.palletsField = value;
            }
        }
    }

    /// <summary>
    /// One pallet on a loading list order. Its four members match the pallet status members of the
    /// same names in both type and element name.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutLoadingListStatusLoadingListOrderLoadingListPallet {
        
        /// <summary>
        /// Counter and number are independent, as on the pallet status, so both must be filled when
        /// both are wanted.
        /// </summary>
        private ulong sSCCCounterField;
        
        private string sSCCNumberField;
        
        private ulong palletNumberField;
        
        /// <summary>
        /// Unsigned 64-bit, so it matches Quantity on the pallet status and copies across without
        /// conversion.
        /// </summary>
        private ulong quantityField;
        
        public ulong SSCCCounter {
            get {
                return this.sSCCCounterField;
            }
            set {
                this.sSCCCounterField = value;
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
        
        public ulong PalletNumber {
            get {
                return this.palletNumberField;
            }
            set {
                this.palletNumberField = value;
            }
        }
        
        public ulong Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
    }

    /// <summary>
    /// Unlike the pallet and loading list messages, this does not derive from
    /// DRDataTransferOutErrors, so no inherited members come before its own elements.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutShiftStatus {
        
        private System.DateTime timeStampField;
        
        private ushort transactionField;
        
        /// <summary>
        /// The machine code is stored once here for the whole shift message. The downtime and
        /// personnel records carry no machine code of their own.
        /// </summary>
        private string machineCodeField;
        
        /// <summary>
        /// A single nested object. If it is null, the ShiftData element is left out and the message
        /// carries only the header and lists.
        /// </summary>
        private DRDataTransferOutShiftStatusShiftData shiftDataField;
        
        /// <summary>
        /// Written as a Downtimes wrapper with one Downtime child per record.
        /// </summary>
        private DRDataTransferOutShiftStatusDowntime[] downtimesField;
        
        /// <summary>
        /// The wrapper takes the property name PersonnelRecords, but each item is written as
        /// Personnel, so the two names differ in the XML.
        /// </summary>
        private DRDataTransferOutShiftStatusPersonnel[] personnelRecordsField;
        
        public System.DateTime TimeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
        
        public ushort Transaction {
            get {
                return this.transactionField;
            }
            set {
                this.transactionField = value;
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
        
        public DRDataTransferOutShiftStatusShiftData ShiftData {
            get {
                return this.shiftDataField;
            }
            set {
                this.shiftDataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Downtime", IsNullable=false)]
        public DRDataTransferOutShiftStatusDowntime[] Downtimes {
            get {
                return this.downtimesField;
            }
            set {
                this.downtimesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Personnel", IsNullable=false)]
        public DRDataTransferOutShiftStatusPersonnel[] PersonnelRecords {
            // Returns the stored array itself, so a caller that changes it also changes what will
            // be serialized.
            get {
                return this.personnelRecordsField;
            }
            set {
                this.personnelRecordsField = value;
            }
        }
    }

    /// <summary>
    /// Shift header data nested under ShiftData: the event number, date, code, time span, leader
    /// and two staffing counts.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutShiftStatusShiftData {
        
        /// <summary>
        /// The 64-bit event number is independent of the event numbers on downtime and personnel
        /// records, and nothing links or checks them.
        /// </summary>
        private ulong eventIDField;
        
        /// <summary>
        /// No XmlElement DataType is given, so this is written as a full dateTime including the
        /// time of day, not as a bare date.
        /// </summary>
        private System.DateTime shiftDateField;
        
        private string shiftCodeField;
        
        /// <summary>
        /// StartTime and EndTime are not compared, so an end before the start is stored and sent
        /// unchanged.
        /// </summary>
        private System.DateTime startTimeField;
        
        private System.DateTime endTimeField;
        
        /// <summary>
        /// The leader code and leader text are separate strings. Either may be null, and a null one
        /// drops its element.
        /// </summary>
        private string shiftLeaderCodeField;
        
        private string shiftLeaderField;
        
        /// <summary>
        /// Setup and run head counts are each limited to 65535, and neither is derived from the
        /// PersonnelRecords array.
        /// </summary>
        private ushort numPersSetupField;
        
        private ushort numPersRunField;
        
        public ulong EventID {
            get {
                return this.eventIDField;
            }
            set {
                this.eventIDField = value;
            }
        }
        
        public System.DateTime ShiftDate {
            get {
                return this.shiftDateField;
            }
            set {
                this.shiftDateField = value;
            }
        }
        
        public string ShiftCode {
            get {
                return this.shiftCodeField;
            }
            set {
                this.shiftCodeField = value;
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
        
        public string ShiftLeaderCode {
            get {
                return this.shiftLeaderCodeField;
            }
            set {
                this.shiftLeaderCodeField = value;
            }
        }
        
        public string ShiftLeader {
            get {
                return this.shiftLeaderField;
            }
            set {
                this.shiftLeaderField = value;
            }
        }
        
        public ushort NumPersSetup {
            get {
                return this.numPersSetupField;
            }
            set {
                this.numPersSetupField = value;
            }
        }
        
        public ushort NumPersRun {
            get {
                return this.numPersRunField;
            }
            set {
                this.numPersRunField = value;
            }
        }
    }

    /// <summary>
    /// One downtime record in the shift message, with its own event number, time span, group and
    /// code details, and a comment.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutShiftStatusDowntime {
        
        private ulong eventIDField;
        
        /// <summary>
        /// As with the shift times, start and end are not ordered or validated. Both default to
        /// DateTime.MinValue and are always written.
        /// </summary>
        private System.DateTime startTimeField;
        
        private System.DateTime endTimeField;
        
        /// <summary>
        /// The only unsigned 32-bit member in the shift classes, holding 0 to 4294967295. A
        /// negative incoming value fails deserialization.
        /// </summary>
        private uint downtimeGroupTypeField;
        
        /// <summary>
        /// The group code and group name are separate strings, as are the downtime code and name
        /// below. Nothing looks one up from the other.
        /// </summary>
        private string downtimeGroupCodeField;
        
        private string downtimeGroupNameField;
        
        private string downtimeCodeField;
        
        private string downtimeNameField;
        
        /// <summary>
        /// Free text that is escaped on output, so characters such as &amp; or &lt; survive the
        /// round trip. A null comment omits the element.
        /// </summary>
        private string commentField;
        
        public ulong EventID {
            get {
                return this.eventIDField;
            }
            set {
                this.eventIDField = value;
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
        
        public uint DowntimeGroupType {
            get {
                return this.downtimeGroupTypeField;
            }
            set {
                this.downtimeGroupTypeField = value;
            }
        }
        
        public string DowntimeGroupCode {
            get {
                return this.downtimeGroupCodeField;
            }
            set {
                this.downtimeGroupCodeField = value;
            }
        }
        
        public string DowntimeGroupName {
            get {
                return this.downtimeGroupNameField;
            }
            set {
                this.downtimeGroupNameField = value;
            }
        }
        
        public string DowntimeCode {
            get {
                return this.downtimeCodeField;
            }
            set {
                this.downtimeCodeField = value;
            }
        }
        
        public string DowntimeName {
            get {
                return this.downtimeNameField;
            }
            set {
                this.downtimeNameField = value;
            }
        }
        
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
    }

    /// <summary>
    /// One personnel record in the shift message, holding an event number, a time span, a code and
    /// a name, each as its own element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutShiftStatusPersonnel {
        
        private ulong eventIDField;
        
        /// <summary>
        /// A record's times are not checked against the shift's StartTime and EndTime, so a record
        /// can fall outside the shift.
        /// </summary>
        private System.DateTime startTimeField;
        
        private System.DateTime endTimeField;
        
        /// <summary>
        /// Code and name are independent strings, and a null in either simply omits that element.
        /// </summary>
        private string personnelCodeField;
        
        private string personnelNameField;
        
        public ulong EventID {
            get {
                return this.eventIDField;
            }
            set {
                this.eventIDField = value;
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
        
        public string PersonnelCode {
            get {
                return this.personnelCodeField;
            }
            set {
                this.personnelCodeField = value;
            }
        }
        
        public string PersonnelName {
            get {
                return this.personnelNameField;
            }
            set {
                this.personnelNameField = value;
            }
        }
    }

    /// <summary>
    /// A root request message that does not derive from DRDataTransferOutErrors. It bundles a user
    /// name, counts, three nested objects and two arrays.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutExternalLabelPrintRequest {
        
        /// <summary>
        /// This SSCC number is separate from PalletStatus.SSCCNumber. Setting one does not set the
        /// other, so both must be filled when both are expected.
        /// </summary>
        private string sSCCNumberField;

        private string userLogonNameField;

        /// <summary>
        /// Unsigned 32-bit, unlike the 64-bit Quantity on the pallet status. Copying a quantity
        /// above 4294967295 into it needs an explicit cast that truncates.
        /// </summary>
        private uint quantityThisProgramField;
        
        /// <summary>
        /// Not derived from the Machines or ChildOrders arrays. It is sent exactly as set.
        /// </summary>
        private uint numberOfPalletsField;

        /// <summary>
        /// Each nested object is left out when null, so a request can carry any mix of the three
        /// sections.
        /// </summary>
        private DRDataTransferOutExternalLabelPrintRequestPalletStatus palletStatusField;

        private DRDataTransferOutExternalLabelPrintRequestPalletizationData palletizationDataField;

        private DRDataTransferOutExternalLabelPrintRequestCorrugatorData corrugatorDataField;

        /// <summary>
        /// Items are named Machine inside a Machines wrapper. Null entries are skipped because
        /// IsNullable is false.
        /// </summary>
        private DRDataTransferOutExternalLabelPrintRequestMachine[] machinesField;

        /// <summary>
        /// The wrapper is named ChildOrders and each item is named Order.
        /// </summary>
        private DRDataTransferOutExternalLabelPrintRequestOrder[] childOrdersField;
        
        public string SSCCNumber {
            get {
                return this.sSCCNumberField;
            }
            set {
                this.sSCCNumberField = value;
            }
        }
        
        public string UserLogonName {
            get {
                return this.userLogonNameField;
            }
            set {
                this.userLogonNameField = value;
            }
        }
        
        public uint QuantityThisProgram {
            get {
                return this.quantityThisProgramField;
            }
            set {
                this.quantityThisProgramField = value;
            }
        }
        
        public uint NumberOfPallets {
            get {
                return this.numberOfPalletsField;
            }
            set {
                this.numberOfPalletsField = value;
            }
        }

        public DRDataTransferOutExternalLabelPrintRequestPalletStatus PalletStatus {
            get {
                return this.palletStatusField;
            }
            set {
                this.palletStatusField = value;
            }
        }
        
        public DRDataTransferOutExternalLabelPrintRequestPalletizationData PalletizationData {
            get {
                return this.palletizationDataField;
            }
            set {
                this.palletizationDataField = value;
            }
        }
        
        public DRDataTransferOutExternalLabelPrintRequestCorrugatorData CorrugatorData {
            get {
                return this.corrugatorDataField;
            }
            set {
                this.corrugatorDataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Machine", IsNullable=false)]
        public DRDataTransferOutExternalLabelPrintRequestMachine[] Machines {
            get {
                return this.machinesField;
            }
            set {
                this.machinesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Order", IsNullable=false)]
        public DRDataTransferOutExternalLabelPrintRequestOrder[] ChildOrders {
            get {
                return this.childOrdersField;
            }
            set {
                // Keeps the caller's array reference, so later edits to that array change this
                // request too.
                this.childOrdersField = value;
            }
        }
    }

    /// <summary>
    /// Has the same members, types and order as DRDataTransferOutPalletStatus, except that it has
    /// no quarantine group, code or name and no DRDataTransferOutErrors base. The two types are
    /// unrelated, so data must be copied member by member, and a member added to one does not
    /// appear in the other.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutExternalLabelPrintRequestPalletStatus {

        /// <summary>
        /// Has the same MinValue default and Kind-dependent offset as the other timestamps.
        /// </summary>
        private System.DateTime timeStampField;

        private ushort transactionField;

        private string orderNumberField;

        private string partNumberField;

        private string articleNumberField;

        private ushort sheetWidthField;

        private ushort sheetLengthField;

        private ulong runIDField;

        private ushort programNumberField;

        private ushort runNumberField;

        private string corrRunIDField;

        private string machineCodeField;

        private string productionMachineCodeField;

        private ushort sequenceField;

        /// <summary>
        /// Signed, like M3_Sequence on the pallet status. Values above 32767 cannot be stored here.
        /// </summary>
        private short m3_SequenceField;

        private ushort routeNumberField;

        private ushort statusField;
        
        /// <summary>
        /// Signed, so negative location statuses can be sent, matching the pallet status type.
        /// </summary>
        private short locationStatusField;

        private string locationCodeField;

        private bool inQuarantineField;
        
        private bool isInStockField;
        
        /// <summary>
        /// Unsigned 64-bit, matching the pallet status counter, so it copies across without
        /// conversion.
        /// </summary>
        private ulong sSCCCounterField;
        
        private string sSCCNumberField;

        private ulong palletNumberField;

        private ulong quantityField;

        /// <summary>
        /// Signed so that a negative difference can be carried, and set independently of Quantity.
        /// </summary>
        private long quantityDiffField;

        private ulong expectedNumPalletsField;

        private System.DateTime productionTimeField;
        
        /// <summary>
        /// Uses its own NextMachine type rather than the pallet status one. Objects of the two
        /// types cannot be assigned to each other even though their members match.
        /// </summary>
        private DRDataTransferOutExternalLabelPrintRequestPalletStatusNextMachine nextMachineField;

        /// <summary>
        /// Not kept in step with NextMachine.IsLast or with the flags in MachineList entries.
        /// </summary>
        private bool isLastMachineField;
        
        private string nextMachineCodeField;

        private string nextProductionMachineCodeField;
        
        /// <summary>
        /// Items are written as Machine, the same item name used by the request's own Machines
        /// array. The two are told apart only by their wrapper elements.
        /// </summary>
        private DRDataTransferOutExternalLabelPrintRequestPalletStatusMachine[] machineListField;
        
        public System.DateTime TimeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
        
        public ushort Transaction {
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
        
        public string ArticleNumber {
            get {
                return this.articleNumberField;
            }
            set {
                this.articleNumberField = value;
            }
        }
        
        public ushort SheetWidth {
            get {
                return this.sheetWidthField;
            }
            set {
                this.sheetWidthField = value;
            }
        }
        
        public ushort SheetLength {
            get {
                return this.sheetLengthField;
            }
            set {
                this.sheetLengthField = value;
            }
        }
        
        public ulong RunID {
            get {
                return this.runIDField;
            }
            set {
                this.runIDField = value;
            }
        }
        
        public ushort ProgramNumber {
            get {
                return this.programNumberField;
            }
            set {
                this.programNumberField = value;
            }
        }
        
        public ushort RunNumber {
            get {
                return this.runNumberField;
            }
            set {
                this.runNumberField = value;
            }
        }
        
        public string CorrRunID {
            get {
                return this.corrRunIDField;
            }
            set {
                this.corrRunIDField = value;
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
        
        public ushort Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public short LocationStatus {
            get {
                return this.locationStatusField;
            }
            set {
                this.locationStatusField = value;
            }
        }
        
        public string LocationCode {
            get {
                return this.locationCodeField;
            }
            set {
                this.locationCodeField = value;
            }
        }
        
        public bool InQuarantine {
            get {
                return this.inQuarantineField;
            }
            set {
                this.inQuarantineField = value;
            }
        }
        
        public bool IsInStock {
            get {
                return this.isInStockField;
            }
            set {
                this.isInStockField = value;
            }
        }
        
        public ulong SSCCCounter {
            get {
                return this.sSCCCounterField;
            }
            set {
                this.sSCCCounterField = value;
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
        
        public ulong PalletNumber {
            get {
                return this.palletNumberField;
            }
            set {
                this.palletNumberField = value;
            }
        }
        
        public ulong Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        public long QuantityDiff {
            get {
                return this.quantityDiffField;
            }
            set {
                this.quantityDiffField = value;
            }
        }
        
        public ulong ExpectedNumPallets {
            get {
                return this.expectedNumPalletsField;
            }
            set {
                this.expectedNumPalletsField = value;
            }
        }
        
        public System.DateTime ProductionTime {
            get {
                return this.productionTimeField;
            }
            set {
                this.productionTimeField = value;
            }
        }
        
        public DRDataTransferOutExternalLabelPrintRequestPalletStatusNextMachine NextMachine {
            get {
                return this.nextMachineField;
            }
            set {
                this.nextMachineField = value;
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
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Machine", IsNullable=false)]
        public DRDataTransferOutExternalLabelPrintRequestPalletStatusMachine[] MachineList {
            get {
                return this.machineListField;
            }
            set {
                // Stores the array reference as given.
                this.machineListField = value;
            }
        }
    }

    /// <summary>
    /// Written as attributes only, like the pallet status NextMachine. A null Code or
    /// ProductionCode omits that attribute, while IsLast is always present.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutExternalLabelPrintRequestPalletStatusNextMachine {
        
        private string codeField;
        
        private string productionCodeField;
        
        /// <summary>
        /// Starts false, so an unset value serializes as IsLast="false".
        /// </summary>
        private bool isLastField;
        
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
    /// An entry in the label print pallet status MachineList. Its five members match
    /// DRDataTransferOutPalletStatusMachine in type and order but belong to a separate class, so
    /// entries must be copied member by member.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutExternalLabelPrintRequestPalletStatusMachine {
        
        private string machineCodeField;
        
        private ushort sequenceField;
        
        private ushort routeNumberField;
        
        /// <summary>
        /// Each entry keeps its own flag, and nothing checks how many entries have it set.
        /// </summary>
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
