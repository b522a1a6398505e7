/*
 * Maps an article data-transfer XML document onto plain objects for
 * System.Xml.Serialization.XmlSerializer. Each class mirrors one element, each property maps to an
 * XML attribute or a child element, and every leaf value is held as a string. Nested elements map
 * to nested objects. A routing list holds attribute-only TMachine entries, and a machines list
 * holds TMachine entries whose child elements carry speeds, pallet figures, and nested lists of
 * materials, ink colours and comments, plus an ArticleData block. Article-level comment,
 * dyna-comment and name/value field classes sit alongside these. No class holds logic or shared
 * state, and any field whose attribute or element is absent from the input stays null.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleRouting
    {

        /// <summary>
        /// Holds every TMachine child of the routing element, one array item each, in document
        /// order. The XmlElementAttribute on the property makes these items direct children rather
        /// than children of a wrapper element. The field has no initializer, so it is null until
        /// the serializer or a caller assigns it. Any loop over TMachine therefore needs a null
        /// check first.
        /// </summary>
        private DRDataTransferArticleRoutingTMachine[] tMachineField;

        /// <summary>
        /// Read from a ForEach attribute on the routing element itself. The value is raw text, and
        /// nothing in these classes interprets it or ties it to the TMachine items. When the field
        /// is null, the serializer leaves the attribute out of the written XML.
        /// </summary>
        private string forEachField;

        /// <summary>
        /// The string argument fixes the XML name as TMachine, whatever this property is called.
        /// Renaming the property therefore leaves the document format unchanged. Changing the
        /// argument would instead make items in existing documents go unread.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("TMachine")]
        public DRDataTransferArticleRoutingTMachine[] TMachine
        {
            // The serializer only maps properties that have both a public getter and a public
            // setter. Dropping this setter would stop the value from being filled on
            // deserialization.
            get
            {
                return this.tMachineField;
            }
            // Stores the caller's array reference as given, not a copy. Later changes to that
            // array by the caller show through this property, and the next serialization writes
            // them out.
            set
            {
                this.tMachineField = value;
            }
        }

        /// <summary>
        /// With no name argument, the attribute takes the property's own name. Renaming ForEach
        /// therefore changes the attribute the serializer looks for. Input still using the old name
        /// would then deserialize with this value null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach
        {
            get
            {
                return this.forEachField;
            }
            set
            {
                this.forEachField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleRoutingTMachine
    {

        /// <summary>
        /// Has the same XML element name as the machines-list TMachine but an attribute-only shape:
        /// Code, NumberIn and NumberOut all sit on the element tag, and no child elements are
        /// mapped. The serializer picks this class or the other purely from which member holds the
        /// item. The two classes cannot be swapped, and data does not move between them without
        /// copying property by property.
        /// </summary>
        private string codeField;

        /// <summary>
        /// Held as text, so a non-numeric value deserializes without error. Any numeric parsing,
        /// and its culture and failure handling, is left to the caller that reads it.
        /// </summary>
        private string numberInField;

        /// <summary>
        /// NumberIn and NumberOut are independent attributes. Nothing here checks that either is
        /// present, or that one relates to the other.
        /// </summary>
        private string numberOutField;

        /// <summary>
        /// There is no uniqueness check on Code. Two routing entries with the same Code both
        /// survive as separate array items, in the order they appear in the document.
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
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleMachines
    {

        /// <summary>
        /// Uses the same layout as the routing wrapper, flat TMachine items plus a ForEach
        /// attribute. Its items are DRDataTransferArticleMachinesTMachine, so entries read here
        /// carry the full per-machine detail instead of the routing numbers. AnonymousType on every
        /// class means no class name appears in the XML: element names come only from the member
        /// that holds each object.
        /// </summary>
        private DRDataTransferArticleMachinesTMachine[] tMachineField;

        /// <summary>
        /// This ForEach is separate from the routing list's ForEach. Each wrapper keeps its own
        /// copy, and nothing keeps the two equal.
        /// </summary>
        private string forEachField;

        [System.Xml.Serialization.XmlElementAttribute("TMachine")]
        public DRDataTransferArticleMachinesTMachine[] TMachine
        {
            get
            {
                return this.tMachineField;
            }
            set
            {
                this.tMachineField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach
        {
            get
            {
                return this.forEachField;
            }
            set
            {
                this.forEachField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleMachinesTMachine
    {

        /// <summary>
        /// Unlike the routing TMachine, most members here carry no XmlAttributeAttribute, so each
        /// maps to a child element named after its property. For example,
        /// &lt;AverageSpeed&gt;120&lt;/AverageSpeed&gt; sets this field to the text "120". Code is
        /// the one member stored as an attribute. A missing child element leaves its field null,
        /// and a null field is omitted when writing.
        /// </summary>
        private string averageSpeedField;

        private string averageSetupTimeField;

        /// <summary>
        /// TargetSpeed and AverageSpeed are separate strings. No code here compares them or derives
        /// one from the other.
        /// </summary>
        private string targetSpeedField;

        /// <summary>
        /// A second QuantityPerPallet lives in ArticleData. The two are distinct elements at
        /// different depths, &lt;TMachine&gt;&lt;QuantityPerPallet&gt; versus
        /// &lt;TMachine&gt;&lt;ArticleData&gt;&lt;QuantityPerPallet&gt;. Nothing keeps them equal,
        /// so code reading one must decide which one it means.
        /// </summary>
        private string quantityPerPalletField;

        private string numStacksPerPalletField;

        private string areaPerProductOutField;

        /// <summary>
        /// The nested object fields start null and are only filled when their element appears.
        /// Reaching a single material therefore goes through Materials and then TMaterial, and
        /// either step can be null.
        /// </summary>
        private DRDataTransferArticleMachinesTMachineMaterials materialsField;

        private DRDataTransferArticleMachinesTMachineInkColors inkColorsField;

        private DRDataTransferArticleMachinesTMachineComments commentsField;

        /// <summary>
        /// Materials, InkColors and Comments each wrap their items in a class that also carries a
        /// ForEach attribute. The dyna-comment list is a bare array instead: the
        /// XmlArrayItemAttribute on its property supplies a wrapper element, but that wrapper has
        /// no class and so no ForEach.
        /// </summary>
        private DRDataTransferArticleMachinesTMachineDynaComment[] dynaCommentsField;

        /// <summary>
        /// Pallet and packing details sit in this single nested ArticleData object, not directly on
        /// the machine. The whole block is null when the document has no ArticleData element under
        /// this TMachine.
        /// </summary>
        private DRDataTransferArticleMachinesTMachineArticleData articleDataField;

        private string codeField;

        /// <summary>
        /// The element name comes from the property name. Renaming AverageSpeed to Speed would make
        /// the serializer look for &lt;Speed&gt;, so existing documents would deserialize with this
        /// value null. Written output would use the new name as well.
        /// </summary>
        public string AverageSpeed
        {
            get
            {
                return this.averageSpeedField;
            }
            set
            {
                this.averageSpeedField = value;
            }
        }

        public string AverageSetupTime
        {
            get
            {
                return this.averageSetupTimeField;
            }
            set
            {
                this.averageSetupTimeField = value;
            }
        }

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

        public string QuantityPerPallet
        {
            get
            {
                return this.quantityPerPalletField;
            }
            set
            {
                this.quantityPerPalletField = value;
            }
        }

        public string NumStacksPerPallet
        {
            get
            {
                return this.numStacksPerPalletField;
            }
            set
            {
                this.numStacksPerPalletField = value;
            }
        }

        public string AreaPerProductOut
        {
            get
            {
                return this.areaPerProductOutField;
            }
            set
            {
                this.areaPerProductOutField = value;
            }
        }

        /// <summary>
        /// The child element is named Materials, and its items come from TMaterial elements inside
        /// it. Both the wrapper and the item array must be present before any material is
        /// reachable.
        /// </summary>
        public DRDataTransferArticleMachinesTMachineMaterials Materials
        {
            get
            {
                return this.materialsField;
            }
            set
            {
                this.materialsField = value;
            }
        }

        public DRDataTransferArticleMachinesTMachineInkColors InkColors
        {
            get
            {
                return this.inkColorsField;
            }
            set
            {
                this.inkColorsField = value;
            }
        }

        public DRDataTransferArticleMachinesTMachineComments Comments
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
        /// Maps to a &lt;DynaComments&gt; wrapper that holds one &lt;DynaComment&gt; element per
        /// item: the property name gives the wrapper element and the argument gives each item's
        /// name. IsNullable = false means items are never written with xsi:nil, so a null entry in
        /// the array produces no item element on output.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("DynaComment", IsNullable = false)]
        public DRDataTransferArticleMachinesTMachineDynaComment[] DynaComments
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

        public DRDataTransferArticleMachinesTMachineArticleData ArticleData
        {
            get
            {
                return this.articleDataField;
            }
            set
            {
                this.articleDataField = value;
            }
        }

        /// <summary>
        /// Code is the only value on this element stored as an XML attribute, so it appears as
        /// &lt;TMachine Code="..."&gt;. Every other member is a child element. Changing Code to
        /// element form would change the document shape, and existing files would then deserialize
        /// with Code null.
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
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleMachinesTMachineMaterials
    {

        /// <summary>
        /// Each &lt;TMaterial&gt; child becomes one array item, in document order. This list and
        /// its ForEach attribute are independent of the machine's InkColors and Comments lists.
        /// </summary>
        private DRDataTransferArticleMachinesTMachineMaterialsTMaterial[] tMaterialField;

        /// <summary>
        /// A ForEach attribute on the Materials element. It is text only, and nothing here reads it
        /// when the items are deserialized.
        /// </summary>
        private string forEachField;

        [System.Xml.Serialization.XmlElementAttribute("TMaterial")]
        public DRDataTransferArticleMachinesTMachineMaterialsTMaterial[] TMaterial
        {
            get
            {
                return this.tMaterialField;
            }
            set
            {
                this.tMaterialField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach
        {
            get
            {
                return this.forEachField;
            }
            set
            {
                this.forEachField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleMachinesTMachineMaterialsTMaterial
    {

        /// <summary>
        /// All ten values are attributes, so a material is a single element such as &lt;TMaterial
        /// Type="..." Number="..."/&gt;. Child elements inside a TMaterial are not mapped by this
        /// class, and the serializer skips them by default.
        /// </summary>
        private string typeField;

        private string numberField;

        private string drawingPathField;

        /// <summary>
        /// PassNumber also appears on ink colours. Both are free text, and no code here matches a
        /// material to an ink by this value.
        /// </summary>
        private string passNumberField;

        private string descriptionField;

        private string locationField;

        /// <summary>
        /// NumberRequired is a count held as text. A blank or non-numeric value reads in without
        /// error, and the caller must handle it when converting.
        /// </summary>
        private string numberRequiredField;

        /// <summary>
        /// Sequence is only text. The serializer keeps materials in document order, not sorted by
        /// this value. A sort on the string would compare character by character, so "10" sorts
        /// before "9" unless the values are parsed first.
        /// </summary>
        private string sequenceField;

        /// <summary>
        /// Flag-like values are strings, not bool, so the serializer accepts any text here, such as
        /// "True", "1" or "Y", without failing. A caller testing them must decide which spellings
        /// count as set. An absent attribute gives null, not false.
        /// </summary>
        private string isUnavailableField;

        private string isUndefinedField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Number
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
            }
        }

        /// <summary>
        /// Carried as opaque text. Nothing here checks that it names an existing file or changes
        /// its path separators.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DrawingPath
        {
            get
            {
                return this.drawingPathField;
            }
            set
            {
                this.drawingPathField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PassNumber
        {
            get
            {
                return this.passNumberField;
            }
            set
            {
                this.passNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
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

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Location
        {
            get
            {
                return this.locationField;
            }
            set
            {
                this.locationField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NumberRequired
        {
            get
            {
                return this.numberRequiredField;
            }
            set
            {
                this.numberRequiredField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Sequence
        {
            get
            {
                return this.sequenceField;
            }
            set
            {
                this.sequenceField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IsUnavailable
        {
            get
            {
                return this.isUnavailableField;
            }
            set
            {
                this.isUnavailableField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IsUndefined
        {
            get
            {
                return this.isUndefinedField;
            }
            set
            {
                this.isUndefinedField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleMachinesTMachineInkColors
    {

        /// <summary>
        /// Each &lt;TInkColor&gt; child becomes one array item, in document order. The ForEach
        /// attribute beside it belongs to this ink list only.
        /// </summary>
        private DRDataTransferArticleMachinesTMachineInkColorsTInkColor[] tInkColorField;

        private string forEachField;

        [System.Xml.Serialization.XmlElementAttribute("TInkColor")]
        public DRDataTransferArticleMachinesTMachineInkColorsTInkColor[] TInkColor
        {
            get
            {
                return this.tInkColorField;
            }
            set
            {
                this.tInkColorField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach
        {
            get
            {
                return this.forEachField;
            }
            set
            {
                this.forEachField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleMachinesTMachineInkColorsTInkColor
    {

        /// <summary>
        /// Seven attribute values, all text, on a single TInkColor element. InkName and ShortName
        /// are separate attributes, and neither is derived from the other when one is missing.
        /// </summary>
        private string inkNameField;

        private string shortNameField;

        private string passNumberField;

        /// <summary>
        /// Text exactly as read from the document. No scaling or unit handling is applied here, so
        /// any arithmetic on it, and the parsing it needs, happens in the caller.
        /// </summary>
        private string weightPer1000Field;

        private string aniloxRollerField;

        private string inkLocationField;

        /// <summary>
        /// DefaultPrintUnit is read like the other ink attributes, and nothing here checks it
        /// against the machine it belongs to.
        /// </summary>
        private string defaultPrintUnitField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InkName
        {
            get
            {
                return this.inkNameField;
            }
            set
            {
                this.inkNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShortName
        {
            get
            {
                return this.shortNameField;
            }
            set
            {
                this.shortNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PassNumber
        {
            get
            {
                return this.passNumberField;
            }
            set
            {
                this.passNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WeightPer1000
        {
            get
            {
                return this.weightPer1000Field;
            }
            set
            {
                this.weightPer1000Field = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AniloxRoller
        {
            get
            {
                return this.aniloxRollerField;
            }
            set
            {
                this.aniloxRollerField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InkLocation
        {
            get
            {
                return this.inkLocationField;
            }
            set
            {
                this.inkLocationField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DefaultPrintUnit
        {
            get
            {
                return this.defaultPrintUnitField;
            }
            set
            {
                this.defaultPrintUnitField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleMachinesTMachineComments
    {

        /// <summary>
        /// Comment items use the element name Comment inside a Comments wrapper that has its own
        /// ForEach attribute. DynaComments on the same machine differs: it has a wrapper element
        /// but no wrapper class.
        /// </summary>
        private DRDataTransferArticleMachinesTMachineCommentsComment[] commentField;

        private string forEachField;

        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public DRDataTransferArticleMachinesTMachineCommentsComment[] Comment
        {
            get
            {
                return this.commentField;
            }
            set
            {
                this.commentField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach
        {
            get
            {
                return this.forEachField;
            }
            set
            {
                this.forEachField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleMachinesTMachineCommentsComment
    {

        /// <summary>
        /// All eight ShowIn and ShowOn values, plus the type and the text, are attributes on one
        /// &lt;Comment&gt; element. The flags are strings, so the serializer accepts any text in
        /// them. Three more classes repeat this ten-attribute shape as separate types. Moving a
        /// comment from one list to another means copying each property, since the types are not
        /// assignable to each other.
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
        /// CommentType is free text. Nothing here restricts it to a set of values or uses it to
        /// pick which flags apply.
        /// </summary>
        private string commentTypeField;

        /// <summary>
        /// CommentText is an attribute, so an XML parser normalizes literal line breaks and tabs in
        /// it to spaces. Multi-line text survives a round trip only when its line breaks are
        /// written as character references.
        /// </summary>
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

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleMachinesTMachineDynaComment
    {

        /// <summary>
        /// Matches the machine Comment class field for field, but it is reached through the
        /// DynaComments wrapper element rather than through a Comments class. Code that handles
        /// both lists must treat them as two unrelated types.
        /// </summary>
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

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleMachinesTMachineArticleData
    {

        /// <summary>
        /// None of these fields is marked as an attribute, so each value is read from a child
        /// element named after its property inside &lt;ArticleData&gt;. All 26 elements are
        /// optional to the serializer. Any subset may be present, and the rest stay null.
        /// </summary>
        private string quantityPerPalletAltField;

        private string quantityPerPalletField;

        private string quantityPerBundleField;

        private string palletTypeField;

        private string palletDescriptionField;

        /// <summary>
        /// PalletWidth and PalletOverallWidth are separate elements. No code here computes the
        /// overall size from bundle counts or layers, or checks one value against the other.
        /// </summary>
        private string palletWidthField;

        private string palletLengthField;

        private string palletWeightField;

        private string palletizerCodeField;

        /// <summary>
        /// The TopPallet values repeat the Pallet type, description, size and weight set. They are
        /// filled independently, so a document can give a top pallet type with no sizes, leaving
        /// those fields null.
        /// </summary>
        private string topPalletTypeField;

        private string topPalletDescriptionField;

        private string topPalletWidthField;

        private string topPalletLengthField;

        private string topPalletWeightField;

        /// <summary>
        /// NoPalletsPerPallet and NoTopPalletsPerPallet are separate counts held as text. Neither
        /// is checked against the pallet or top-pallet type fields.
        /// </summary>
        private string noPalletsPerPalletField;

        private string noTopPalletsPerPalletField;

        private string strappingField;

        private string wrappingField;

        private string palletPatternField;

        /// <summary>
        /// The bundle counts and the layer count are stored as text, just as read. Any caller that
        /// combines them must parse each one first, and nothing here compares them with
        /// QuantityPerPallet or QuantityPerBundle.
        /// </summary>
        private string palletNumBundlesWidthField;

        private string palletNumBundlesLengthField;

        private string palletNumLayersField;

        private string palletOverallWidthField;

        private string palletOverallLengthField;

        private string palletOverallHeightField;

        private string palletRotationField;

        /// <summary>
        /// Each property here only returns or replaces its backing field, with no validation or
        /// change notification. A value set through it is written back out as the same text.
        /// </summary>
        public string QuantityPerPalletAlt
        {
            get
            {
                return this.quantityPerPalletAltField;
            }
            set
            {
                this.quantityPerPalletAltField = value;
            }
        }

        public string QuantityPerPallet
        {
            get
            {
                return this.quantityPerPalletField;
            }
            set
            {
                this.quantityPerPalletField = value;
            }
        }

        public string QuantityPerBundle
        {
            get
            {
                return this.quantityPerBundleField;
            }
            set
            {
                this.quantityPerBundleField = value;
            }
        }

        public string PalletType
        {
            get
            {
                return this.palletTypeField;
            }
            set
            {
                this.palletTypeField = value;
            }
        }

        public string PalletDescription
        {
            get
            {
                return this.palletDescriptionField;
            }
            set
            {
                this.palletDescriptionField = value;
            }
        }

        public string PalletWidth
        {
            get
            {
                return this.palletWidthField;
            }
            set
            {
                this.palletWidthField = value;
            }
        }

        public string PalletLength
        {
            get
            {
                return this.palletLengthField;
            }
            set
            {
                this.palletLengthField = value;
            }
        }

        public string PalletWeight
        {
            get
            {
                return this.palletWeightField;
            }
            set
            {
                this.palletWeightField = value;
            }
        }

        public string PalletizerCode
        {
            get
            {
                return this.palletizerCodeField;
            }
            set
            {
                this.palletizerCodeField = value;
            }
        }

        public string TopPalletType
        {
            get
            {
                return this.topPalletTypeField;
            }
            set
            {
                this.topPalletTypeField = value;
            }
        }

        public string TopPalletDescription
        {
            get
            {
                return this.topPalletDescriptionField;
            }
            set
            {
                this.topPalletDescriptionField = value;
            }
        }

        public string TopPalletWidth
        {
            get
            {
                return this.topPalletWidthField;
            }
            set
            {
                this.topPalletWidthField = value;
            }
        }

        public string TopPalletLength
        {
            get
            {
                return this.topPalletLengthField;
            }
            set
            {
                this.topPalletLengthField = value;
            }
        }

        public string TopPalletWeight
        {
            get
            {
                return this.topPalletWeightField;
            }
            set
            {
                this.topPalletWeightField = value;
            }
        }

        public string NoPalletsPerPallet
        {
            get
            {
                return this.noPalletsPerPalletField;
            }
            set
            {
                this.noPalletsPerPalletField = value;
            }
        }

        public string NoTopPalletsPerPallet
        {
            get
            {
                return this.noTopPalletsPerPalletField;
            }
            set
            {
                this.noTopPalletsPerPalletField = value;
            }
        }

        public string Strapping
        {
            get
            {
                return this.strappingField;
            }
            set
            {
                this.strappingField = value;
            }
        }

        public string Wrapping
        {
            get
            {
                return this.wrappingField;
            }
            set
            {
                this.wrappingField = value;
            }
        }

        public string PalletPattern
        {
            get
            {
                return this.palletPatternField;
            }
            set
            {
                this.palletPatternField = value;
            }
        }

        public string PalletNumBundlesWidth
        {
            get
            {
                return this.palletNumBundlesWidthField;
            }
            set
            {
                this.palletNumBundlesWidthField = value;
            }
        }

        public string PalletNumBundlesLength
        {
            get
            {
                return this.palletNumBundlesLengthField;
            }
            set
            {
                this.palletNumBundlesLengthField = value;
            }
        }

        public string PalletNumLayers
        {
            get
            {
                return this.palletNumLayersField;
            }
            set
            {
                this.palletNumLayersField = value;
            }
        }

        public string PalletOverallWidth
        {
            get
            {
                return this.palletOverallWidthField;
            }
            set
            {
                this.palletOverallWidthField = value;
            }
        }

        public string PalletOverallLength
        {
            get
            {
                return this.palletOverallLengthField;
            }
            set
            {
                this.palletOverallLengthField = value;
            }
        }

        public string PalletOverallHeight
        {
            get
            {
                return this.palletOverallHeightField;
            }
            set
            {
                this.palletOverallHeightField = value;
            }
        }

        public string PalletRotation
        {
            get
            {
                return this.palletRotationField;
            }
            set
            {
                this.palletRotationField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleComments
    {

        /// <summary>
        /// Article-level comments, separate from the comments under each machine. Each
        /// &lt;Comment&gt; child becomes one item of a different class than the machine-level one,
        /// and this wrapper's ForEach attribute is independent of theirs.
        /// </summary>
        private DRDataTransferArticleCommentsComment[] commentField;

        private string forEachField;

        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public DRDataTransferArticleCommentsComment[] Comment
        {
            get
            {
                return this.commentField;
            }
            set
            {
                this.commentField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach
        {
            get
            {
                return this.forEachField;
            }
            set
            {
                this.forEachField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleCommentsComment
    {

        /// <summary>
        /// Same ten attributes as the machine-level comment classes, but a distinct type. Code that
        /// merges article and machine comments has to copy the values across one property at a
        /// time.
        /// </summary>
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

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleDynaComment
    {

        /// <summary>
        /// Another copy of the ten-attribute comment shape, at article level. It is still a
        /// separate type from DRDataTransferArticleCommentsComment, so neither can be assigned to
        /// the other.
        /// </summary>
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

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticlePersField
    {

        /// <summary>
        /// A name and value pair, both attributes on one element. Nothing in this class enforces
        /// unique FieldName values, so a lookup by name over several of these must decide which
        /// duplicate wins.
        /// </summary>
        private string fieldNameField;

        /// <summary>
        /// The value is untyped text, whatever the field name suggests. An absent FieldValue
        /// attribute deserializes as null, and the caller must handle that before converting it.
        /// </summary>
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
}
