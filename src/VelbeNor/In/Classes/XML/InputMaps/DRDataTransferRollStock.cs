/*
 * Holds one roll stock record, every member a child element of raw text mapped by XmlSerializer.
 * PlantID, WarehouseCode and the two roll IDs identify the roll. PaperCode, InternalPaperCode,
 * FSCCode, Width and Grammage describe the paper. Weight, Meters, their Original counterparts and
 * IsPreprint complete the record. No member is parsed, defaulted or cross-checked, so an element
 * left out of the XML leaves its property null.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferRollStock
    {

        private string plantIDField;

        private string warehouseCodeField;

        /// <summary>
        /// SupplierRollID and InternalRollID are separate strings; nothing here keeps them paired
        /// or unique.
        /// </summary>
        private string supplierRollIDField;

        private string internalRollIDField;

        /// <summary>
        /// SupplierCode and SupplierName are independent; this class does not look up a name from
        /// the code.
        /// </summary>
        private string supplierCodeField;

        private string supplierNameField;

        private string paperCodeField;

        /// <summary>
        /// PaperCode and InternalPaperCode are both kept as given, with no mapping between them
        /// here.
        /// </summary>
        private string internalPaperCodeField;

        /// <summary>
        /// The XML element is named FSCCode after the property; the private field name does not
        /// affect the element name.
        /// </summary>
        private string fSCCodeField;

        /// <summary>
        /// Width and Grammage carry no unit and stay text, so consumers convert them with an
        /// explicit culture where needed.
        /// </summary>
        private string widthField;

        private string grammageField;

        /// <summary>
        /// Weight and Meters sit beside OriginalWeight and OriginalMeters as four independent
        /// strings. No relation between them, such as Weight not exceeding OriginalWeight, is
        /// enforced here.
        /// </summary>
        private string weightField;

        private string metersField;

        /// <summary>
        /// For example, an OriginalWeight element containing 850 becomes the string "850"; any
        /// arithmetic on it needs an explicit parse by the caller.
        /// </summary>
        private string originalWeightField;

        private string originalMetersField;

        /// <summary>
        /// A string, not bool, so any text is stored, and a missing IsPreprint element gives null
        /// rather than false.
        /// </summary>
        private string isPreprintField;

        /// <remarks/>
        public string PlantID
        {
            get
            {
                return this.plantIDField;
            }
            set
            {
                this.plantIDField = value;
            }
        }

        /// <remarks/>
        public string WarehouseCode
        {
            get
            {
                return this.warehouseCodeField;
            }
            set
            {
                this.warehouseCodeField = value;
            }
        }

        /// <remarks/>
        public string SupplierRollID
        {
            get
            {
                return this.supplierRollIDField;
            }
            set
            {
                this.supplierRollIDField = value;
            }
        }

        /// <remarks/>
        public string InternalRollID
        {
            get
            {
                return this.internalRollIDField;
            }
            set
            {
                this.internalRollIDField = value;
            }
        }

        /// <remarks/>
        public string SupplierCode
        {
            get
            {
                return this.supplierCodeField;
            }
            set
            {
                this.supplierCodeField = value;
            }
        }

        /// <remarks/>
        public string SupplierName
        {
            get
            {
                return this.supplierNameField;
            }
            set
            {
                this.supplierNameField = value;
            }
        }

        /// <remarks/>
        public string PaperCode
        {
            get
            {
                return this.paperCodeField;
            }
            set
            {
                this.paperCodeField = value;
            }
        }

        /// <remarks/>
        public string InternalPaperCode
        {
            get
            {
                return this.internalPaperCodeField;
            }
            set
            {
                this.internalPaperCodeField = value;
            }
        }

        /// <remarks/>
        public string FSCCode
        {
            get
            {
                return this.fSCCodeField;
            }
            set
            {
                this.fSCCodeField = value;
            }
        }

        /// <remarks/>
        public string Width
        {
            get
            {
                return this.widthField;
            }
            set
            {
                this.widthField = value;
            }
        }

        /// <remarks/>
        public string Grammage
        {
            get
            {
                return this.grammageField;
            }
            set
            {
                this.grammageField = value;
            }
        }

        /// <remarks/>
        public string Weight
        {
            get
            {
                return this.weightField;
            }
            set
            {
                this.weightField = value;
            }
        }

        /// <remarks/>
        public string Meters
        {
            get
            {
                return this.metersField;
            }
            set
            {
                this.metersField = value;
            }
        }

        /// <remarks/>
        public string OriginalWeight
        {
            get
            {
                return this.originalWeightField;
            }
            set
            {
                this.originalWeightField = value;
            }
        }

        /// <remarks/>
        public string OriginalMeters
        {
            get
            {
                return this.originalMetersField;
            }
            set
            {
                this.originalMetersField = value;
            }
        }

        /// <remarks/>
        public string IsPreprint
        {
            get
            {
                return this.isPreprintField;
            }
            set
            {
                this.isPreprintField = value;
            }
        }
    }
}
