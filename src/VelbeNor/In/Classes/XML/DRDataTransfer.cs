namespace CyroNor.VelbeNor.In.Classes.XML {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class DRDataTransfer {
        
        private DRDataTransferCustomer[] customerField;
        
        private DRDataTransferArticle[] articleField;
        
        private DRDataTransferOrder[] orderField;
        
        private DRDataTransferRollStock[] rollStockField;
        
        private DRDataTransferLoadingListShipment[] loadingListShipmentField;
        
        private DRDataTransferMaterialAvailability[] materialAvailabilityField;
        
        private DRDataTransferLabelPrintRequest[] labelPrintRequestField;
        
        private DRDataTransferOrderSheets[] orderSheetsField;
        
        private DRDataTransferRecordProduction[] recordProductionField;
        
        private DRDataTransferRecordPallet[] recordPalletField;
        
        private DRDataTransferPalletStatusRequest[] palletStatusRequestField;
        
        private DRDataTransferMaterialStock[] materialStockField;
        
        private DRDataTransferPaperDefinition[] paperDefinitionField;
        
        private DRDataTransferScheduleMachine[] scheduleMachineField;

        [System.Xml.Serialization.XmlElementAttribute("Customer")]
        public DRDataTransferCustomer[] Customer {
            get {
                return this.customerField;
            }
            set {
                this.customerField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Article")]
        public DRDataTransferArticle[] Article {
            get {
                return this.articleField;
            }
            set {
                this.articleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Order")]
        public DRDataTransferOrder[] Order {
            get {
                return this.orderField;
            }
            set {
                this.orderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("RollStock")]
        public DRDataTransferRollStock[] RollStock {
            get {
                return this.rollStockField;
            }
            set {
                this.rollStockField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("LoadingListShipment")]
        public DRDataTransferLoadingListShipment[] LoadingListShipment {
            get {
                return this.loadingListShipmentField;
            }
            set {
                this.loadingListShipmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MaterialAvailability")]
        public DRDataTransferMaterialAvailability[] MaterialAvailability {
            get {
                return this.materialAvailabilityField;
            }
            set {
                this.materialAvailabilityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("LabelPrintRequest")]
        public DRDataTransferLabelPrintRequest[] LabelPrintRequest {
            get {
                return this.labelPrintRequestField;
            }
            set {
                this.labelPrintRequestField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("OrderSheets")]
        public DRDataTransferOrderSheets[] OrderSheets {
            get {
                return this.orderSheetsField;
            }
            set {
                this.orderSheetsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("RecordProduction")]
        public DRDataTransferRecordProduction[] RecordProduction {
            get {
                return this.recordProductionField;
            }
            set {
                this.recordProductionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("RecordPallet")]
        public DRDataTransferRecordPallet[] RecordPallet {
            get {
                return this.recordPalletField;
            }
            set {
                this.recordPalletField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PalletStatusRequest")]
        public DRDataTransferPalletStatusRequest[] PalletStatusRequest {
            get {
                return this.palletStatusRequestField;
            }
            set {
                this.palletStatusRequestField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MaterialStock")]
        public DRDataTransferMaterialStock[] MaterialStock {
            get {
                return this.materialStockField;
            }
            set {
                this.materialStockField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PaperDefinition")]
        public DRDataTransferPaperDefinition[] PaperDefinition {
            get {
                return this.paperDefinitionField;
            }
            set {
                this.paperDefinitionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ScheduleMachine")]
        public DRDataTransferScheduleMachine[] ScheduleMachine {
            get {
                return this.scheduleMachineField;
            }
            set {
                this.scheduleMachineField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DRDataTransferCustomer {
        
        private string numberField;
        
        private string nameField;
        
        private DRDataTransferCustomerAddress[] addressesField;
        
        private DRDataTransferCustomerComment[] commentsField;
        
        private DRDataTransferCustomerDynaComment[] dynaCommentsField;
        
        public string Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Address", IsNullable=false)]
        public DRDataTransferCustomerAddress[] Addresses {
            get {
                return this.addressesField;
            }
            set {
                this.addressesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Comment", IsNullable=false)]
        public DRDataTransferCustomerComment[] Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("DynaComment", IsNullable=false)]
        public DRDataTransferCustomerDynaComment[] DynaComments {
            get {
                return this.dynaCommentsField;
            }
            set {
                this.dynaCommentsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DRDataTransferCustomerAddress {
        
        private string codeField;
        
        private string descriptionField;
        
        private string cityField;
        
        private string postalCodeField;
        
        private string provinceField;
        
        private string address1Field;
        
        private string address2Field;
        
        private string countryCodeField;
        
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
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string City {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PostalCode {
            get {
                return this.postalCodeField;
            }
            set {
                this.postalCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Province {
            get {
                return this.provinceField;
            }
            set {
                this.provinceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Address1 {
            get {
                return this.address1Field;
            }
            set {
                this.address1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Address2 {
            get {
                return this.address2Field;
            }
            set {
                this.address2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CountryCode {
            get {
                return this.countryCodeField;
            }
            set {
                this.countryCodeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DRDataTransferCustomerComment {
        
        private string showInConversionSchedulingField;
        
        private string showInConversionTerminalField;
        
        private string showInCorrugatorSchedulingField;
        
        private string showInCorrugatorTerminalField;
        
        private string showOnPalletLabelField;

        private string showInMaterialPreparationField;

        private string showInShopFloorTerminalField;

        private string showInShippingSchedulingField;

        private string commentTypeField;
        
        private string commentTextField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionScheduling {
            get {
                return this.showInConversionSchedulingField;
            }
            set {
                this.showInConversionSchedulingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionTerminal {
            get {
                return this.showInConversionTerminalField;
            }
            set {
                this.showInConversionTerminalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorScheduling {
            get {
                return this.showInCorrugatorSchedulingField;
            }
            set {
                this.showInCorrugatorSchedulingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorTerminal {
            get {
                return this.showInCorrugatorTerminalField;
            }
            set {
                this.showInCorrugatorTerminalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowOnPalletLabel {
            get {
                return this.showOnPalletLabelField;
            }
            set {
                this.showOnPalletLabelField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInMaterialPreparation {
            get {
                return this.showInMaterialPreparationField;
            }
            set {
                this.showInMaterialPreparationField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShopFloorTerminal {
            get {
                return this.showInShopFloorTerminalField;
            }
            set {
                this.showInShopFloorTerminalField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShippingScheduling {
            get {
                return this.showInShippingSchedulingField;
            }
            set {
                this.showInShippingSchedulingField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CommentType {
            get {
                return this.commentTypeField;
            }
            set {
                this.commentTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CommentText {
            get {
                return this.commentTextField;
            }
            set {
                this.commentTextField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DRDataTransferCustomerDynaComment {
        
        private string showInConversionSchedulingField;
        
        private string showInConversionTerminalField;
        
        private string showInCorrugatorSchedulingField;
        
        private string showInCorrugatorTerminalField;
        
        private string showOnPalletLabelField;

        private string showInMaterialPreparationField;

        private string showInShopFloorTerminalField;

        private string showInShippingSchedulingField;

        private string commentTypeField;
        
        private string commentTextField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionScheduling {
            get {
                return this.showInConversionSchedulingField;
            }
            set {
                this.showInConversionSchedulingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionTerminal {
            get {
                return this.showInConversionTerminalField;
            }
            set {
                this.showInConversionTerminalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorScheduling {
            get {
                return this.showInCorrugatorSchedulingField;
            }
            set {
                this.showInCorrugatorSchedulingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorTerminal {
            get {
                return this.showInCorrugatorTerminalField;
            }
            set {
                this.showInCorrugatorTerminalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowOnPalletLabel {
            get {
                return this.showOnPalletLabelField;
            }
            set {
                this.showOnPalletLabelField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInMaterialPreparation {
            get {
                return this.showInMaterialPreparationField;
            }
            set {
                this.showInMaterialPreparationField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShopFloorTerminal {
            get {
                return this.showInShopFloorTerminalField;
            }
            set {
                this.showInShopFloorTerminalField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShippingScheduling {
            get {
                return this.showInShippingSchedulingField;
            }
            set {
                this.showInShippingSchedulingField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CommentType {
            get {
                return this.commentTypeField;
            }
            set {
                this.commentTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CommentText {
            get {
                return this.commentTextField;
            }
            set {
                this.commentTextField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DRDataTransferArticle {
        
        private string numberField;
        
        private string internalNumberField;
        
        private string descriptionField;
        
        private string newArticleField;

        private string boxWeightField;

        private string customerNumberField;

        private string boardGradeField;

        private string sheetWidthField;

        private string sheetLengthField;

        private string boxWidthField;

        private string boxLengthField;

        private string boxHeightField;

        private string noQualityChangeAllowedField;

        private string noRoutingChangeAllowedField;

        private string palletOverallWidthField;

        private string palletOverallLengthField;

        private string palletOverallHeightField;

        private string quantityPerPalletField;

        private string quantityPerBundleField;

        private string glueStyleField;

        private string palletPatternField;

        private string drawingPathField;

        private string palletNumLayersField;

        private string strappingField;

        private string wrappingField;

        private string labelTypeField;

        private string labelsPerPalletField;

        private string palletizerCodeField;

        private string palletNumBundlesWidthField;

        private string palletNumBundlesLengthField;

        private string noPalletsPerPalletField;

        private string palletTypeField;

        private string palletDescriptionField;

        private string palletWidthField;

        private string palletLengthField;

        private string formatChangeOptionField;

        private string scoreGapField;
        
        private DRDataTransferArticleLabelType[] labelTypesField;
        
        private DRDataTransferArticleBoardGradeDefinition boardGradeDefinitionField;
        
        private string noTrimRequiredField;

        private string fscRequiredField;
        
        private DRDataTransferArticleFscCertificate fscCertificateField;
        
        private DRDataTransferArticleProductType productTypeField;
        
        private DRDataTransferArticleScore[] scoresOnCorrugatorField;
        
        private DRDataTransferArticleScore1[] tapesOnCorrugatorField;
        
        private DRDataTransferArticleScore2[] scoresOnConversionField;
        
        private DRDataTransferArticleRoutingTMachine[][] routingsField;
        
        private DRDataTransferArticleTMachine[] machinesField;
        
        private DRDataTransferArticleComment[] commentsField;
        
        private DRDataTransferArticleDynaComment[] dynaCommentsField;
        
        private DRDataTransferArticlePersField[] persFieldsField;

        private string palletRotationField;
        
        public string Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public string InternalNumber {
            get {
                return this.internalNumberField;
            }
            set {
                this.internalNumberField = value;
            }
        }
        
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public string NewArticle {
            get {
                return this.newArticleField;
            }
            set {
                this.newArticleField = value;
            }
        }

        public string BoxWeight {
            get {
                return this.boxWeightField;
            }
            set {
                this.boxWeightField = value;
            }
        }

        public string CustomerNumber {
            get {
                return this.customerNumberField;
            }
            set {
                this.customerNumberField = value;
            }
        }

        public string BoardGrade {
            get {
                return this.boardGradeField;
            }
            set {
                this.boardGradeField = value;
            }
        }

        public string SheetWidth {
            get {
                return this.sheetWidthField;
            }
            set {
                this.sheetWidthField = value;
            }
        }

        public string SheetLength {
            get {
                return this.sheetLengthField;
            }
            set {
                this.sheetLengthField = value;
            }
        }

        public string BoxWidth {
            get {
                return this.boxWidthField;
            }
            set {
                this.boxWidthField = value;
            }
        }

        public string BoxLength {
            get {
                return this.boxLengthField;
            }
            set {
                this.boxLengthField = value;
            }
        }

        public string BoxHeight {
            get {
                return this.boxHeightField;
            }
            set {
                this.boxHeightField = value;
            }
        }

        public string NoQualityChangeAllowed {
            get {
                return this.noQualityChangeAllowedField;
            }
            set {
                this.noQualityChangeAllowedField = value;
            }
        }

        public string NoRoutingChangeAllowed {
            get {
                return this.noRoutingChangeAllowedField;
            }
            set {
                this.noRoutingChangeAllowedField = value;
            }
        }

        public string PalletOverallWidth {
            get {
                return this.palletOverallWidthField;
            }
            set {
                this.palletOverallWidthField = value;
            }
        }

        public string PalletOverallLength {
            get {
                return this.palletOverallLengthField;
            }
            set {
                this.palletOverallLengthField = value;
            }
        }

        public string PalletOverallHeight {
            get {
                return this.palletOverallHeightField;
            }
            set {
                this.palletOverallHeightField = value;
            }
        }

        public string QuantityPerPallet {
            get {
                return this.quantityPerPalletField;
            }
            set {
                this.quantityPerPalletField = value;
            }
        }

        public string QuantityPerBundle {
            get {
                return this.quantityPerBundleField;
            }
            set {
                this.quantityPerBundleField = value;
            }
        }

        public string GlueStyle {
            get {
                return this.glueStyleField;
            }
            set {
                this.glueStyleField = value;
            }
        }

        public string PalletPattern {
            get {
                return this.palletPatternField;
            }
            set {
                this.palletPatternField = value;
            }
        }

        public string DrawingPath {
            get {
                return this.drawingPathField;
            }
            set {
                this.drawingPathField = value;
            }
        }

        public string PalletNumLayers {
            get {
                return this.palletNumLayersField;
            }
            set {
                this.palletNumLayersField = value;
            }
        }

        public string Strapping {
            get {
                return this.strappingField;
            }
            set {
                this.strappingField = value;
            }
        }

        public string Wrapping {
            get {
                return this.wrappingField;
            }
            set {
                this.wrappingField = value;
            }
        }

        public string LabelType {
            get {
                return this.labelTypeField;
            }
            set {
                this.labelTypeField = value;
            }
        }

        public string LabelsPerPallet {
            get {
                return this.labelsPerPalletField;
            }
            set {
                this.labelsPerPalletField = value;
            }
        }

        public string PalletizerCode {
            get {
                return this.palletizerCodeField;
            }
            set {
                this.palletizerCodeField = value;
            }
        }

        public string PalletNumBundlesWidth {
            get {
                return this.palletNumBundlesWidthField;
            }
            set {
                this.palletNumBundlesWidthField = value;
            }
        }

        public string PalletNumBundlesLength {
            get {
                return this.palletNumBundlesLengthField;
            }
            set {
                this.palletNumBundlesLengthField = value;
            }
        }

        public string NoPalletsPerPallet {
            get {
                return this.noPalletsPerPalletField;
            }
            set {
                this.noPalletsPerPalletField = value;
            }
        }

        public string PalletType {
            get {
                return this.palletTypeField;
            }
            set {
                this.palletTypeField = value;
            }
        }

        public string PalletDescription {
            get {
                return this.palletDescriptionField;
            }
            set {
                this.palletDescriptionField = value;
            }
        }

        public string PalletWidth {
            get {
                return this.palletWidthField;
            }
            set {
                this.palletWidthField = value;
            }
        }

        public string PalletLength {
            get {
                return this.palletLengthField;
            }
            set {
                this.palletLengthField = value;
            }
        }

        public string FormatChangeOption {
            get {
                return this.formatChangeOptionField;
            }
            set {
                this.formatChangeOptionField = value;
            }
        }

        public string ScoreGap {
            get {
                return this.scoreGapField;
            }
            set {
                this.scoreGapField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("LabelType", IsNullable=false)]
        public DRDataTransferArticleLabelType[] LabelTypes {
            get {
                return this.labelTypesField;
            }
            set {
                this.labelTypesField = value;
            }
        }
        
        public DRDataTransferArticleBoardGradeDefinition BoardGradeDefinition {
            get {
                return this.boardGradeDefinitionField;
            }
            set {
                this.boardGradeDefinitionField = value;
            }
        }
        
        public string NoTrimRequired {
            get {
                return this.noTrimRequiredField;
            }
            set {
                this.noTrimRequiredField = value;
            }
        }

        public string FscRequired {
            get {
                return this.fscRequiredField;
            }
            set {
                this.fscRequiredField = value;
            }
        }
        
        public DRDataTransferArticleFscCertificate FscCertificate {
            get {
                return this.fscCertificateField;
            }
            set {
                this.fscCertificateField = value;
            }
        }
        
        public DRDataTransferArticleProductType ProductType {
            get {
                return this.productTypeField;
            }
            set {
                this.productTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Score", IsNullable=false)]
        public DRDataTransferArticleScore[] ScoresOnCorrugator {
            get {
                return this.scoresOnCorrugatorField;
            }
            set {
                this.scoresOnCorrugatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Score", IsNullable=false)]
        public DRDataTransferArticleScore1[] TapesOnCorrugator {
            get {
                return this.tapesOnCorrugatorField;
            }
            set {
                this.tapesOnCorrugatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Score", IsNullable=false)]
        public DRDataTransferArticleScore2[] ScoresOnConversion {
            get {
                return this.scoresOnConversionField;
            }
            set {
                this.scoresOnConversionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Routing", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("TMachine", IsNullable=false, NestingLevel=1)]
        public DRDataTransferArticleRoutingTMachine[][] Routings {
            get {
                return this.routingsField;
            }
            set {
                this.routingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("TMachine", IsNullable=false)]
        public DRDataTransferArticleTMachine[] Machines {
            get {
                return this.machinesField;
            }
            set {
                this.machinesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Comment", IsNullable=false)]
        public DRDataTransferArticleComment[] Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("DynaComment", IsNullable=false)]
        public DRDataTransferArticleDynaComment[] DynaComments {
            get {
                return this.dynaCommentsField;
            }
            set {
                this.dynaCommentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("PersField", IsNullable=false)]
        public DRDataTransferArticlePersField[] PersFields {
            get {
                return this.persFieldsField;
            }
            set {
                this.persFieldsField = value;
            }
        }

        public string PalletRotation {
            get {
                return this.palletRotationField;
            }
            set {
                this.palletRotationField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DRDataTransferArticleLabelType {
        
        private string labelTypeField;
        
        private string labelsPerPalletField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LabelType {
            get {
                return this.labelTypeField;
            }
            set {
                this.labelTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LabelsPerPallet {
            get {
                return this.labelsPerPalletField;
            }
            set {
                this.labelsPerPalletField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DRDataTransferArticleBoardGradeDefinition {
        
        private string descriptionField;
        
        private string fluteTypeField;
        
        private DRDataTransferArticleBoardGradeDefinitionOuterLiner outerLinerField;
        
        private DRDataTransferArticleBoardGradeDefinitionFlute1 flute1Field;
        
        private DRDataTransferArticleBoardGradeDefinitionInnerLiner1 innerLiner1Field;
        
        private DRDataTransferArticleBoardGradeDefinitionFlute2 flute2Field;
        
        private DRDataTransferArticleBoardGradeDefinitionInnerLiner2 innerLiner2Field;
        
        private DRDataTransferArticleBoardGradeDefinitionFlute3 flute3Field;
        
        private DRDataTransferArticleBoardGradeDefinitionInnerLiner3 innerLiner3Field;
        
        private string isWaterproofField;
        
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public string FluteType {
            get {
                return this.fluteTypeField;
            }
            set {
                this.fluteTypeField = value;
            }
        }
        
        public DRDataTransferArticleBoardGradeDefinitionOuterLiner OuterLiner {
            get {
                return this.outerLinerField;
            }
            set {
                this.outerLinerField = value;
            }
        }
        
        public DRDataTransferArticleBoardGradeDefinitionFlute1 Flute1 {
            get {
                return this.flute1Field;
            }
            set {
                this.flute1Field = value;
            }
        }
        
        public DRDataTransferArticleBoardGradeDefinitionInnerLiner1 InnerLiner1 {
            get {
                return this.innerLiner1Field;
            }
            set {
                this.innerLiner1Field = value;
            }
        }
        
        public DRDataTransferArticleBoardGradeDefinitionFlute2 Flute2 {
            get {
                return this.flute2Field;
            }
            set {
                this.flute2Field = value;
            }
        }
        
        public DRDataTransferArticleBoardGradeDefinitionInnerLiner2 InnerLiner2 {
            get {
                return this.innerLiner2Field;
            }
            set {
                this.innerLiner2Field = value;
            }
        }
        
        public DRDataTransferArticleBoardGradeDefinitionFlute3 Flute3 {
            get {
                return this.flute3Field;
            }
            set {
                this.flute3Field = value;
            }
        }
        
        public DRDataTransferArticleBoardGradeDefinitionInnerLiner3 InnerLiner3 {
            get {
                return this.innerLiner3Field;
            }
            set {
                this.innerLiner3Field = value;
            }
        }
        
        public string IsWaterproof {
            get {
                return this.isWaterproofField;
            }
            set {
                this.isWaterproofField = value;
            }
        }
    }
}
