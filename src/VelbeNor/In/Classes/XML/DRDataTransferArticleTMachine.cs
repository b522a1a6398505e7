/*
 * Holds one TMachine element and is where the tree below it branches. Code comes from an
 * attribute, six scalar values and the ArticleData object come from child elements, and four
 * arrays come from wrapper elements holding TMaterial, TInkColor, Comment and DynaComment items.
 * XmlSerializer builds the nested objects by following these typed properties, so renaming a
 * property or an item name changes which XML is accepted. Nothing is computed here, and every
 * scalar stays a string.
 */
namespace CyroNor.VelbeNor.In.Classes.XML
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleTMachine
    {

        /// <summary>
        /// These scalar strings carry the element text as given, with no unit or number check.
        /// Callers must parse them and handle null for missing elements.
        /// </summary>
        private string averageSpeedField;
        private string averageSetupTimeField;
        private string targetSpeedField;
        /// <summary>
        /// QuantityPerPallet also exists on DRDataTransferArticleTMachineArticleData. The two are
        /// separate values, and nothing here keeps them in step.
        /// </summary>
        private string quantityPerPalletField;
        private string numStacksPerPalletField;
        private string areaPerProductOutField;
        /// <summary>
        /// Each array stays null until its wrapper element is read, and the items keep document
        /// order.
        /// </summary>
        private DRDataTransferArticleTMachineTMaterial[] materialsField;
        private DRDataTransferArticleTMachineTInkColor[] inkColorsField;
        private DRDataTransferArticleTMachineComment[] commentsField;
        private DRDataTransferArticleTMachineDynaComment[] dynaCommentsField;
        private string codeField;

        /// <summary>
        /// ArticleData stays null when no ArticleData element is present, so callers reaching into
        /// it for pallet values must check it first.
        /// </summary>
        private DRDataTransferArticleTMachineArticleData articleDataField;

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
        public DRDataTransferArticleTMachineArticleData ArticleData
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

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("TMaterial", IsNullable = false)]
        public DRDataTransferArticleTMachineTMaterial[] Materials
        {
            // With no XmlArray attribute, the wrapper element takes the property name, Materials,
            // and each item is read from a TMaterial child. IsNullable = false means a null entry
            // is not written as an xsi:nil element.
            get
            {
                return this.materialsField;
            }
            set
            {
                this.materialsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("TInkColor", IsNullable = false)]
        public DRDataTransferArticleTMachineTInkColor[] InkColors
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

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Comment", IsNullable = false)]
        public DRDataTransferArticleTMachineComment[] Comments
        {
            // The item element is named Comment while the item type is
            // DRDataTransferArticleTMachineComment. The string here, not the type name, decides
            // what XML matches.
            get
            {
                return this.commentsField;
            }
            set
            {
                this.commentsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("DynaComment", IsNullable = false)]
        public DRDataTransferArticleTMachineDynaComment[] DynaComments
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

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Code
        {
            // Code is the only value this element takes as an attribute.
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
}
