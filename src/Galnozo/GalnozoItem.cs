using ERP.Database;
using System;

namespace CyroNor.Galnozo
{
    public class GalnozoItem
    {
        /// <summary>
        /// Codice fornitore o indica se il magazzino è di proprietà o affidato   
        /// </summary>
        public string CodFornitore { get; set; }

        public string DescFornitore { get; set; }

        public string RifOrdine { get; set; }

        public string DDT { get; set; }

        public DateTime DataDDT { get; set; }
        /// <summary>
        /// Determina se il tipo documento di traporto è T: trasporto o C: conto deposito.
        /// </summary>
        public string TipologiaDDT { get; set; }

        /// <summary>
        /// Targa del mezzo obbligatorio se proveniente dal fornitore
        /// </summary>
        public string Targa { get; set; }

        /// <summary>
        /// Unlike DataDDT this date is nullable, so it may be absent on a received line.
        /// </summary>
        public DateTime? DataCarico { get; set; }

        public string CodArticolo { get; set; }

        public string ModCodArticolo { get; set; }

        public string DescArticolo { get; set; }

        public string SSCC { get; set; }

        public decimal Quantita { get; set; }

        public string UnitaMisura { get; set; }

        public string NumContenitori { get; set; }

        public string Lotto { get; set; }

        public int NumRigaLotto { get; set; }

        public PalletType PalletType { get; set; }

        public BomDetail BomDetail { get; set; }

        public int MainMeasureUnitType { get; set; }

        public ProductTransactionRow OutBoundRow { get; set; }

        public int ProductTypeId { get; set; }

        public ProductTransaction LoadDocument { get; set; }

        public string ModOrdAcquisto { get; set; }


        /// <summary>
        /// Production date is derived from LoadDocument, so LoadDocument must be set before reading
        /// this or DataScadenza.
        /// </summary>
        public DateTime DataProduzione
        {
            get
            {
                // IssueDate takes priority and DocumentDate is used only when IssueDate is empty.
                if (!LoadDocument.IssueDate.HasValue)
                    return LoadDocument.DocumentDate;
                else
                    return LoadDocument.IssueDate.Value;
            }
        }
        public DateTime DataScadenza
        {
            get
            {
                // Expiry is always exactly two years after DataProduzione, so it moves whenever
                // the load document's dates change. Example: production date 10 March 2023 gives
                // expiry 10 March 2025.
                return DataProduzione.AddYears(2);
            }
        }
    }
}
