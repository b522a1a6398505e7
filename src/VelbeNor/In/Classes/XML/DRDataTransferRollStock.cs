/*
 * Maps one roll stock record of the XML data transfer onto sixteen string properties, each read
 * from a child element of the same name. IDs, supplier and paper codes, dimensions and amounts all
 * arrive as text with no parsing, so numeric fields keep their input formatting, and absent
 * elements leave null.
 */
using System;
using System.Xml.Serialization;

namespace CyroNor.VelbeNor.In.Classes.XML
{
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferRollStock
    {

        private string plantIDField;

        private string warehouseCodeField;

        /// <summary>
        /// SupplierRollID and InternalRollID are separate fields. Nothing here links them or
        /// requires either one to be present.
        /// </summary>
        private string supplierRollIDField;

        private string internalRollIDField;

        private string supplierCodeField;

        private string supplierNameField;

        private string paperCodeField;

        private string internalPaperCodeField;

        /// <summary>
        /// The backing field is spelled fSCCodeField, but the element name comes from the property,
        /// so the input element must be FSCCode with that capitalisation, because XML names are
        /// case-sensitive.
        /// </summary>
        private string fSCCodeField;

        /// <summary>
        /// Width and Grammage apply no culture, so "1.250" and "1,250" are stored as different
        /// strings, and their units follow the input.
        /// </summary>
        private string widthField;

        private string grammageField;

        /// <summary>
        /// No relation is enforced between current and original amounts. For example, Weight "900"
        /// with OriginalWeight "800" is accepted as it is.
        /// </summary>
        private string weightField;

        private string metersField;

        private string originalWeightField;

        private string originalMetersField;

        /// <summary>
        /// IsPreprint is text, not a bool, so an absent element is null and "true" and "1" are not
        /// treated as equal.
        /// </summary>
        private string isPreprintField;

        /// <summary>
        /// An empty PlantID element gives an empty string, while a missing one gives null, and
        /// consumers must treat the two cases separately.
        /// </summary>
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
