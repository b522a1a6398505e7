/*
 * Holds one document row for pallet labelling and derives the label's barcode strings, lot code
 * and gross weight from the stored fields on each read.
 */
using ERP.Domain.Utilities.MathExtensions;
using System;

namespace CyroNor.BRANOLIX
{
   public class BRANOLIXManagerItem
    {
        public string DocumentNumber { get; set; }
        public DateTime DocumentDate { get; set; }
        public string Barcode3 { get; set; }
        public string Art_Cliente { get; set; }
        public string Desc_Art_Cliente { get; set; }
        public Decimal Quantita { get; set; }
        public Decimal L_Pallet { get; set; }
        public Decimal LL_Pallet { get; set; }
        public Decimal H_Pallet { get; set; }
        public int MU_type { get; set; }
        public int RowNumber { get; set; }
        public string OrderDocNumber { get; set; }
        /// <summary>
        /// The "N0" text has dots removed and "00" appended, so a quantity of 1234 shown as "1.234"
        /// gives "(37)123400".
        /// </summary>
        public string Barcode1 => $"(91){Art_Cliente}(37){ Quantita.ToString("N0").Replace(".", "")}00";
        public string Barcode2 => $"(10)00{Lotto}(90)05000";
        /// <summary>
        /// Row number is padded to two digits, so order "A5" with row 3 gives lot "A503".
        /// </summary>
        public string Lotto => $"{OrderDocNumber}{RowNumber.ToString("00")}";
        public decimal ConaiWeight { set; get; }
        public decimal PalletWeight { set; get; }
        public decimal Peso
        {
            get
            {
                // For type 7, Quantita is taken as the weight itself.
                if (MU_type == 7)
                    return Quantita + PalletWeight;

                // For example, 500 × 2 / 1000 + 20 pallet gives 21; with no CONAI weight the
                // result is zero, and pallet weight is not added.
                if (!ConaiWeight.IsNullOrZero())
                    return Quantita * ConaiWeight / 1000 + PalletWeight;

                return decimal.Zero;
            }
        }
    }
}
