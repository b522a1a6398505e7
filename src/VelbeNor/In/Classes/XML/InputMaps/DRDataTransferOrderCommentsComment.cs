/*
 * Represents one Comment element whose settings all live in XML attributes and whose body text
 * Value captures through XmlTextAttribute. The nine ShowIn/ShowOn attributes, CommentType and
 * CommentText are strings, so the serializer neither parses them as booleans nor supplies a
 * default, and an attribute left out of the XML reads back as null. Compared with
 * DRDataTransferOrderDynaComment, this type adds ShowInWarehouseTerminal and Value, so the two
 * cannot be swapped without losing data.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderCommentsComment
    {

        /// <summary>
        /// Each ShowIn/ShowOn flag is an independent attribute string; the class neither compares
        /// nor combines them, so setting one has no effect on the others.
        /// </summary>
        private string showInConversionSchedulingField;

        private string showInConversionTerminalField;

        private string showInCorrugatorSchedulingField;

        private string showInCorrugatorTerminalField;

        /// <summary>
        /// ShowOnPalletLabel has a different prefix from its neighbours but is mapped the same way,
        /// as an attribute named exactly after the property.
        /// </summary>
        private string showOnPalletLabelField;

        private string showInMaterialPreparationField;

        private string showInShopFloorTerminalField;

        private string showInShippingSchedulingField;

        /// <summary>
        /// Present here but not in DRDataTransferOrderDynaComment, so a value in this attribute has
        /// no counterpart there.
        /// </summary>
        private string showInWarehouseTerminalField;

        /// <summary>
        /// CommentType is kept as raw text; this class neither lists nor checks its allowed values.
        /// </summary>
        private string commentTypeField;

        /// <summary>
        /// CommentText is an attribute and Value is element text, so one Comment can carry two
        /// separate texts. For example, &lt;Comment CommentText="a"&gt;b&lt;/Comment&gt; gives
        /// CommentText "a" and Value "b".
        /// </summary>
        private string commentTextField;

        /// <summary>
        /// Filled from the element's text content; with XmlTextAttribute the text is written
        /// between the tags rather than as an attribute or a child element.
        /// </summary>
        private string valueField;

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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
