/*
 * Plain data classes that XmlSerializer maps to and from XML messages, from a flat label print
 * request with extra name and value pairs to pallet, production, stock, paper and schedule
 * records. Every value is held as a string exactly as the XML carries it, so no date, number or
 * flag is checked or converted here, and code that reads these objects must parse them. Each
 * property maps to a child element of the same name unless it is marked as an attribute or as
 * text. The types share no state and have no behaviour beyond their getters and setters.
 */
using System.Xml.Serialization;

namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps;

/// <summary>
/// One label print request as a flat record. Each PF_ property is a child element named exactly
/// like the property, and PF_PersFields carries any extra name and value pairs. Serializable only
/// marks the type for runtime serialization. XmlSerializer instead needs the public parameterless
/// constructor that the compiler supplies here, so adding a constructor with parameters must keep a
/// parameterless one. DesignerCategory("code") makes Visual Studio open the file in code view.
/// AnonymousType=true keeps the type unnamed in an exported schema, where it is described inline
/// under its element.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class DRDataTransferLabelPrintRequest {
    /// <summary>
    /// Backing fields, one for each property below. Each holds the element text as read. An absent
    /// element leaves null, and an empty element such as &lt;PF_OrderNumber/&gt; gives an empty
    /// string. When writing, a null value is left out of the XML.
    /// </summary>
    private string pF_OrderNumberField;
    
    private string pF_PartNumberField;
    
    private string pF_OrderKeyField;
    
    private string pF_SalesOrderNumberField;
    
    private string pF_CustomerNameField;
    
    private string pF_CustomerNumberField;
    
    private string pF_CustomerOrderNumberField;
    
    private string pF_ArticleNoField;
    
    private string pF_ArticleCustNoField;
    
    private string pF_ArticleDescField;
    
    /// <summary>
    /// Dates are stored as text in whatever layout the message uses; nothing here parses or checks
    /// them.
    /// </summary>
    private string pF_DueDateField;
    
    private string pF_CreationDateField;
    
    /// <summary>
    /// Quantities are text too. A caller converting them with int.Parse gets ArgumentNullException
    /// for an absent element and FormatException for an empty one.
    /// </summary>
    private string pF_QuOrderedField;
    
    private string pF_QuScheduledField;
    
    private string pF_QuProducedField;
    
    private string pF_SalesBoardGradeCodeField;
    
    private string pF_BoardGradeCodeField;
    
    private string pF_BoardGradeCodeUsedField;
    
    private string pF_FluteTypeField;
    
    private string pF_QuPPField;
    
    /// <summary>
    /// Flag-like values are plain strings, so any text, for example "1", "Y" or "true", is kept as
    /// given; the serializer applies no boolean rules.
    /// </summary>
    private string pF_IsQuarantineField;
    
    private string pF_QuPPOperationField;
    
    private string pF_QuPBOperationField;
    
    private string pF_PalletNumBundlesWidthField;
    
    private string pF_PalletNumBundlesLengthField;
    
    private string pF_PalletNumLayersField;
    
    private string pF_PalletRotationField;
    
    private string pF_PalletWrappingField;
    
    private string pF_PalletStrappingField;
    
    private string pF_NoPalletsField;
    
    /// <summary>
    /// Codes and names arrive as separate strings, and nothing here keeps a name in step with its
    /// code.
    /// </summary>
    private string pF_ThisMachineCodeField;
    
    private string pF_ThisMachineNameField;
    
    private string pF_NextMachineCodeField;
    
    private string pF_NextMachineNameField;
    
    private string pF_BoxSizeField;
    
    private string pF_StereoNameField;
    
    private string pF_ToolNameField;
    
    private string pF_FormatField;
    
    /// <summary>
    /// Sizes, dimensions and scores are text, so units and separators are whatever the message
    /// carries.
    /// </summary>
    private string pF_SheetWidthField;
    
    private string pF_SheetLengthField;
    
    private string pF_ScoresField;
    
    private string pF_NumberOutField;
    
    private string pF_M0DivisorField;
    
    private string pF_UnitNumberField;
    
    private string pF_IsLastPalletField;
    
    private string pF_IsLastMachineField;
    
    private string pF_LogonNameField;
    
    private string pF_ProductionDateField;
    
    private string pF_PrintDateField;
    
    private string pF_PalletTypeField;
    
    private string pF_PalletDescriptionField;
    
    private string pF_TopPalletTypeField;
    
    private string pF_TopPalletDescriptionField;
    
    private string pF_PalletizerCodeField;
    
    private string pF_LabelTypeField;
    
    private string pF_NoPalletsPerPalletField;
    
    private string pF_ShipPostalCodeField;
    
    private string pF_ShipCityField;
    
    private string pF_ShipAddress1Field;
    
    private string pF_ShipAddress2Field;
    
    private string pF_ShipProvinceField;
    
    private string pF_ShipDescriptionField;
    
    private string pF_TextOnPalletLabelField;
    
    private string pF_TextOnPalletLabelArticleField;
    
    private string pF_ShiftDateField;
    
    private string pF_ShiftCodeField;
    
    private string pF_ShiftLeaderField;
    
    private string pF_ShiftLeaderIDField;
    
    private string pF_SSCCNumberField;
    
    private string pF_BoxWeightField;
    
    private string pF_Corr_CombinationIDField;
    
    private string pF_FscCodeField;
    
    private string pF_FscDescriptionField;
    
    private string pF_FscPercentageField;
    
    private string pF_NumLabelsPerPalletField;
    
    private string pF_SSCCCounterField;
    
    private string pF_PalletPatternField;
    
    private string pF_SiteNameField;
    
    private string pF_SiteDescriptionField;
    
    private string pF_PalletProductionDateField;
    
    private string pF_PalletProductionTimeField;
    
    /// <summary>
    /// Null when the message has no PF_PersFields element. An empty wrapper element gives an empty
    /// array, so code that iterates this meets both cases.
    /// </summary>
    private DRDataTransferLabelPrintRequestPersField[] pF_PersFieldsField;
    
    /// <summary>
    /// Element names come from the property names and are case-sensitive. If a property is renamed,
    /// messages that use the old name leave it null without any error. The same holds for every
    /// property in these classes.
    /// </summary>
    public string PF_OrderNumber {
        get {
            return this.pF_OrderNumberField;
        }
        set {
            this.pF_OrderNumberField = value;
        }
    }
    
    public string PF_PartNumber {
        get {
            return this.pF_PartNumberField;
        }
        set {
            this.pF_PartNumberField = value;
        }
    }
    
    public string PF_OrderKey {
        get {
            return this.pF_OrderKeyField;
        }
        set {
            this.pF_OrderKeyField = value;
        }
    }
    
    public string PF_SalesOrderNumber {
        get {
            return this.pF_SalesOrderNumberField;
        }
        set {
            this.pF_SalesOrderNumberField = value;
        }
    }
    
    public string PF_CustomerName {
        get {
            return this.pF_CustomerNameField;
        }
        set {
            this.pF_CustomerNameField = value;
        }
    }
    
    public string PF_CustomerNumber {
        get {
            return this.pF_CustomerNumberField;
        }
        set {
            this.pF_CustomerNumberField = value;
        }
    }
    
    public string PF_CustomerOrderNumber {
        get {
            return this.pF_CustomerOrderNumberField;
        }
        set {
            this.pF_CustomerOrderNumberField = value;
        }
    }
    
    public string PF_ArticleNo {
        get {
            return this.pF_ArticleNoField;
        }
        set {
            this.pF_ArticleNoField = value;
        }
    }
    
    public string PF_ArticleCustNo {
        get {
            return this.pF_ArticleCustNoField;
        }
        set {
            this.pF_ArticleCustNoField = value;
        }
    }
    
    public string PF_ArticleDesc {
        get {
            return this.pF_ArticleDescField;
        }
        set {
            this.pF_ArticleDescField = value;
        }
    }
    
    public string PF_DueDate {
        get {
            return this.pF_DueDateField;
        }
        set {
            this.pF_DueDateField = value;
        }
    }
    
    public string PF_CreationDate {
        get {
            return this.pF_CreationDateField;
        }
        set {
            this.pF_CreationDateField = value;
        }
    }
    
    public string PF_QuOrdered {
        get {
            return this.pF_QuOrderedField;
        }
        set {
            this.pF_QuOrderedField = value;
        }
    }
    
    public string PF_QuScheduled {
        get {
            return this.pF_QuScheduledField;
        }
        set {
            this.pF_QuScheduledField = value;
        }
    }
    
    public string PF_QuProduced {
        get {
            return this.pF_QuProducedField;
        }
        set {
            this.pF_QuProducedField = value;
        }
    }
    
    public string PF_SalesBoardGradeCode {
        get {
            return this.pF_SalesBoardGradeCodeField;
        }
        set {
            this.pF_SalesBoardGradeCodeField = value;
        }
    }
    
    public string PF_BoardGradeCode {
        get {
            return this.pF_BoardGradeCodeField;
        }
        set {
            this.pF_BoardGradeCodeField = value;
        }
    }
    
    public string PF_BoardGradeCodeUsed {
        get {
            return this.pF_BoardGradeCodeUsedField;
        }
        set {
            this.pF_BoardGradeCodeUsedField = value;
        }
    }
    
    public string PF_FluteType {
        get {
            return this.pF_FluteTypeField;
        }
        set {
            this.pF_FluteTypeField = value;
        }
    }
    
    public string PF_QuPP {
        get {
            return this.pF_QuPPField;
        }
        set {
            this.pF_QuPPField = value;
        }
    }
    
    public string PF_IsQuarantine {
        get {
            return this.pF_IsQuarantineField;
        }
        set {
            this.pF_IsQuarantineField = value;
        }
    }
    
    public string PF_QuPPOperation {
        get {
            return this.pF_QuPPOperationField;
        }
        set {
            this.pF_QuPPOperationField = value;
        }
    }
    
    public string PF_QuPBOperation {
        get {
            return this.pF_QuPBOperationField;
        }
        set {
            this.pF_QuPBOperationField = value;
        }
    }
    
    public string PF_PalletNumBundlesWidth {
        get {
            return this.pF_PalletNumBundlesWidthField;
        }
        set {
            this.pF_PalletNumBundlesWidthField = value;
        }
    }
    
    public string PF_PalletNumBundlesLength {
        get {
            return this.pF_PalletNumBundlesLengthField;
        }
        set {
            this.pF_PalletNumBundlesLengthField = value;
        }
    }
    
    public string PF_PalletNumLayers {
        get {
            return this.pF_PalletNumLayersField;
        }
        set {
            this.pF_PalletNumLayersField = value;
        }
    }
    
    public string PF_PalletRotation {
        get {
            return this.pF_PalletRotationField;
        }
        set {
            this.pF_PalletRotationField = value;
        }
    }
    
    public string PF_PalletWrapping {
        get {
            return this.pF_PalletWrappingField;
        }
        set {
            this.pF_PalletWrappingField = value;
        }
    }
    
    public string PF_PalletStrapping {
        get {
            return this.pF_PalletStrappingField;
        }
        set {
            this.pF_PalletStrappingField = value;
        }
    }
    
    public string PF_NoPallets {
        get {
            return this.pF_NoPalletsField;
        }
        set {
            this.pF_NoPalletsField = value;
        }
    }
    
    public string PF_ThisMachineCode {
        get {
            return this.pF_ThisMachineCodeField;
        }
        set {
            this.pF_ThisMachineCodeField = value;
        }
    }
    
    public string PF_ThisMachineName {
        get {
            return this.pF_ThisMachineNameField;
        }
        set {
            this.pF_ThisMachineNameField = value;
        }
    }
    
    public string PF_NextMachineCode {
        get {
            return this.pF_NextMachineCodeField;
        }
        set {
            this.pF_NextMachineCodeField = value;
        }
    }
    
    public string PF_NextMachineName {
        get {
            return this.pF_NextMachineNameField;
        }
        set {
            this.pF_NextMachineNameField = value;
        }
    }
    
    public string PF_BoxSize {
        get {
            return this.pF_BoxSizeField;
        }
        set {
            this.pF_BoxSizeField = value;
        }
    }
    
    public string PF_StereoName {
        get {
            return this.pF_StereoNameField;
        }
        set {
            this.pF_StereoNameField = value;
        }
    }
    
    public string PF_ToolName {
        get {
            return this.pF_ToolNameField;
        }
        set {
            this.pF_ToolNameField = value;
        }
    }
    
    public string PF_Format {
        get {
            return this.pF_FormatField;
        }
        set {
            this.pF_FormatField = value;
        }
    }
    
    public string PF_SheetWidth {
        get {
            return this.pF_SheetWidthField;
        }
        set {
            this.pF_SheetWidthField = value;
        }
    }
    
    public string PF_SheetLength {
        get {
            return this.pF_SheetLengthField;
        }
        set {
            this.pF_SheetLengthField = value;
        }
    }
    
    public string PF_Scores {
        get {
            return this.pF_ScoresField;
        }
        set {
            this.pF_ScoresField = value;
        }
    }
    
    public string PF_NumberOut {
        get {
            return this.pF_NumberOutField;
        }
        set {
            this.pF_NumberOutField = value;
        }
    }
    
    public string PF_M0Divisor {
        get {
            return this.pF_M0DivisorField;
        }
        set {
            this.pF_M0DivisorField = value;
        }
    }
    
    public string PF_UnitNumber {
        get {
            return this.pF_UnitNumberField;
        }
        set {
            this.pF_UnitNumberField = value;
        }
    }
    
    public string PF_IsLastPallet {
        get {
            return this.pF_IsLastPalletField;
        }
        set {
            this.pF_IsLastPalletField = value;
        }
    }
    
    public string PF_IsLastMachine {
        get {
            return this.pF_IsLastMachineField;
        }
        set {
            this.pF_IsLastMachineField = value;
        }
    }
    
    public string PF_LogonName {
        get {
            return this.pF_LogonNameField;
        }
        set {
            this.pF_LogonNameField = value;
        }
    }
    
    /// <summary>
    /// A single string, whereas the pallet production date and time further down are kept as two
    /// separate strings; combining them is left to the reader.
    /// </summary>
    public string PF_ProductionDate {
        get {
            return this.pF_ProductionDateField;
        }
        set {
            this.pF_ProductionDateField = value;
        }
    }
    
    public string PF_PrintDate {
        get {
            return this.pF_PrintDateField;
        }
        set {
            this.pF_PrintDateField = value;
        }
    }
    
    public string PF_PalletType {
        get {
            return this.pF_PalletTypeField;
        }
        set {
            this.pF_PalletTypeField = value;
        }
    }
    
    public string PF_PalletDescription {
        get {
            return this.pF_PalletDescriptionField;
        }
        set {
            this.pF_PalletDescriptionField = value;
        }
    }
    
    public string PF_TopPalletType {
        get {
            return this.pF_TopPalletTypeField;
        }
        set {
            this.pF_TopPalletTypeField = value;
        }
    }
    
    public string PF_TopPalletDescription {
        get {
            return this.pF_TopPalletDescriptionField;
        }
        set {
            this.pF_TopPalletDescriptionField = value;
        }
    }
    
    public string PF_PalletizerCode {
        get {
            return this.pF_PalletizerCodeField;
        }
        set {
            this.pF_PalletizerCodeField = value;
        }
    }
    
    public string PF_LabelType {
        get {
            return this.pF_LabelTypeField;
        }
        set {
            this.pF_LabelTypeField = value;
        }
    }
    
    public string PF_NoPalletsPerPallet {
        get {
            return this.pF_NoPalletsPerPalletField;
        }
        set {
            this.pF_NoPalletsPerPalletField = value;
        }
    }
    
    public string PF_ShipPostalCode {
        get {
            return this.pF_ShipPostalCodeField;
        }
        set {
            this.pF_ShipPostalCodeField = value;
        }
    }
    
    public string PF_ShipCity {
        get {
            return this.pF_ShipCityField;
        }
        set {
            this.pF_ShipCityField = value;
        }
    }
    
    public string PF_ShipAddress1 {
        get {
            return this.pF_ShipAddress1Field;
        }
        set {
            this.pF_ShipAddress1Field = value;
        }
    }
    
    public string PF_ShipAddress2 {
        get {
            return this.pF_ShipAddress2Field;
        }
        set {
            this.pF_ShipAddress2Field = value;
        }
    }
    
    public string PF_ShipProvince {
        get {
            return this.pF_ShipProvinceField;
        }
        set {
            this.pF_ShipProvinceField = value;
        }
    }
    
    public string PF_ShipDescription {
        get {
            return this.pF_ShipDescriptionField;
        }
        set {
            this.pF_ShipDescriptionField = value;
        }
    }
    
    public string PF_TextOnPalletLabel {
        get {
            return this.pF_TextOnPalletLabelField;
        }
        set {
            this.pF_TextOnPalletLabelField = value;
        }
    }
    
    public string PF_TextOnPalletLabelArticle {
        get {
            return this.pF_TextOnPalletLabelArticleField;
        }
        set {
            this.pF_TextOnPalletLabelArticleField = value;
        }
    }
    
    public string PF_ShiftDate {
        get {
            return this.pF_ShiftDateField;
        }
        set {
            this.pF_ShiftDateField = value;
        }
    }
    
    public string PF_ShiftCode {
        get {
            return this.pF_ShiftCodeField;
        }
        set {
            this.pF_ShiftCodeField = value;
        }
    }
    
    public string PF_ShiftLeader {
        get {
            return this.pF_ShiftLeaderField;
        }
        set {
            this.pF_ShiftLeaderField = value;
        }
    }
    
    public string PF_ShiftLeaderID {
        get {
            return this.pF_ShiftLeaderIDField;
        }
        set {
            this.pF_ShiftLeaderIDField = value;
        }
    }
    
    public string PF_SSCCNumber {
        get {
            return this.pF_SSCCNumberField;
        }
        set {
            this.pF_SSCCNumberField = value;
        }
    }
    
    /// <summary>
    /// A weight as text. Neither the decimal separator nor the unit is fixed by this type, so
    /// parsing it with decimal.Parse depends on the culture the reader uses.
    /// </summary>
    public string PF_BoxWeight {
        get {
            return this.pF_BoxWeightField;
        }
        set {
            this.pF_BoxWeightField = value;
        }
    }
    
    /// <summary>
    /// The underscore is part of the element name, PF_Corr_CombinationID, because XmlSerializer
    /// uses the property name unchanged.
    /// </summary>
    public string PF_Corr_CombinationID {
        get {
            return this.pF_Corr_CombinationIDField;
        }
        set {
            this.pF_Corr_CombinationIDField = value;
        }
    }
    
    public string PF_FscCode {
        get {
            return this.pF_FscCodeField;
        }
        set {
            this.pF_FscCodeField = value;
        }
    }
    
    public string PF_FscDescription {
        get {
            return this.pF_FscDescriptionField;
        }
        set {
            this.pF_FscDescriptionField = value;
        }
    }
    
    public string PF_FscPercentage {
        get {
            return this.pF_FscPercentageField;
        }
        set {
            this.pF_FscPercentageField = value;
        }
    }
    
    public string PF_NumLabelsPerPallet {
        get {
            return this.pF_NumLabelsPerPalletField;
        }
        set {
            this.pF_NumLabelsPerPalletField = value;
        }
    }
    
    public string PF_SSCCCounter {
        get {
            return this.pF_SSCCCounterField;
        }
        set {
            this.pF_SSCCCounterField = value;
        }
    }
    
    public string PF_PalletPattern {
        get {
            return this.pF_PalletPatternField;
        }
        set {
            this.pF_PalletPatternField = value;
        }
    }
    
    public string PF_SiteName {
        get {
            return this.pF_SiteNameField;
        }
        set {
            this.pF_SiteNameField = value;
        }
    }
    
    public string PF_SiteDescription {
        get {
            return this.pF_SiteDescriptionField;
        }
        set {
            this.pF_SiteDescriptionField = value;
        }
    }
    
    /// <summary>
    /// Date and time of the pallet arrive as two strings, unlike PF_ProductionDate above; nothing
    /// here checks that they describe the same moment.
    /// </summary>
    public string PF_PalletProductionDate {
        get {
            return this.pF_PalletProductionDateField;
        }
        set {
            this.pF_PalletProductionDateField = value;
        }
    }
    
    public string PF_PalletProductionTime {
        get {
            return this.pF_PalletProductionTimeField;
        }
        set {
            this.pF_PalletProductionTimeField = value;
        }
    }
    
    /// <summary>
    /// Written as a PF_PersFields wrapper that holds one PersField element per entry, e.g.
    /// &lt;PF_PersFields&gt;&lt;PersField FieldName="a" FieldValue="b" /&gt;&lt;/PF_PersFields&gt;.
    /// IsNullable=false means a null entry in the array is skipped on write instead of being
    /// written as a nil element.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute("PersField", IsNullable=false)]
    public DRDataTransferLabelPrintRequestPersField[] PF_PersFields {
        get {
            return this.pF_PersFieldsField;
        }
        set {
            this.pF_PersFieldsField = value;
        }
    }
}

/// <summary>
/// One extra label field as a name and value pair held in two XML attributes. A PersField element
/// that lacks one attribute leaves that property null. Duplicate names are all kept in array order,
/// since nothing here merges or looks them up.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class DRDataTransferLabelPrintRequestPersField {
    
    private string fieldNameField;
    
    private string fieldValueField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string FieldName {
        get {
            return this.fieldNameField;
        }
        set {
            this.fieldNameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string FieldValue {
        get {
            return this.fieldValueField;
        }
        set {
            this.fieldValueField = value;
        }
    }
}

/// <summary>
/// One order sheet message, with each property read from the child element of the same name.
/// IsPallet, PrintLabel and OrderFinished are text rather than booleans, and Quantity and
/// NumPallets are text rather than numbers.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class DRDataTransferOrderSheets {
    
    /// <summary>
    /// Backing fields, null until they are set or until a matching element is read.
    /// </summary>
    private string transactionField;
    
    private string orderNumberField;
    
    private string partNumberField;
    
    private string supplierCodeField;
    
    private string arrivalDateField;
    
    private string quantityField;
    
    private string orderFinishedField;
    
    private string isPalletField;
    
    private string printLabelField;
    
    private string externalSSCCNumberField;
    
    private string numPalletsField;
    
    /// <summary>
    /// No fixed set of values is enforced here; whatever text the message carries is stored,
    /// including its case and spacing.
    /// </summary>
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
            return printLabelField;
        }
        set {
            printLabelField = value;
        }
    }
    /// <summary>
    /// Independent of the SSCCNumber properties on the other types; a value set on this object is
    /// not seen by any other.
    /// </summary>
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

/// <summary>
/// One production record for an order part on a machine. Sequence, Quantity and QuantityOut are
/// text, and nothing ties QuantityOut to Quantity, so a QuantityOut larger than Quantity is stored
/// unchanged.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class DRDataTransferRecordProduction {
    
    /// <summary>
    /// Backing fields; each one is null when its element is missing from the message.
    /// </summary>
    private string transactionField;
    
    private string orderNumberField;
    
    private string partNumberField;
    
    private string machineCodeField;
    
    /// <summary>
    /// A sequence kept as text, so "01" and "1" stay different values here.
    /// </summary>
    private string sequenceField;
    
    private string productionDateField;
    
    private string quantityField;
    
    private string quantityOutField;
    
    private string orderFinishedField;
    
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
    
    public string Sequence {
        get {
            return this.sequenceField;
        }
        set {
            this.sequenceField = value;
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
    
    public string Quantity {
        get {
            return this.quantityField;
        }
        set {
            this.quantityField = value;
        }
    }
    
    public string QuantityOut {
        get {
            return this.quantityOutField;
        }
        set {
            this.quantityOutField = value;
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
}

/// <summary>
/// One pallet record. PalletNumber and PalletID are independent strings, and Cutoff and PrintLabel
/// are text flags, all stored as received.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class DRDataTransferRecordPallet {
    
    private string transactionField;
    
    private string orderNumberField;
    
    private string partNumberField;
    
    private string machineCodeField;
    
    private string quantityField;
    
    private string palletNumberField;
    
    private string palletIDField;
    
    private string productionDateField;
    
    private string printLabelField;
    
    private string cutoffField;
    
    /// <summary>
    /// The lower-case start of the field name has no effect on the XML; the element name comes from
    /// the property, SSCCNumber.
    /// </summary>
    private string sSCCNumberField;
    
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

/// <summary>
/// A request that carries only SSCCNumber. An element without that child is read as an object whose
/// SSCCNumber is null, not as a null object.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class DRDataTransferPalletStatusRequest {
    
    private string sSCCNumberField;
    
    public string SSCCNumber {
        get {
            return this.sSCCNumberField;
        }
        set {
            this.sSCCNumberField = value;
        }
    }
}

/// <summary>
/// One stock line covering material type, supplier, material, location and quantity. Codes and
/// names are separate strings, so a code can arrive without its name.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class DRDataTransferMaterialStock {
    
    private string materialTypeCodeField;
    
    private string materialTypeNameField;
    
    private string supplierCodeField;
    
    private string supplierNameField;
    
    private string materialCodeField;
    
    private string materialNameField;
    
    private string materialLocationField;
    
    /// <summary>
    /// Text like every quantity here; whether to parse it as decimal or int, and with which
    /// culture, is left to the reader.
    /// </summary>
    private string stockQuantityField;
    
    public string MaterialTypeCode {
        get {
            return this.materialTypeCodeField;
        }
        set {
            this.materialTypeCodeField = value;
        }
    }
    
    public string MaterialTypeName {
        get {
            return this.materialTypeNameField;
        }
        set {
            this.materialTypeNameField = value;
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
    
    public string SupplierName {
        get {
            return this.supplierNameField;
        }
        set {
            this.supplierNameField = value;
        }
    }
    
    public string MaterialCode {
        get {
            return this.materialCodeField;
        }
        set {
            this.materialCodeField = value;
        }
    }
    
    public string MaterialName {
        get {
            return this.materialNameField;
        }
        set {
            this.materialNameField = value;
        }
    }
    
    public string MaterialLocation {
        get {
            return this.materialLocationField;
        }
        set {
            this.materialLocationField = value;
        }
    }
    
    public string StockQuantity {
        get {
            return this.stockQuantityField;
        }
        set {
            this.stockQuantityField = value;
        }
    }
}

/// <summary>
/// A paper definition held on a single element. Code, Grammage and PricePerTon are attributes, and
/// Value is the element's text. For example, &lt;X Code="K1" Grammage="125"
/// PricePerTon="640"&gt;text&lt;/X&gt; gives Code "K1", Grammage "125", PricePerTon "640" and Value
/// "text". The element's own name is set wherever this type is used.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class DRDataTransferPaperDefinition { 
    /// <summary>
    /// Backing fields for three attributes and the element text, each null until read or set.
    /// </summary>
    private string codeField;
    
    private string grammageField;
    
    private string pricePerTonField;
    
    private string valueField;
    
    /// <summary>
    /// An absent attribute leaves null. XML attributes have no order, so their order in the message
    /// does not matter.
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
    public string Grammage {
        get {
            return this.grammageField;
        }
        set {
            this.grammageField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string PricePerTon {
        get {
            return this.pricePerTonField;
        }
        set {
            this.pricePerTonField = value;
        }
    }
    
    /// <summary>
    /// XmlText maps the element's character content to this property instead of a child element, so
    /// this type reads no child elements at all.
    /// </summary>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}

/// <summary>
/// One machine schedule entry for an order part. ScheduleDate and ScheduleQuantity are strings, so
/// a date or amount in any layout is accepted and left for the reader to convert.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class DRDataTransferScheduleMachine {
    
    /// <summary>
    /// Backing fields; a missing element leaves its field null, and an empty one gives an empty
    /// string.
    /// </summary>
    private string transactionField;
    
    private string orderNumberField;
    
    private string partNumberField;
    
    private string machineCodeField;
    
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
