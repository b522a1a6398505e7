namespace CyroNor.VelbeNor.Out.Classes {
    using System.Xml.Serialization;
    
    
    #region Production
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutOrderStatusProductionData {
        
        private ulong eventIDField;
        
        private ushort transactionField;
        
        private bool isConfirmedField;
        
        private System.DateTime startSetupTimeField;
        
        private System.DateTime startRunTimeField;

        private System.DateTime endTimeField;

        // Overall
        private ulong goodQuantityField;
        
        private ulong goodQuantityDayChangeField;
        
        private ulong setupWasteQuantityField;

        private long runWasteQuantityField;

        private long wasteBeforeQuantityField;

        private ulong fromStockQuantityField;
        
        private ulong toStockQuantityField;
        
        private double setupWasteAreaField;

        private double runWasteAreaField;

        private double wasteBeforeAreaField;

        private double fromStockAreaField;
        
        private double toStockAreaField;
        
        private double setupWasteWeightField;

        private double runWasteWeightField;

        private double wasteBeforeWeightField;

        private double fromStockWeightField;
        
        private double toStockWeightField;

        // All parts
        private ulong goodQuantityAllPartsField;
        
        private ulong setupWasteQuantityAllPartsField;

        private long runWasteQuantityAllPartsField;

        private long wasteBeforeQuantityAllPartsField;

        private ulong fromStockQuantityAllPartsField;
        
        private ulong toStockQuantityAllPartsField;
        
        private double setupWasteAreaAllPartsField;

        private double runWasteAreaAllPartsField;

        private double wasteBeforeAreaAllPartsField;

        private double fromStockAreaAllPartsField;
        
        private double toStockAreaAllPartsField;
        
        private double setupWasteWeightAllPartsField;

        private double runWasteWeightAllPartsField;

        private double wasteBeforeWeightAllPartsField;

        private double fromStockWeightAllPartsField;
        
        private double toStockWeightAllPartsField;

        private uint setupTimeField;

        private uint runTimeField;
        
        private uint netSetupTimeField;
        
        private uint netRunTimeField;

        private uint setupTimeAllPartsField;

        private uint runTimeAllPartsField;

        private uint netSetupTimeAllPartsField;

        private uint netRunTimeAllPartsField;
        
        private double numberOutField;

        private double m0DivisorField;

        private double mXDivisorField;

        private DRDataTransferOutOrderStatusProductionDataShiftData shiftDataField;

        private DRDataTransferOutOrderStatusProductionDataDowntime[] downtimesField;
        
        private DRDataTransferOutOrderStatusProductionDataWasteReason[] wasteReasonsField;
        
        private DRDataTransferOutOrderStatusProductionDataPallet[] palletsField;
        
        private DRDataTransferOutOrderStatusProductionDataCombination[] combinationsField;
        
        private DRDataTransferOutOrderStatusProductionDataPersonnel[] personnelRecordsField;
        
        /// <remarks/>
        public ulong EventID {
            get {
                return this.eventIDField;
            }
            set {
                this.eventIDField = value;
            }
        }
        
        /// <remarks/>
        public ushort Transaction {
            get {
                return this.transactionField;
            }
            set {
                this.transactionField = value;
            }
        }
        
        /// <remarks/>
        public bool IsConfirmed {
            get {
                return this.isConfirmedField;
            }
            set {
                this.isConfirmedField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime StartSetupTime {
            get {
                return this.startSetupTimeField;
            }
            set {
                this.startSetupTimeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime StartRunTime {
            get {
                return this.startRunTimeField;
            }
            set {
                this.startRunTimeField = value;
            }
        }

        /// <remarks/>
        public System.DateTime EndTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
            }
        }

        /// <remarks/>
        public ulong GoodQuantity {
            get {
                return this.goodQuantityField;
            }
            set {
                this.goodQuantityField = value;
            }
        }
        
        /// <remarks/>
        public ulong GoodQuantityDayChange {
            get {
                return this.goodQuantityDayChangeField;
            }
            set {
                this.goodQuantityDayChangeField = value;
            }
        }
        
        /// <remarks/>
        public ulong SetupWasteQuantity {
            get {
                return this.setupWasteQuantityField;
            }
            set {
                this.setupWasteQuantityField = value;
            }
        }

        /// <remarks/>
        public long RunWasteQuantity {
            get {
                return this.runWasteQuantityField;
            }
            set {
                this.runWasteQuantityField = value;
            }
        }

        /// <remarks/>
        public long WasteBeforeQuantity {
            get {
                return this.wasteBeforeQuantityField;
            }
            set {
                this.wasteBeforeQuantityField = value;
            }
        }

        /// <remarks/>
        public ulong FromStockQuantity {
            get {
                return this.fromStockQuantityField;
            }
            set {
                this.fromStockQuantityField = value;
            }
        }
        
        /// <remarks/>
        public ulong ToStockQuantity {
            get {
                return this.toStockQuantityField;
            }
            set {
                this.toStockQuantityField = value;
            }
        }
        
        /// <remarks/>
        public double SetupWasteArea {
            get {
                return this.setupWasteAreaField;
            }
            set {
                this.setupWasteAreaField = value;
            }
        }

        /// <remarks/>
        public double RunWasteArea {
            get {
                return this.runWasteAreaField;
            }
            set {
                this.runWasteAreaField = value;
            }
        }

        /// <remarks/>
        public double WasteBeforeArea {
            get {
                return this.wasteBeforeAreaField;
            }
            set {
                this.wasteBeforeAreaField = value;
            }
        }

        /// <remarks/>
        public double FromStockArea {
            get {
                return this.fromStockAreaField;
            }
            set {
                this.fromStockAreaField = value;
            }
        }
        
        /// <remarks/>
        public double ToStockArea {
            get {
                return this.toStockAreaField;
            }
            set {
                this.toStockAreaField = value;
            }
        }
        
        /// <remarks/>
        public double SetupWasteWeight {
            get {
                return this.setupWasteWeightField;
            }
            set {
                this.setupWasteWeightField = value;
            }
        }

        /// <remarks/>
        public double RunWasteWeight {
            get {
                return this.runWasteWeightField;
            }
            set {
                this.runWasteWeightField = value;
            }
        }

        /// <remarks/>
        public double WasteBeforeWeight {
            get {
                return this.wasteBeforeWeightField;
            }
            set {
                this.wasteBeforeWeightField = value;
            }
        }

        /// <remarks/>
        public double FromStockWeight {
            get {
                return this.fromStockWeightField;
            }
            set {
                this.fromStockWeightField = value;
            }
        }
        
        /// <remarks/>
        public double ToStockWeight {
            get {
                return this.toStockWeightField;
            }
            set {
                this.toStockWeightField = value;
            }
        }

        /// <remarks/>
        public ulong GoodQuantityAllParts {
            get {
                return this.goodQuantityAllPartsField;
            }
            set {
                this.goodQuantityAllPartsField = value;
            }
        }

        public ulong SetupWasteQuantityAllParts {
            get {
                return this.setupWasteQuantityAllPartsField;
            }
            set {
                this.setupWasteQuantityAllPartsField = value;
            }
        }

        /// <remarks/>
        public long RunWasteQuantityAllParts {
            get {
                return this.runWasteQuantityAllPartsField;
            }
            set {
                this.runWasteQuantityAllPartsField = value;
            }
        }

        /// <remarks/>
        public long WasteBeforeQuantityAllParts {
            get {
                return this.wasteBeforeQuantityAllPartsField;
            }
            set {
                this.wasteBeforeQuantityAllPartsField = value;
            }
        }

        /// <remarks/>
        public ulong FromStockQuantityAllParts {
            get {
                return this.fromStockQuantityAllPartsField;
            }
            set {
                this.fromStockQuantityAllPartsField = value;
            }
        }

        /// <remarks/>
        public ulong ToStockQuantityAllParts {
            get {
                return this.toStockQuantityAllPartsField;
            }
            set {
                this.toStockQuantityAllPartsField = value;
            }
        }

        /// <remarks/>
        public double SetupWasteAreaAllParts {
            get {
                return this.setupWasteAreaAllPartsField;
            }
            set {
                this.setupWasteAreaAllPartsField = value;
            }
        }

        /// <remarks/>
        public double RunWasteAreaAllParts {
            get {
                return this.runWasteAreaAllPartsField;
            }
            set {
                this.runWasteAreaAllPartsField = value;
            }
        }

        /// <remarks/>
        public double WasteBeforeAreaAllParts {
            get {
                return this.wasteBeforeAreaAllPartsField;
            }
            set {
                this.wasteBeforeAreaAllPartsField = value;
            }
        }

        /// <remarks/>
        public double FromStockAreaAllParts {
            get {
                return this.fromStockAreaAllPartsField;
            }
            set {
                this.fromStockAreaAllPartsField = value;
            }
        }

        /// <remarks/>
        public double ToStockAreaAllParts {
            get {
                return this.toStockAreaAllPartsField;
            }
            set {
                this.toStockAreaAllPartsField = value;
            }
        }

        /// <remarks/>
        public double SetupWasteWeightAllParts {
            get {
                return this.setupWasteWeightAllPartsField;
            }
            set {
                this.setupWasteWeightAllPartsField = value;
            }
        }

        /// <remarks/>
        public double RunWasteWeightAllParts {
            get {
                return this.runWasteWeightAllPartsField;
            }
            set {
                this.runWasteWeightAllPartsField = value;
            }
        }

        /// <remarks/>
        public double WasteBeforeWeightAllParts {
            get {
                return this.wasteBeforeWeightAllPartsField;
            }
            set {
                this.wasteBeforeWeightAllPartsField = value;
            }
        }

        /// <remarks/>
        public double FromStockWeightAllParts {
            get {
                return this.fromStockWeightAllPartsField;
            }
            set {
                this.fromStockWeightAllPartsField = value;
            }
        }

        /// <remarks/>
        public double ToStockWeightAllParts {
            get {
                return this.toStockWeightAllPartsField;
            }
            set {
                this.toStockWeightAllPartsField = value;
            }
        }

        /// <remarks/>
        public uint SetupTime {
            get {
                return this.setupTimeField;
            }
            set {
                this.setupTimeField = value;
            }
        }

        /// <remarks/>
        public uint RunTime {
            get {
                return this.runTimeField;
            }
            set {
                this.runTimeField = value;
            }
        }
        
        /// <remarks/>
        public uint NetSetupTime {
            get {
                return this.netSetupTimeField;
            }
            set {
                this.netSetupTimeField = value;
            }
        }
        
        /// <remarks/>
        public uint NetRunTime {
            get {
                return this.netRunTimeField;
            }
            set {
                this.netRunTimeField = value;
            }
        }

        /// <remarks/>
        public uint SetupTimeAllParts {
            get {
                return this.setupTimeAllPartsField;
            }
            set {
                this.setupTimeAllPartsField = value;
            }
        }

        /// <remarks/>
        public uint RunTimeAllParts {
            get {
                return this.runTimeAllPartsField;
            }
            set {
                this.runTimeAllPartsField = value;
            }
        }

        /// <remarks/>
        public uint NetSetupTimeAllParts {
            get {
                return this.netSetupTimeAllPartsField;
            }
            set {
                this.netSetupTimeAllPartsField = value;
            }
        }

        /// <remarks/>
        public uint NetRunTimeAllParts {
            get {
                return this.netRunTimeAllPartsField;
            }
            set {
                this.netRunTimeAllPartsField = value;
            }
        }

        /// <remarks/>
        public double NumberOut {
            get {
                return this.numberOutField;
            }
            set {
                this.numberOutField = value;
            }
        }

        /// <remarks/>
        public double M0Divisor {
            get {
                return this.m0DivisorField;
            }
            set {
                this.m0DivisorField = value;
            }
        }

        /// <remarks/>
        public double MXDivisor {
            get {
                return this.mXDivisorField;
            }
            set {
                this.mXDivisorField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferOutOrderStatusProductionDataShiftData ShiftData {
            get {
                return this.shiftDataField;
            }
            set {
                this.shiftDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Downtime", IsNullable=false)]
        public DRDataTransferOutOrderStatusProductionDataDowntime[] Downtimes {
            get {
                return this.downtimesField;
            }
            set {
                this.downtimesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("WasteReason", IsNullable=false)]
        public DRDataTransferOutOrderStatusProductionDataWasteReason[] WasteReasons {
            get {
                return this.wasteReasonsField;
            }
            set {
                this.wasteReasonsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Pallet", IsNullable=false)]
        public DRDataTransferOutOrderStatusProductionDataPallet[] Pallets {
            get {
                return this.palletsField;
            }
            set {
                this.palletsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Combination", IsNullable=false)]
        public DRDataTransferOutOrderStatusProductionDataCombination[] Combinations {
            get {
                return this.combinationsField;
            }
            set {
                this.combinationsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Personnel", IsNullable=false)]
        public DRDataTransferOutOrderStatusProductionDataPersonnel[] PersonnelRecords {
            get {
                return this.personnelRecordsField;
            }
            set {
                this.personnelRecordsField = value;
            }
        }
    }
    #endregion

    #region ShiftData
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutOrderStatusProductionDataShiftData {
        
        private ulong eventIDField;
        
        private System.DateTime shiftDateField;
        
        private string shiftCodeField;
        
        private System.DateTime startTimeField;
        
        private System.DateTime endTimeField;
        
        private string shiftLeaderCodeField;
        
        private string shiftLeaderField;
        
        private ushort numPersSetupField;
        
        private ushort numPersRunField;
        
        /// <remarks/>
        public ulong EventID {
            get {
                return this.eventIDField;
            }
            set {
                this.eventIDField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime ShiftDate {
            get {
                return this.shiftDateField;
            }
            set {
                this.shiftDateField = value;
            }
        }
        
        /// <remarks/>
        public string ShiftCode {
            get {
                return this.shiftCodeField;
            }
            set {
                this.shiftCodeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime StartTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime EndTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
            }
        }
        
        /// <remarks/>
        public string ShiftLeaderCode {
            get {
                return this.shiftLeaderCodeField;
            }
            set {
                this.shiftLeaderCodeField = value;
            }
        }
        
        /// <remarks/>
        public string ShiftLeader {
            get {
                return this.shiftLeaderField;
            }
            set {
                this.shiftLeaderField = value;
            }
        }
        
        /// <remarks/>
        public ushort NumPersSetup {
            get {
                return this.numPersSetupField;
            }
            set {
                this.numPersSetupField = value;
            }
        }
        
        /// <remarks/>
        public ushort NumPersRun {
            get {
                return this.numPersRunField;
            }
            set {
                this.numPersRunField = value;
            }
        }
    }
    #endregion

    #region Downtime
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutOrderStatusProductionDataDowntime {
        
        private ulong eventIDField;
        
        private System.DateTime startTimeField;
        
        private System.DateTime endTimeField;
        
        private uint downtimeGroupTypeField;
        
        private string downtimeGroupCodeField;
        
        private string downtimeGroupNameField;
        
        private string downtimeCodeField;
        
        private string downtimeNameField;
        
        private string commentField;
        
        /// <remarks/>
        public ulong EventID {
            get {
                return this.eventIDField;
            }
            set {
                this.eventIDField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime StartTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime EndTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
            }
        }
        
        /// <remarks/>
        public uint DowntimeGroupType {
            get {
                return this.downtimeGroupTypeField;
            }
            set {
                this.downtimeGroupTypeField = value;
            }
        }
        
        /// <remarks/>
        public string DowntimeGroupCode {
            get {
                return this.downtimeGroupCodeField;
            }
            set {
                this.downtimeGroupCodeField = value;
            }
        }
        
        /// <remarks/>
        public string DowntimeGroupName {
            get {
                return this.downtimeGroupNameField;
            }
            set {
                this.downtimeGroupNameField = value;
            }
        }
        
        /// <remarks/>
        public string DowntimeCode {
            get {
                return this.downtimeCodeField;
            }
            set {
                this.downtimeCodeField = value;
            }
        }
        
        /// <remarks/>
        public string DowntimeName {
            get {
                return this.downtimeNameField;
            }
            set {
                this.downtimeNameField = value;
            }
        }
        
        /// <remarks/>
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
    }
    #endregion

    #region WasteReason
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutOrderStatusProductionDataWasteReason {
        
        private ushort typeField;
        
        private string reasonField;
        
        private int quantityField;
        
        /// <remarks/>
        public ushort Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        /// <remarks/>
        public string Reason {
            get {
                return this.reasonField;
            }
            set {
                this.reasonField = value;
            }
        }

        /// <remarks/>
        public int Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
    }
    #endregion

    #region Pallet
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutOrderStatusProductionDataPallet {
        
        private ushort statusField;

        private bool inQuarantineField;

        private ulong sSCCCounterField;

        private string sSCCNumberField;
        
        private ulong palletNumberField;
        
        private ulong quantityField;
        
        private System.DateTime productionTimeField;
        
        /// <remarks/>
        public ushort Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        /// <remarks/>
        public bool InQuarantine {
            get {
                return this.inQuarantineField;
            }
            set {
                this.inQuarantineField = value;
            }
        }

        /// <remarks/>
        public ulong SSCCCounter {
            get {
                return this.sSCCCounterField;
            }
            set {
                this.sSCCCounterField = value;
            }
        }

        /// <remarks/>
        public string SSCCNumber {
            get {
                return this.sSCCNumberField;
            }
            set {
                this.sSCCNumberField = value;
            }
        }
        
        /// <remarks/>
        public ulong PalletNumber {
            get {
                return this.palletNumberField;
            }
            set {
                this.palletNumberField = value;
            }
        }
        
        /// <remarks/>
        public ulong Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime ProductionTime {
            get {
                return this.productionTimeField;
            }
            set {
                this.productionTimeField = value;
            }
        }
    }
    #endregion

    #region Personnel
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutOrderStatusProductionDataPersonnel {
        
        private ulong eventIDField;
        
        private string personnelCodeField;
        
        private string firstNameField;
        
        private string lastNameField;
        
        private System.DateTime personnelComeField;
        
        private System.DateTime personnelGoField;
        
        /// <remarks/>
        public ulong EventID {
            get {
                return this.eventIDField;
            }
            set {
                this.eventIDField = value;
            }
        }
        
        /// <remarks/>
        public string PersonnelCode {
            get {
                return this.personnelCodeField;
            }
            set {
                this.personnelCodeField = value;
            }
        }
        
        /// <remarks/>
        public string FirstName {
            get {
                return this.firstNameField;
            }
            set {
                this.firstNameField = value;
            }
        }
        
        /// <remarks/>
        public string LastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime PersonnelCome {
            get {
                return this.personnelComeField;
            }
            set {
                this.personnelComeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime PersonnelGo {
            get {
                return this.personnelGoField;
            }
            set {
                this.personnelGoField = value;
            }
        }
    }
    #endregion

    #region Combinations
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutOrderStatusProductionDataCombination {
        
        private ulong runIDField;
        
        private ushort programNumberField;
        
        private ushort runNumberField;

        /// <remarks/>
        public ulong RunID {
            get {
                return this.runIDField;
            }
            set {
                this.runIDField = value;
            }
        }
        
        /// <remarks/>
        public ushort ProgramNumber {
            get {
                return this.programNumberField;
            }
            set {
                this.programNumberField = value;
            }
        }
        
        /// <remarks/>
        public ushort RunNumber {
            get {
                return this.runNumberField;
            }
            set {
                this.runNumberField = value;
            }
        }
    }
    #endregion

    #region Combination
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutCombinationStatus : DRDataTransferOutErrors {
        
        private System.DateTime timeStampField;
        
        private ushort transactionField;
        
        private ulong runIDField;
        
        private string corrRunIDField;
        
        private ushort programNumberField;
        
        private ushort runNumberField;
        
        private string machineCodeField;
        
        private string boardGradeField;
        
        private string fluteTypeField;
        
        private ushort rollsizeField;
        
        private ushort statusField;
        
        private ushort scheduleStatusField;
        
        private ulong metersScheduledField;
        
        private ulong metersProducedField;
        
        private double dryEndWasteAreaField;
        
        private double dryEndWasteWeightField;
        
        private double trimWasteAreaField;
        
        private double trimWasteWeightField;
        
        private System.DateTime startTimeField;
        
        private System.DateTime endTimeField;
        
        private float runTimeField;
        
        private DRDataTransferOutCombinationStatusPaperComposition paperCompositionField;
        
        private DRDataTransferOutCombinationStatusCombinationOrderStatus[] ordersField;
        
        private ushort linkedProgramNumberField;
        
        private ushort linkedRunNumberField;
        
        private string supplierCodeField;
        
        /// <remarks/>
        public System.DateTime TimeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
        
        /// <remarks/>
        public ushort Transaction {
            get {
                return this.transactionField;
            }
            set {
                this.transactionField = value;
            }
        }
        
        /// <remarks/>
        public ulong RunID {
            get {
                return this.runIDField;
            }
            set {
                this.runIDField = value;
            }
        }
        
        /// <remarks/>
        public string CorrRunID {
            get {
                return this.corrRunIDField;
            }
            set {
                this.corrRunIDField = value;
            }
        }
        
        /// <remarks/>
        public ushort ProgramNumber {
            get {
                return this.programNumberField;
            }
            set {
                this.programNumberField = value;
            }
        }
        
        /// <remarks/>
        public ushort RunNumber {
            get {
                return this.runNumberField;
            }
            set {
                this.runNumberField = value;
            }
        }
        
        /// <remarks/>
        public string MachineCode {
            get {
                return this.machineCodeField;
            }
            set {
                this.machineCodeField = value;
            }
        }
        
        /// <remarks/>
        public string BoardGrade {
            get {
                return this.boardGradeField;
            }
            set {
                this.boardGradeField = value;
            }
        }
        
        /// <remarks/>
        public string FluteType {
            get {
                return this.fluteTypeField;
            }
            set {
                this.fluteTypeField = value;
            }
        }
        
        /// <remarks/>
        public ushort Rollsize {
            get {
                return this.rollsizeField;
            }
            set {
                this.rollsizeField = value;
            }
        }
        
        /// <remarks/>
        public ushort Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public ushort ScheduleStatus {
            get {
                return this.scheduleStatusField;
            }
            set {
                this.scheduleStatusField = value;
            }
        }
        
        /// <remarks/>
        public ulong MetersScheduled {
            get {
                return this.metersScheduledField;
            }
            set {
                this.metersScheduledField = value;
            }
        }
        
        /// <remarks/>
        public ulong MetersProduced {
            get {
                return this.metersProducedField;
            }
            set {
                this.metersProducedField = value;
            }
        }
        
        /// <remarks/>
        public double DryEndWasteArea {
            get {
                return this.dryEndWasteAreaField;
            }
            set {
                this.dryEndWasteAreaField = value;
            }
        }
        
        /// <remarks/>
        public double DryEndWasteWeight {
            get {
                return this.dryEndWasteWeightField;
            }
            set {
                this.dryEndWasteWeightField = value;
            }
        }
        
        /// <remarks/>
        public double TrimWasteArea {
            get {
                return this.trimWasteAreaField;
            }
            set {
                this.trimWasteAreaField = value;
            }
        }
        
        /// <remarks/>
        public double TrimWasteWeight {
            get {
                return this.trimWasteWeightField;
            }
            set {
                this.trimWasteWeightField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime StartTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime EndTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
            }
        }
        
        /// <remarks/>
        public float RunTime {
            get {
                return this.runTimeField;
            }
            set {
                this.runTimeField = value;
            }
        }
        
        /// <remarks/>
        public DRDataTransferOutCombinationStatusPaperComposition PaperComposition {
            get {
                return this.paperCompositionField;
            }
            set {
                this.paperCompositionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("CombinationOrderStatus", IsNullable=false)]
        public DRDataTransferOutCombinationStatusCombinationOrderStatus[] Orders {
            get {
                return this.ordersField;
            }
            set {
                this.ordersField = value;
            }
        }
        
        /// <remarks/>
        public ushort LinkedProgramNumber {
            get {
                return this.linkedProgramNumberField;
            }
            set {
                this.linkedProgramNumberField = value;
            }
        }
        
        /// <remarks/>
        public ushort LinkedRunNumber {
            get {
                return this.linkedRunNumberField;
            }
            set {
                this.linkedRunNumberField = value;
            }
        }
        
        /// <remarks/>
        public string SupplierCode {
            get {
                return this.supplierCodeField;
            }
            set {
                this.supplierCodeField = value;
            }
        }
    }
    #endregion

    #region PaperComposition
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutCombinationStatusPaperComposition {
        
        private string fluteTypeField;
        
        private string outerLinerField;
        
        private float outerLinerRollsizeField;
        
        private string flute1Field;
        
        private float flute1RollsizeField;
        
        private string innerLiner1Field;
        
        private float innerLiner1RollsizeField;
        
        private string flute2Field;
        
        private float flute2RollsizeField;
        
        private string innerLiner2Field;
        
        private float innerLiner2RollsizeField;
        
        private string flute3Field;
        
        private float flute3RollsizeField;
        
        private string innerLiner3Field;
        
        private float innerLiner3RollsizeField;
        
        /// <remarks/>
        public string FluteType {
            get {
                return this.fluteTypeField;
            }
            set {
                this.fluteTypeField = value;
            }
        }
        
        /// <remarks/>
        public string OuterLiner {
            get {
                return this.outerLinerField;
            }
            set {
                this.outerLinerField = value;
            }
        }
        
        /// <remarks/>
        public float OuterLinerRollsize {
            get {
                return this.outerLinerRollsizeField;
            }
            set {
                this.outerLinerRollsizeField = value;
            }
        }
        
        /// <remarks/>
        public string Flute1 {
            get {
                return this.flute1Field;
            }
            set {
                this.flute1Field = value;
            }
        }
        
        /// <remarks/>
        public float Flute1Rollsize {
            get {
                return this.flute1RollsizeField;
            }
            set {
                this.flute1RollsizeField = value;
            }
        }
        
        /// <remarks/>
        public string InnerLiner1 {
            get {
                return this.innerLiner1Field;
            }
            set {
                this.innerLiner1Field = value;
            }
        }
        
        /// <remarks/>
        public float InnerLiner1Rollsize {
            get {
                return this.innerLiner1RollsizeField;
            }
            set {
                this.innerLiner1RollsizeField = value;
            }
        }
        
        /// <remarks/>
        public string Flute2 {
            get {
                return this.flute2Field;
            }
            set {
                this.flute2Field = value;
            }
        }
        
        /// <remarks/>
        public float Flute2Rollsize {
            get {
                return this.flute2RollsizeField;
            }
            set {
                this.flute2RollsizeField = value;
            }
        }
        
        /// <remarks/>
        public string InnerLiner2 {
            get {
                return this.innerLiner2Field;
            }
            set {
                this.innerLiner2Field = value;
            }
        }
        
        /// <remarks/>
        public float InnerLiner2Rollsize {
            get {
                return this.innerLiner2RollsizeField;
            }
            set {
                this.innerLiner2RollsizeField = value;
            }
        }
        
        /// <remarks/>
        public string Flute3 {
            get {
                return this.flute3Field;
            }
            set {
                this.flute3Field = value;
            }
        }
        
        /// <remarks/>
        public float Flute3Rollsize {
            get {
                return this.flute3RollsizeField;
            }
            set {
                this.flute3RollsizeField = value;
            }
        }
        
        /// <remarks/>
        public string InnerLiner3 {
            get {
                return this.innerLiner3Field;
            }
            set {
                this.innerLiner3Field = value;
            }
        }
        
        /// <remarks/>
        public float InnerLiner3Rollsize {
            get {
                return this.innerLiner3RollsizeField;
            }
            set {
                this.innerLiner3RollsizeField = value;
            }
        }
    }
    #endregion

    #region CombinationOrderStatus
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DRDataTransferOutCombinationStatusCombinationOrderStatus {
        
        private string orderNumberField;
        
        private string partNumberField;
        
        private ushort sheetWidthField;
        
        private ushort sheetLengthField;
        
        private ushort outsField;
        
        private ulong sheetsScheduledField;
        
        private ulong sheetsProducedField;
        
        private long sheetsWasteField;
        
        private ushort divisorField;
        
        private double dryEndWasteAreaField;
        
        private double dryEndWasteWeightField;
        
        /// <remarks/>
        public string OrderNumber {
            get {
                return this.orderNumberField;
            }
            set {
                this.orderNumberField = value;
            }
        }
        
        /// <remarks/>
        public string PartNumber {
            get {
                return this.partNumberField;
            }
            set {
                this.partNumberField = value;
            }
        }
        
        /// <remarks/>
        public ushort SheetWidth {
            get {
                return this.sheetWidthField;
            }
            set {
                this.sheetWidthField = value;
            }
        }
        
        /// <remarks/>
        public ushort SheetLength {
            get {
                return this.sheetLengthField;
            }
            set {
                this.sheetLengthField = value;
            }
        }
        
        /// <remarks/>
        public ushort Outs {
            get {
                return this.outsField;
            }
            set {
                this.outsField = value;
            }
        }
        
        /// <remarks/>
        public ulong SheetsScheduled {
            get {
                return this.sheetsScheduledField;
            }
            set {
                this.sheetsScheduledField = value;
            }
        }
        
        /// <remarks/>
        public ulong SheetsProduced {
            get {
                return this.sheetsProducedField;
            }
            set {
                this.sheetsProducedField = value;
            }
        }
        
        /// <remarks/>
        public long SheetsWaste {
            get {
                return this.sheetsWasteField;
            }
            set {
                this.sheetsWasteField = value;
            }
        }
        
        /// <remarks/>
        public ushort Divisor {
            get {
                return this.divisorField;
            }
            set {
                this.divisorField = value;
            }
        }
        
        /// <remarks/>
        public double DryEndWasteArea {
            get {
                return this.dryEndWasteAreaField;
            }
            set {
                this.dryEndWasteAreaField = value;
            }
        }
        
        /// <remarks/>
        public double DryEndWasteWeight {
            get {
                return this.dryEndWasteWeightField;
            }
            set {
                this.dryEndWasteWeightField = value;
            }
        }
    }
    #endregion
}
