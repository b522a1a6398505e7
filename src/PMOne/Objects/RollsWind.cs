/*
 * Holds one roll reading as plain settable properties with no logic: document, deposit, supplier
 * and machine codes, SSCC and barcode identifiers, production time, paper type and size figures,
 * quantity and the production order row it refers to.
 */
using System;

namespace CyroNor.PMOne.Objects
{
    /// <summary>
    /// Objeto para operar con la lectura de rolls.
    /// </summary>
    public class RollsWind
    {
        public string DepositCode { get; set; }
        public string SupplierCode { get; set; }
        public string MachineCode { get; set; }
        public string TransactionTypeCode { get; set; }
        public string DocumentNumber { get; set; }
        public DateTime DocumentDate { get; set; }
        public string Sscc { get; set; }
        public string Barcode { get; set; }
        public string ExternalReference { get; set; }
        public DateTime ProductionDateTime { get; set; }
        public int ProductId { get; set; }
        public string PaperTypeCode { get; set; }
        public int Grammage { get; set; }
        public int Width { get; set; }
        public int LinearMeters { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Like the other int properties, this stays 0 until set, and the string properties start
        /// as null.
        /// </summary>
        public int ProductionOrderRowId { get; set; }
    }
}
