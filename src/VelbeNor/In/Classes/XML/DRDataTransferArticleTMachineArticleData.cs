/*
 * Holds the values under an ArticleData element: quantities, base pallet and top pallet data,
 * bundle layout, overall size and rotation, each read by XmlSerializer from a child element named
 * after its property. All twenty-six values are strings, and none is derived from another.
 * PalletOverallWidth, for example, is carried as given rather than computed from bundle counts, so
 * changing one property never updates related ones. Callers must parse each value and treat a
 * missing element as null.
 */
namespace CyroNor.VelbeNor.In.Classes.XML
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public partial class DRDataTransferArticleTMachineArticleData
    {
        /// <summary>
        /// Held beside QuantityPerPallet as a separate value; nothing in this class picks one of
        /// the two.
        /// </summary>
        private string quantityPerPalletAltField;

        /// <summary>
        /// Same name as DRDataTransferArticleTMachine.QuantityPerPallet, but a different field on a
        /// different object, so the two can disagree.
        /// </summary>
        private string quantityPerPalletField;

        private string quantityPerBundleField;

        private string palletTypeField;

        private string palletDescriptionField;

        /// <summary>
        /// Width, length and weight are text with no unit attached, so the unit has to be agreed
        /// with whoever produces the XML.
        /// </summary>
        private string palletWidthField;

        private string palletLengthField;

        private string palletWeightField;

        /// <summary>
        /// Stored as given; nothing checks it against a list of known codes.
        /// </summary>
        private string palletizerCodeField;

        /// <summary>
        /// The five TopPallet fields mirror the five Pallet fields above them but are independent,
        /// so an empty TopPalletType does not clear the other four.
        /// </summary>
        private string topPalletTypeField;

        private string topPalletDescriptionField;

        private string topPalletWidthField;

        private string topPalletLengthField;

        private string topPalletWeightField;

        /// <summary>
        /// Counts are text too. An empty element yields an empty string, which int.Parse rejects
        /// with FormatException, so test for null or empty before converting.
        /// </summary>
        private string noPalletsPerPalletField;

        private string noTopPalletsPerPalletField;

        /// <summary>
        /// Strings, not bool, so XmlSerializer accepts any text here. bool.Parse accepts only True
        /// or False in any letter case, so other spellings need their own handling.
        /// </summary>
        private string strappingField;

        private string wrappingField;

        /// <summary>
        /// Kept as raw text; no pattern format is enforced.
        /// </summary>
        private string palletPatternField;

        /// <summary>
        /// Nothing here relates the bundle counts and layer count to QuantityPerBundle or
        /// QuantityPerPallet; any cross-check belongs to the caller.
        /// </summary>
        private string palletNumBundlesWidthField;

        private string palletNumBundlesLengthField;

        private string palletNumLayersField;

        /// <summary>
        /// Overall sizes are supplied, not calculated from the pallet or bundle values, so they can
        /// differ from what those values would imply.
        /// </summary>
        private string palletOverallWidthField;

        private string palletOverallLengthField;

        private string palletOverallHeightField;

        /// <summary>
        /// Text with no range or allowed set enforced.
        /// </summary>
        private string palletRotationField;

        /// <remarks/>
        public string QuantityPerPalletAlt
        {
            // Returns null if the QuantityPerPalletAlt element was absent, since the class sets no
            // defaults.
            get
            {
                return this.quantityPerPalletAltField;
            }
            set
            {
                this.quantityPerPalletAltField = value;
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
        public string TopPalletWidth
        {
            // Like every getter here, this returns the stored reference unchanged, so a value such
            // as 1200 read from the XML comes back as the string "1200", not a number.
            get
            {
                return this.topPalletWidthField;
            }
            set
            {
                this.topPalletWidthField = value;
            }
        }

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
        public string NoPalletsPerPallet
        {
            // Returns text such as "2". Convert it with int.TryParse to get false rather than an
            // exception on bad input.
            get
            {
                return this.noPalletsPerPalletField;
            }
            set
            {
                this.noPalletsPerPalletField = value;
            }
        }

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
        public string PalletPattern
        {
            get
            {
                return this.palletPatternField;
            }
            // Assigning here does not reset PalletNumBundlesWidth, PalletNumBundlesLength or
            // PalletNumLayers, so keeping them consistent with a new pattern is up to the caller.
            set
            {
                this.palletPatternField = value;
            }
        }

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
        public string PalletRotation
        {
            // Setting null makes XmlSerializer leave the PalletRotation element out when writing,
            // whereas an empty string writes an empty element.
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
}
