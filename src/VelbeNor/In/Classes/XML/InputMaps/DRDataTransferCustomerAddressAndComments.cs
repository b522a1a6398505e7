/*
 * Holds customer address and comment entries from the same XML data-transfer format as plain
 * objects for XmlSerializer. Unlike the article type, every value on these types is an XML
 * attribute. Each address or comment is therefore a single element whose attributes carry all its
 * data as unparsed strings. A comments wrapper collects repeated Comment elements in document
 * order, and the dyna-comment type has the same ten attributes as a comment entry but is a
 * separate class. No member here validates, converts or links any value.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferCustomerAddressesAddress {

        /// <summary>
        /// All eight values are attributes of one address element. An attribute missing from the
        /// XML leaves its field null rather than empty.
        /// </summary>
        private string codeField;

        private string descriptionField;

        /// <summary>
        /// City and Province are separate attributes stored without any lookup or case change.
        /// </summary>
        private string cityField;

        /// <summary>
        /// PostalCode is text, so leading zeros or letters survive exactly as sent.
        /// </summary>
        private string postalCodeField;

        private string provinceField;

        /// <summary>
        /// Address1 and Address2 are independent attributes; nothing merges them or requires
        /// Address2.
        /// </summary>
        private string address1Field;

        private string address2Field;

        /// <summary>
        /// CountryCode is stored as given; its format is not checked here.
        /// </summary>
        private string countryCodeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Code {
            // The getter and setter just pass the stored string through. As with every property in
            // this file, a null value means the attribute is omitted when the object is written.
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string City {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PostalCode {
            get {
                return this.postalCodeField;
            }
            set {
                this.postalCodeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Province {
            get {
                return this.provinceField;
            }
            set {
                this.provinceField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Address1 {
            get {
                return this.address1Field;
            }
            set {
                this.address1Field = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Address2 {
            get {
                return this.address2Field;
            }
            set {
                this.address2Field = value;
            }
        }

        /// <remarks/>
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

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferCustomerComments {

        /// <summary>
        /// The XmlElement attribute flattens this array: each Comment child of the comments element
        /// becomes one entry in document order, with no inner wrapper.
        /// </summary>
        private DRDataTransferCustomerCommentsComment[] commentField;

        /// <summary>
        /// ForEach is an attribute of the comments element itself rather than of any one Comment.
        /// </summary>
        private string forEachField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public DRDataTransferCustomerCommentsComment[] Comment {
            get {
                return this.commentField;
            }
            set {
                // Assigning a new array replaces the whole list; the setter stores the array
                // reference it is given.
                this.commentField = value;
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
    public class DRDataTransferCustomerCommentsComment {

        /// <summary>
        /// Each of the eight ShowIn and ShowOn values is a raw string, so "true", "1" or an empty
        /// attribute are all kept as written. Whether a comment shows anywhere is decided by the
        /// code reading it.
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
        /// CommentType is free text here; nothing restricts it to a known set of values.
        /// </summary>
        private string commentTypeField;

        /// <summary>
        /// CommentText is an attribute value rather than element text. The serializer escapes
        /// characters such as quotes, ampersands and less-than signs in it when writing, and
        /// unescapes them when reading.
        /// </summary>
        private string commentTextField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionScheduling {
            get {
                return this.showInConversionSchedulingField;
            }
            set {
                this.showInConversionSchedulingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionTerminal {
            get {
                return this.showInConversionTerminalField;
            }
            set {
                this.showInConversionTerminalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorScheduling {
            get {
                return this.showInCorrugatorSchedulingField;
            }
            set {
                this.showInCorrugatorSchedulingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorTerminal {
            get {
                return this.showInCorrugatorTerminalField;
            }
            set {
                this.showInCorrugatorTerminalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowOnPalletLabel {
            get {
                return this.showOnPalletLabelField;
            }
            set {
                this.showOnPalletLabelField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInMaterialPreparation {
            get {
                return this.showInMaterialPreparationField;
            }
            set {
                this.showInMaterialPreparationField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShopFloorTerminal {
            get {
                return this.showInShopFloorTerminalField;
            }
            set {
                this.showInShopFloorTerminalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShippingScheduling {
            get {
                return this.showInShippingSchedulingField;
            }
            set {
                this.showInShippingSchedulingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CommentType {
            get {
                return this.commentTypeField;
            }
            set {
                this.commentTypeField = value;
            }
        }

        /// <remarks/>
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

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferCustomerDynaComment {

        /// <summary>
        /// Has the same ten attributes, in the same order, as
        /// DRDataTransferCustomerCommentsComment, but is a separate class. An instance of one
        /// cannot be assigned where the other is expected, and keeping the two alike means changing
        /// both together.
        /// </summary>
        private string showInConversionSchedulingField;

        private string showInConversionTerminalField;

        private string showInCorrugatorSchedulingField;

        private string showInCorrugatorTerminalField;

        /// <summary>
        /// The display flags are text, like those on the comment entry type; a missing attribute
        /// gives null, which is not the same as an empty string.
        /// </summary>
        private string showOnPalletLabelField;

        private string showInMaterialPreparationField;

        private string showInShopFloorTerminalField;

        private string showInShippingSchedulingField;

        private string commentTypeField;

        /// <summary>
        /// As in the comment entry type, the text is an attribute value and is escaped and
        /// unescaped by the serializer rather than stored as element content.
        /// </summary>
        private string commentTextField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionScheduling {
            get {
                return this.showInConversionSchedulingField;
            }
            set {
                this.showInConversionSchedulingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInConversionTerminal {
            get {
                return this.showInConversionTerminalField;
            }
            set {
                this.showInConversionTerminalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorScheduling {
            get {
                return this.showInCorrugatorSchedulingField;
            }
            set {
                this.showInCorrugatorSchedulingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInCorrugatorTerminal {
            get {
                return this.showInCorrugatorTerminalField;
            }
            set {
                this.showInCorrugatorTerminalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowOnPalletLabel {
            get {
                return this.showOnPalletLabelField;
            }
            set {
                this.showOnPalletLabelField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInMaterialPreparation {
            get {
                return this.showInMaterialPreparationField;
            }
            set {
                this.showInMaterialPreparationField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShopFloorTerminal {
            get {
                return this.showInShopFloorTerminalField;
            }
            set {
                this.showInShopFloorTerminalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ShowInShippingScheduling {
            get {
                return this.showInShippingSchedulingField;
            }
            set {
                this.showInShippingSchedulingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CommentType {
            get {
                return this.commentTypeField;
            }
            set {
                this.commentTypeField = value;
            }
        }

        /// <remarks/>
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
}
