/*
 * Maps one DynaComment item from the DynaComments array of DRDataTransferArticleTMachine onto ten
 * string attributes. Its members match DRDataTransferArticleTMachineComment and both article-level
 * comment classes, yet all four are distinct types. A change to the attribute set has to be
 * repeated in each class for them to stay alike. Values are stored and returned unchanged, with no
 * parsing or checks.
 */
namespace CyroNor.VelbeNor.In.Classes.XML
{
    using System.Xml.Serialization;
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleTMachineDynaComment
    {

        /// <summary>
        /// The eight Show fields starting here are independent strings. Setting one never changes
        /// another, and none has a default beyond null.
        /// </summary>
        private string showInConversionSchedulingField;

        private string showInConversionTerminalField;

        private string showInCorrugatorSchedulingField;

        private string showInCorrugatorTerminalField;

        /// <summary>
        /// Empty string and null are different states here: an empty attribute reads as empty, and
        /// a missing one reads as null.
        /// </summary>
        private string showOnPalletLabelField;

        private string showInMaterialPreparationField;

        private string showInShopFloorTerminalField;

        private string showInShippingSchedulingField;

        /// <summary>
        /// Raw text; nothing ties it to the comment text or to any list of types.
        /// </summary>
        private string commentTypeField;

        /// <summary>
        /// The XML parser turns literal line breaks in the attribute into spaces on reading unless
        /// they were written as character references. Multi-line comments therefore depend on how
        /// the source escaped them.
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
            // Assignment is a plain field store that raises no change notification, so bound views
            // will not see updates on their own.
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
            // Returns null when no CommentText attribute was read, so length checks must guard
            // against it first.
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
