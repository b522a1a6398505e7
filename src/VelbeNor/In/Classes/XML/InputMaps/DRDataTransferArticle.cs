/*
 * Holds an article record from an XML data-transfer document as plain objects that XmlSerializer
 * can fill from XML or write back to it. The article type carries mostly string values. It also
 * holds child objects for label types, the board grade and its layers, the product type, three
 * score or tape lists, machines, comments and several arrays. The small nested types hold repeated
 * LabelType and Score entries as XML attributes. No member converts or checks anything: each value
 * stays the raw text of its element or attribute, and an absent element leaves its field null.
 * Parsing, defaults and validation therefore fall to the code that reads these objects.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticle {

        /// <summary>
        /// Each public property without an attribute maps to a child element of the same name, and
        /// XmlSerializer writes them in the order the properties are declared here. Moving a
        /// property therefore changes the element order of any XML produced from this class.
        /// AnonymousType means the type is described inline under the element that holds it rather
        /// than as a named schema type.
        /// </summary>
        private string numberField;

        /// <summary>
        /// Number and InternalNumber are separate elements, both text; nothing here links one to
        /// the other or requires either to be present.
        /// </summary>
        private string internalNumberField;

        private string descriptionField;

        /// <summary>
        /// Kept as text: no number parsing happens here, so a weight written as "1.25" or "1,25"
        /// arrives exactly as written. Any conversion, including the choice of decimal separator,
        /// is up to the reader.
        /// </summary>
        private string boxWeightField;

        /// <summary>
        /// Flag values are strings too, so "true", "1", "Y" or an empty element are all accepted
        /// as-is. An empty element gives an empty string while a missing one gives null, and
        /// callers must handle those two cases themselves.
        /// </summary>
        private string newArticleField;

        private string customerNumberField;

        private string boardGradeField;

        /// <summary>
        /// Sheet and box sizes are plain strings; nothing here ties SheetWidth to BoxWidth or
        /// checks that a size is numeric or positive.
        /// </summary>
        private string sheetWidthField;

        private string sheetLengthField;

        private string boxWidthField;

        private string boxLengthField;

        private string boxHeightField;

        /// <summary>
        /// Stored exactly as given; no path is checked, resolved or opened by this class.
        /// </summary>
        private string drawingPathField;

        private string palletOverallWidthField;

        private string palletOverallLengthField;

        private string palletOverallHeightField;

        /// <summary>
        /// Quantities are text, so a value such as "500" has to be parsed before it can be compared
        /// with QuantityPerBundle. An absent element leaves null, not zero.
        /// </summary>
        private string quantityPerPalletField;

        private string quantityPerBundleField;

        /// <summary>
        /// Restriction flags arrive as raw strings; this class does not enforce them, it only
        /// carries the value from the XML.
        /// </summary>
        private string noQualityChangeAllowedField;

        private string noRoutingChangeAllowedField;

        private string glueStyleField;

        private string palletPatternField;

        private string palletNumLayersField;

        private string strappingField;

        private string wrappingField;

        /// <summary>
        /// The single LabelType and LabelsPerPallet elements on the article sit beside the
        /// LabelTypes list further down, whose entries carry their own LabelType and
        /// LabelsPerPallet attributes. Both can be present in one document, and nothing here makes
        /// them agree.
        /// </summary>
        private string labelTypeField;

        private string labelsPerPalletField;

        private string palletizerCodeField;

        /// <summary>
        /// Bundle counts across width and length are separate text values. Values of "3" and "4"
        /// stay strings until parsed, and nothing here combines them or checks them against
        /// QuantityPerPallet.
        /// </summary>
        private string palletNumBundlesWidthField;

        private string palletNumBundlesLengthField;

        private string noPalletsPerPalletField;

        private string palletTypeField;

        private string palletDescriptionField;

        private string palletWidthField;

        private string palletLengthField;

        private string formatChangeOptionField;

        private string scoreGapField;

        /// <summary>
        /// Null when the document has no LabelTypes element; when present it wraps repeated
        /// LabelType children, as mapped by DRDataTransferArticleLabelTypes.
        /// </summary>
        private DRDataTransferArticleLabelTypes labelTypesField;

        /// <summary>
        /// Null when no BoardGradeDefinition element is present, so readers need a null check
        /// before walking into its layers, even if BoardGrade above has a value.
        /// </summary>
        private DRDataTransferArticleBoardGradeDefinition boardGradeDefinitionField;

        private string noTrimRequiredField;

        /// <summary>
        /// FscRequired and FscCertificate are separate elements; a document may send either one
        /// without the other.
        /// </summary>
        private string fscRequiredField;

        private DRDataTransferArticleFscCertificate fscCertificateField;

        /// <summary>
        /// Null when the ProductType element is missing, independently of every other child object
        /// here.
        /// </summary>
        private DRDataTransferArticleProductType productTypeField;

        /// <summary>
        /// Each of the three score and tape holders is its own type, so the three lists stay
        /// distinct elements even though their entries share the same Measure and Type shape.
        /// </summary>
        private DRDataTransferArticleScoresOnCorrugator scoresOnCorrugatorField;

        private DRDataTransferArticleTapesOnCorrugator tapesOnCorrugatorField;

        private DRDataTransferArticleScoresOnConversion scoresOnConversionField;

        /// <summary>
        /// Written as a Routings wrapper element with one Routing child per entry, because of the
        /// XmlArrayItem attribute on the Routings property.
        /// </summary>
        private DRDataTransferArticleRouting[] routingsField;

        private DRDataTransferArticleMachines machinesField;

        private DRDataTransferArticleComments commentsField;

        private DRDataTransferArticleDynaComment[] dynaCommentsField;

        private DRDataTransferArticlePersField[] persFieldsField;

        /// <summary>
        /// Declared last, so it is written after PersFields; its position matters to any consumer
        /// that reads elements strictly in sequence.
        /// </summary>
        private string palletRotationField;

        /// <remarks/>
        public string Number {
            // Like every accessor in these classes, this getter and setter only store and return
            // the field, with no trimming, validation or change notification. Setting null means
            // the element is left out when the object is written.
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }

        /// <remarks/>
        public string InternalNumber {
            get {
                return this.internalNumberField;
            }
            set {
                this.internalNumberField = value;
            }
        }

        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public string BoxWeight {
            get {
                return this.boxWeightField;
            }
            set {
                this.boxWeightField = value;
            }
        }

        /// <remarks/>
        public string NewArticle {
            get {
                return this.newArticleField;
            }
            set {
                this.newArticleField = value;
            }
        }

        /// <remarks/>
        public string CustomerNumber {
            get {
                return this.customerNumberField;
            }
            set {
                this.customerNumberField = value;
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
        public string SheetWidth {
            get {
                return this.sheetWidthField;
            }
            set {
                this.sheetWidthField = value;
            }
        }

        /// <remarks/>
        public string SheetLength {
            get {
                return this.sheetLengthField;
            }
            set {
                this.sheetLengthField = value;
            }
        }

        /// <remarks/>
        public string BoxWidth {
            get {
                return this.boxWidthField;
            }
            set {
                this.boxWidthField = value;
            }
        }

        /// <remarks/>
        public string BoxLength {
            get {
                return this.boxLengthField;
            }
            set {
                this.boxLengthField = value;
            }
        }

        /// <remarks/>
        public string BoxHeight {
            get {
                return this.boxHeightField;
            }
            set {
                this.boxHeightField = value;
            }
        }

        /// <remarks/>
        public string DrawingPath {
            get {
                return this.drawingPathField;
            }
            set {
                this.drawingPathField = value;
            }
        }

        /// <remarks/>
        public string PalletOverallWidth {
            get {
                return this.palletOverallWidthField;
            }
            set {
                this.palletOverallWidthField = value;
            }
        }

        /// <remarks/>
        public string PalletOverallLength {
            get {
                return this.palletOverallLengthField;
            }
            set {
                this.palletOverallLengthField = value;
            }
        }

        /// <remarks/>
        public string PalletOverallHeight {
            get {
                return this.palletOverallHeightField;
            }
            set {
                this.palletOverallHeightField = value;
            }
        }

        /// <remarks/>
        public string QuantityPerPallet {
            get {
                return this.quantityPerPalletField;
            }
            set {
                this.quantityPerPalletField = value;
            }
        }

        /// <remarks/>
        public string QuantityPerBundle {
            get {
                return this.quantityPerBundleField;
            }
            set {
                this.quantityPerBundleField = value;
            }
        }

        /// <remarks/>
        public string NoQualityChangeAllowed {
            get {
                return this.noQualityChangeAllowedField;
            }
            set {
                this.noQualityChangeAllowedField = value;
            }
        }

        /// <remarks/>
        public string NoRoutingChangeAllowed {
            get {
                return this.noRoutingChangeAllowedField;
            }
            set {
                this.noRoutingChangeAllowedField = value;
            }
        }

        /// <remarks/>
        public string GlueStyle {
            get {
                return this.glueStyleField;
            }
            set {
                this.glueStyleField = value;
            }
        }

        /// <remarks/>
        public string PalletPattern {
            get {
                return this.palletPatternField;
            }
            set {
                this.palletPatternField = value;
            }
        }

        /// <remarks/>
        public string PalletNumLayers {
            get {
                return this.palletNumLayersField;
            }
            set {
                this.palletNumLayersField = value;
            }
        }

        /// <remarks/>
        public string Strapping {
            get {
                return this.strappingField;
            }
            set {
                this.strappingField = value;
            }
        }

        /// <remarks/>
        public string Wrapping {
            get {
                return this.wrappingField;
            }
            set {
                this.wrappingField = value;
            }
        }

        /// <remarks/>
        public string LabelType {
            get {
                return this.labelTypeField;
            }
            set {
                this.labelTypeField = value;
            }
        }

        /// <remarks/>
        public string LabelsPerPallet {
            get {
                return this.labelsPerPalletField;
            }
            set {
                this.labelsPerPalletField = value;
            }
        }

        /// <remarks/>
        public string PalletizerCode {
            get {
                return this.palletizerCodeField;
            }
            set {
                this.palletizerCodeField = value;
            }
        }

        /// <remarks/>
        public string PalletNumBundlesWidth {
            get {
                return this.palletNumBundlesWidthField;
            }
            set {
                this.palletNumBundlesWidthField = value;
            }
        }

        /// <remarks/>
        public string PalletNumBundlesLength {
            get {
                return this.palletNumBundlesLengthField;
            }
            set {
                this.palletNumBundlesLengthField = value;
            }
        }

        /// <remarks/>
        public string NoPalletsPerPallet {
            get {
                return this.noPalletsPerPalletField;
            }
            set {
                this.noPalletsPerPalletField = value;
            }
        }

        /// <remarks/>
        public string PalletType {
            get {
                return this.palletTypeField;
            }
            set {
                this.palletTypeField = value;
            }
        }

        /// <remarks/>
        public string PalletDescription {
            get {
                return this.palletDescriptionField;
            }
            set {
                this.palletDescriptionField = value;
            }
        }

        /// <remarks/>
        public string PalletWidth {
            get {
                return this.palletWidthField;
            }
            set {
                this.palletWidthField = value;
            }
        }

        /// <remarks/>
        public string PalletLength {
            get {
                return this.palletLengthField;
            }
            set {
                this.palletLengthField = value;
            }
        }

        /// <remarks/>
        public string FormatChangeOption {
            get {
                return this.formatChangeOptionField;
            }
            set {
                this.formatChangeOptionField = value;
            }
        }

        /// <remarks/>
        public string ScoreGap {
            get {
                return this.scoreGapField;
            }
            set {
                this.scoreGapField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleLabelTypes LabelTypes {
            get {
                return this.labelTypesField;
            }
            set {
                this.labelTypesField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleBoardGradeDefinition BoardGradeDefinition {
            get {
                return this.boardGradeDefinitionField;
            }
            set {
                this.boardGradeDefinitionField = value;
            }
        }

        /// <remarks/>
        public string NoTrimRequired {
            get {
                return this.noTrimRequiredField;
            }
            set {
                this.noTrimRequiredField = value;
            }
        }

        /// <remarks/>
        public string FscRequired {
            get {
                return this.fscRequiredField;
            }
            set {
                this.fscRequiredField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleFscCertificate FscCertificate {
            get {
                return this.fscCertificateField;
            }
            set {
                this.fscCertificateField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleProductType ProductType {
            get {
                return this.productTypeField;
            }
            set {
                this.productTypeField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleScoresOnCorrugator ScoresOnCorrugator {
            get {
                return this.scoresOnCorrugatorField;
            }
            set {
                this.scoresOnCorrugatorField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleTapesOnCorrugator TapesOnCorrugator {
            get {
                return this.tapesOnCorrugatorField;
            }
            set {
                this.tapesOnCorrugatorField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleScoresOnConversion ScoresOnConversion {
            get {
                return this.scoresOnConversionField;
            }
            set {
                this.scoresOnConversionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Routing", IsNullable = false)]
        public DRDataTransferArticleRouting[] Routings {
            // When writing, a null array omits the Routings element entirely, while an empty array
            // still writes an empty Routings wrapper.
            get {
                return this.routingsField;
            }
            set {
                this.routingsField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleMachines Machines {
            get {
                return this.machinesField;
            }
            set {
                this.machinesField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleComments Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("DynaComment", IsNullable = false)]
        public DRDataTransferArticleDynaComment[] DynaComments {
            // Same wrapper pattern as Routings, with a DynaComments element containing DynaComment
            // children. Because IsNullable is false, null entries in the array are skipped when
            // writing rather than written as nil elements.
            get {
                return this.dynaCommentsField;
            }
            set {
                this.dynaCommentsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("PersField", IsNullable = false)]
        public DRDataTransferArticlePersField[] PersFields {
            // PersFields follows the same wrapper pattern with PersField children; the array keeps
            // the order in which the children appear in the XML.
            get {
                return this.persFieldsField;
            }
            set {
                this.persFieldsField = value;
            }
        }

        /// <remarks/>
        public string PalletRotation {
            get {
                return this.palletRotationField;
            }
            set {
                this.palletRotationField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleLabelTypes {

        /// <summary>
        /// Unlike Routings, the XmlElement attribute on LabelType flattens the array. Each
        /// LabelType element sits directly inside LabelTypes with no extra wrapper, and every such
        /// child becomes one array entry in document order.
        /// </summary>
        private DRDataTransferArticleLabelTypesLabelType[] labelTypeField;

        /// <summary>
        /// ForEach is read from an attribute on the LabelTypes element itself, not from its
        /// children; its meaning is left to the reader.
        /// </summary>
        private string forEachField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("LabelType")]
        public DRDataTransferArticleLabelTypesLabelType[] LabelType {
            get {
                return this.labelTypeField;
            }
            set {
                this.labelTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach {
            get {
                return this.forEachField;
            }
            set {
                this.forEachField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleLabelTypesLabelType {

        /// <summary>
        /// Both values are attributes of one LabelType element. For example, LabelType="A"
        /// LabelsPerPallet="2" gives the strings "A" and "2", and an omitted attribute leaves its
        /// field null.
        /// </summary>
        private string labelTypeField;

        private string labelsPerPalletField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LabelType {
            get {
                return this.labelTypeField;
            }
            set {
                this.labelTypeField = value;
            }
        }

        /// <remarks/>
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

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleBoardGradeDefinition {

        /// <summary>
        /// Describes the board grade as a stack of parts: OuterLiner, then up to three Flute and
        /// InnerLiner pairs, each its own type. A reader should expect any of the later layers to
        /// be null when the document leaves them out.
        /// </summary>
        private string descriptionField;

        private string fluteTypeField;

        private DRDataTransferArticleBoardGradeDefinitionOuterLiner outerLinerField;

        private DRDataTransferArticleBoardGradeDefinitionFlute1 flute1Field;

        private DRDataTransferArticleBoardGradeDefinitionInnerLiner1 innerLiner1Field;

        private DRDataTransferArticleBoardGradeDefinitionFlute2 flute2Field;

        private DRDataTransferArticleBoardGradeDefinitionInnerLiner2 innerLiner2Field;

        private DRDataTransferArticleBoardGradeDefinitionFlute3 flute3Field;

        private DRDataTransferArticleBoardGradeDefinitionInnerLiner3 innerLiner3Field;

        /// <summary>
        /// IsWaterproof is kept as text like the other flags in these classes.
        /// </summary>
        private string isWaterproofField;

        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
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
        public DRDataTransferArticleBoardGradeDefinitionOuterLiner OuterLiner {
            get {
                return this.outerLinerField;
            }
            set {
                this.outerLinerField = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleBoardGradeDefinitionFlute1 Flute1 {
            get {
                return this.flute1Field;
            }
            set {
                this.flute1Field = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleBoardGradeDefinitionInnerLiner1 InnerLiner1 {
            get {
                return this.innerLiner1Field;
            }
            set {
                this.innerLiner1Field = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleBoardGradeDefinitionFlute2 Flute2 {
            get {
                return this.flute2Field;
            }
            set {
                this.flute2Field = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleBoardGradeDefinitionInnerLiner2 InnerLiner2 {
            get {
                return this.innerLiner2Field;
            }
            set {
                this.innerLiner2Field = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleBoardGradeDefinitionFlute3 Flute3 {
            get {
                return this.flute3Field;
            }
            set {
                this.flute3Field = value;
            }
        }

        /// <remarks/>
        public DRDataTransferArticleBoardGradeDefinitionInnerLiner3 InnerLiner3 {
            get {
                return this.innerLiner3Field;
            }
            set {
                this.innerLiner3Field = value;
            }
        }

        public string IsWaterproof {
            // This property has no XML attribute and no remarks, but being public it is still
            // serialized as an IsWaterproof element. It is written after InnerLiner3 because it is
            // declared last.
            get => isWaterproofField;
            set => isWaterproofField = value;
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleProductType {

        /// <summary>
        /// Four plain child elements. ColorCode and DisplayChar are kept as the raw strings from
        /// the document, with no check on length or format.
        /// </summary>
        private string codeField;

        private string displayCharField;

        private string descriptionField;

        private string colorCodeField;

        /// <remarks/>
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }

        /// <remarks/>
        public string DisplayChar {
            get {
                return this.displayCharField;
            }
            set {
                this.displayCharField = value;
            }
        }

        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public string ColorCode {
            get {
                return this.colorCodeField;
            }
            set {
                this.colorCodeField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleScoresOnCorrugator {

        /// <summary>
        /// Scores are flattened like LabelTypes: repeated Score elements directly under
        /// ScoresOnCorrugator fill this array in document order. The ForEach attribute belongs to
        /// the wrapper element.
        /// </summary>
        private DRDataTransferArticleScoresOnCorrugatorScore[] scoreField;

        private string forEachField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Score")]
        public DRDataTransferArticleScoresOnCorrugatorScore[] Score {
            get {
                return this.scoreField;
            }
            set {
                this.scoreField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach {
            get {
                return this.forEachField;
            }
            set {
                this.forEachField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleScoresOnCorrugatorScore {

        /// <summary>
        /// Measure and Type are attributes of each Score element, so Measure="120" yields the
        /// string "120"; summing or ordering score positions needs parsing first.
        /// </summary>
        private string measureField;

        private string typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Measure {
            get {
                return this.measureField;
            }
            set {
                this.measureField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleTapesOnCorrugator {

        /// <summary>
        /// The tape list also names its entries Score, so its children look the same as corrugator
        /// scores and are told apart only by their parent element, TapesOnCorrugator.
        /// </summary>
        private DRDataTransferArticleTapesOnCorrugatorScore[] scoreField;

        private string forEachField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Score")]
        public DRDataTransferArticleTapesOnCorrugatorScore[] Score {
            get {
                return this.scoreField;
            }
            set {
                this.scoreField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach {
            get {
                return this.forEachField;
            }
            set {
                this.forEachField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleTapesOnCorrugatorScore {

        /// <summary>
        /// Same attribute pair as the score entry types, but a separate class, so each parent
        /// element has its own item type.
        /// </summary>
        private string measureField;

        private string typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Measure {
            get {
                return this.measureField;
            }
            set {
                this.measureField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleScoresOnConversion {

        /// <summary>
        /// Conversion scores follow the same flattened Score list and ForEach attribute as the
        /// corrugator scores, but live under their own ScoresOnConversion element.
        /// </summary>
        private DRDataTransferArticleScoresOnConversionScore[] scoreField;

        private string forEachField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Score")]
        public DRDataTransferArticleScoresOnConversionScore[] Score {
            get {
                return this.scoreField;
            }
            set {
                this.scoreField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach {
            get {
                return this.forEachField;
            }
            set {
                this.forEachField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleScoresOnConversionScore {

        /// <summary>
        /// Score entry for conversion; Measure and Type are unparsed attribute text, null when the
        /// attribute is absent.
        /// </summary>
        private string measureField;

        private string typeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Measure {
            get {
                return this.measureField;
            }
            set {
                this.measureField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }
}
