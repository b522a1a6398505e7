/*
 * Represents one DynaComment item inside an order's DynaComments list, with every member mapped to
 * an XML attribute. It has eight ShowIn/ShowOn attributes plus CommentType and CommentText, all
 * strings stored without conversion, and an attribute absent from the XML leaves its property
 * null. There is no XmlText member, so text written between the DynaComment tags has no property
 * to receive it and is not kept. Comment text must travel in the CommentText attribute.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderDynaComment
    {

        /// <summary>
        /// These ShowIn/ShowOn attributes match those of DRDataTransferOrderCommentsComment by
        /// name, except that this type has no ShowInWarehouseTerminal.
        /// </summary>
        private string showInConversionSchedulingField;

        private string showInConversionTerminalField;

        private string showInCorrugatorSchedulingField;

        private string showInCorrugatorTerminalField;

        /// <summary>
        /// Mapped as an attribute named ShowOnPalletLabel; since it is a string, any text is stored
        /// as is rather than rejected.
        /// </summary>
        private string showOnPalletLabelField;

        private string showInMaterialPreparationField;

        private string showInShopFloorTerminalField;

        /// <summary>
        /// Last of the flags in this type. Adding a new one needs a field, a property and an
        /// XmlAttributeAttribute, or the serializer would write it as a child element instead.
        /// </summary>
        private string showInShippingSchedulingField;

        /// <summary>
        /// Free text as far as this class is concerned; no list of comment types is enforced.
        /// </summary>
        private string commentTypeField;

        /// <summary>
        /// Holds the whole comment text because the element content itself is not mapped. For
        /// example, &lt;DynaComment CommentText="a"&gt;b&lt;/DynaComment&gt; keeps "a" and drops
        /// "b".
        /// </summary>
        private string commentTextField;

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
    }
}
