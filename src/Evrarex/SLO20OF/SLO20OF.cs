/*
 * Writes one SLO20OF transfer as a semicolon-separated file with one segment per line. The file
 * holds a BGM header, one OFT line for the document, one OFD line per non-deleted pallet of each
 * non-deleted transaction row, and a closing END line. Each segment type has its own class with
 * fixed-width values set in the constructor, and its own ClassMap that fixes the column order. The
 * class map must be registered before that segment is written, so the write order is fixed. Write
 * returns the local file name, the distinct product ids and the deposit code, which the caller
 * uploads.
 */
using CsvHelper;
using CsvHelper.Configuration;
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.Evrarex.SLO20OF
{
    public class SLO20OF
    {
        /// <summary>
        /// The file is created under AttachmentPath\SLO20OF and named after the document number. A
        /// second write of the same transaction overwrites it.
        /// </summary>
        private static async Task<(string fileName, List<int> distinctProducts, string depositCode)> _write(ErpDatabaseContainer dbContext, ProductTransaction productTransaction)
        {
            var fileName = System.IO.Path.Combine(EvrarexManager.AttachmentPath, "SLO20OF", productTransaction.DocumentNumber + ".csv");
            // Both writers are using declarations, so they are flushed and disposed only when this
            // method returns. The file is therefore complete before the caller uploads it.
            using var sw = new StreamWriter(fileName);
            using var csvWriter = new CsvWriter(sw, EvrarexUtils.CsvConfiguration);
            // Registro la mappa per BGM
            csvWriter.Context.RegisterClassMap<BGMMap>();
            // Creo e scrivo il mio oggetto BGM 
            var bgmObject = new BGM();
            csvWriter.WriteRecord<BGM>(bgmObject);
            // NextRecord ends the BGM line so that the OFT segment starts on its own line.
            // WriteRecords ends each OFD record on its own.
            csvWriter.NextRecord();
            // Registro la mappa per OFT
            csvWriter.Context.RegisterClassMap<OFTMap>();
            // Creo e scrivo il mio oggetto OFT 
            var oftObject = _getOFT(dbContext, productTransaction);
            csvWriter.WriteRecord<OFT>(oftObject);
            csvWriter.NextRecord();

            // Registro la mappa per OFD
            csvWriter.Context.RegisterClassMap<OFDMap>();
            // Creo e scrivo il mio oggetto OFD 
            var ofdObjects = productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted)
                .SelectMany(x => x.ProductTransactionRowPallets).Where(x => !x.IsDeleted)
                .Select(x => _getOFD(dbContext, x)).ToList();
            // Pallets are flattened across rows. A row with three non-deleted pallets yields three
            // OFD lines that share the row's RowNumber.
            csvWriter.WriteRecords<OFD>(ofdObjects);

            // Registro la mappa per END
            csvWriter.Context.RegisterClassMap<ENDMap>();

            // Creo e scrivo il mio oggetto END 
            var endObject = new END();
            // END is written last and holds a single field.
            csvWriter.WriteRecord<END>(endObject);
            // Product ids come from the non-deleted rows rather than from the pallets, with
            // duplicates removed. The deposit code is the OFT value, already cut or padded to two
            // characters.
            return (fileName, productTransaction.ProductTransactionRows.Where(x => !x.IsDeleted).Select(x => x.ProductId).Distinct().ToList(), oftObject.DepositCode);
        }
        private static OFT _getOFT(ErpDatabaseContainer dbContext, ProductTransaction productTransaction)
        {
            // HolderDepositId.Value throws if the id is null. SendTransferToEvrarex returns
            // earlier when the id is null or zero.
            var oft = new OFT(productTransaction.DocumentNumber, productTransaction.DocumentDate, EvrarexManager.GetDepositCode(dbContext, productTransaction.HolderDepositId.Value));
            return oft;
        }
        private static OFD _getOFD(ErpDatabaseContainer dbContext, ProductTransactionRowPallet productTransactionRowPallet)
        {
            // The article code joins the group code and the product code with no separator. For
            // example, group "AB" and code "1234" give "AB1234".
            var product = productTransactionRowPallet.Pallet.Product.ProductGroup.Code + productTransactionRowPallet.Pallet.Product.Code;
            // Only materials of type "Prodotto Finito" get a lot. The lot is the production order
            // number, a dot, and the one-based row number in two digits. For example, order "PO7"
            // with RowNumber 0 gives "PO7.01", and with RowNumber 11 gives "PO7.12". Any other
            // type gives an empty lot.
            var note = productTransactionRowPallet.Pallet.Product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Prodotto Finito" ?
             $"{productTransactionRowPallet.Pallet.ProductionOrderRow.Order.DocumentNumber}.{productTransactionRowPallet.Pallet.ProductionOrderRow.RowNumber + 1:00}" : "";

            // "Carta in Bobina" materials are sent as BB, and every other type as PL.
            var palletType = productTransactionRowPallet.Pallet.Product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Carta in Bobina" ? "BB" : "PL";
            // Converts the pallet quantity into a weight, using the row's product, main unit, two
            // dimensions and grammage, where a missing grammage counts as 0. The bool result is
            // not read, so whatever TryConvert leaves in grossWeight is written.
            ERP.Domain.Helpers.MeasureUnitsHelpers.TryConvert(productTransactionRowPallet.ProductTransactionRow.ProductId,
                productTransactionRowPallet.ProductTransactionRow.MainMeasureUnitId, ERP.Domain.Helpers.MeasureUnitTypeEnum.Weight,
                productTransactionRowPallet.ProductTransactionRow.Dimension1,
                productTransactionRowPallet.ProductTransactionRow.Dimension2, productTransactionRowPallet.ProductTransactionRow.Grammage.GetValueOrDefault(),
                productTransactionRowPallet.Quantity, out decimal grossWeight);
            // RowNumber comes from the transaction row, not the pallet, so pallets of one row
            // share it.
            var row = new OFD(productTransactionRowPallet.ProductTransactionRow.RowNumber, product, productTransactionRowPallet.Pallet.Sscc, note, palletType, productTransactionRowPallet.Quantity, grossWeight);
            return row;
        }
        public static async Task<(string fileName, List<int> distinctProducts, string depositCode)> Write(ErpDatabaseContainer dbContext, ProductTransaction productTransaction)
        {
            return await _write(dbContext, productTransaction);
        }
    }
    public class BGM
    {
        public string SegmentId { get; set; }
        public string MessageId { get; set; }
        public string SubjectId { get; set; }
        public string Subject2Id { get; set; }

        public BGM()
        {
            // BGM has four fields, and the customer code fills both subject columns.
            SegmentId = "BGM";
            MessageId = "SLO20OF";
            SubjectId = EvrarexManager.CustomerCode;
            Subject2Id = EvrarexManager.CustomerCode;
        }
    }
    public sealed class BGMMap : ClassMap<BGM>
    {
        public BGMMap()
        {
            // Index fixes each value's column position regardless of property order.
            Map(m => m.SegmentId).Index(0).Default("BGM");
            Map(m => m.MessageId).Index(1).Default("SLO20OF");
            Map(m => m.SubjectId).Index(2).Default(EvrarexManager.CustomerCode);
            Map(m => m.Subject2Id).Index(3).Default(EvrarexManager.CustomerCode);
        }
    }
    public class OFT
    {
        public string SegmentId { get; set; }     // CHAR(3)       Costante “OFT”.
        public string CustomerCode { get; set; }  // CHAR(10)      Codice cliente.
        public string CustomerType { get; set; }  // CHAR(2)       Costante “ST”.
        public string OrderType { get; set; }     // CHAR(1)       Costante “ “.
        public string TransactionType { get; set; } // CHAR(30)      Costante “OF”.
        public string DocumentNumber { get; set; }  // CHAR(20)      Numero ORF.
        public DateTime DocumentDate { get; set; } // NUMBER        Format: yyyyMMdd
        public string Priority { get; set; }      // CHAR(2)
        public string SupplierCode { get; set; }  // CHAR(17)      Codice del fornitore
        public int? UdcNumber { get; set; }   // NUMBER(9)     Numero UDC del documento
        public string Appearance { get; set; }    // CHAR(2)       
        public string CarrierCode { get; set; }   // CHAR(17)      Codice del trasportatore
        public string DepositCode { get; set; }   // CHAR(2)       Codice del deposito destinatario
        public string HeaderNotes { get; set; }   // CHAR(30)      Note testata documento
        public string GoodsNature { get; set; }   // CHAR(8)       
        public string BlockedGoods { get; set; }   // CHAR(2)      
        public bool? IsEditable { get; set; }        // NUMBER(1)    
        public string RequestType { get; set; } // CHAR(2)      
        public DateTime? RequestDate { get; set; } // Format: yyyyMMdd
        public DateTime? RequestTime { get; set; }// NUMBER(6)            
        public string AdditionalNotes { get; set; } // CHAR(80)     
        public OFT(string documentNumber, DateTime documentDate, string depositCode)
        {
            SegmentId = "OFT";
            CustomerCode = EvrarexManager.CustomerCode;
            CustomerType = "ST";
            OrderType = " ";
            TransactionType = "OF";
            // PadRight then Substring forces exactly 20 characters. For example, "T15" becomes
            // "T15" plus 17 spaces, and a 25-character number keeps its first 20. A null document
            // number throws.
            DocumentNumber = documentNumber.PadRight(20).Substring(0, 20);
            DocumentDate = documentDate;
            // The null-conditional keeps a null deposit code null. "A" becomes "A " and "ABC"
            // becomes "AB".
            DepositCode = depositCode?.PadRight(2).Substring(0, 2);
        }
    }
    public sealed class OFTMap : ClassMap<OFT>
    {
        public OFTMap()
        {
            Map(m => m.SegmentId).Index(0).Default("OFT");
            Map(m => m.CustomerCode).Index(1).Default(EvrarexManager.CustomerCode);
            Map(m => m.CustomerType).Index(2).Default("ST");
            Map(m => m.OrderType).Index(3).Default(" ");
            Map(m => m.TransactionType).Index(4).Default("OF");
            Map(m => m.DocumentNumber).Index(5);
            // The document date is written as eight digits in year, month, day order.
            Map(m => m.DocumentDate).Index(6).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.Priority).Index(7);
            Map(m => m.SupplierCode).Index(8);
            // Fields never set, such as UdcNumber or Priority, are written as empty values, and
            // the OFT line still has all 21 columns.
            Map(m => m.UdcNumber).Index(9);
            Map(m => m.Appearance).Index(10);
            Map(m => m.CarrierCode).Index(11);
            Map(m => m.DepositCode).Index(12);
            Map(m => m.HeaderNotes).Index(13);
            Map(m => m.GoodsNature).Index(14);
            Map(m => m.BlockedGoods).Index(15);
            Map(m => m.IsEditable).Index(16);
            Map(m => m.RequestType).Index(17);
            Map(m => m.RequestDate).Index(18).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.RequestTime).Index(19).TypeConverterOption.Format("HHmmss");
            Map(m => m.AdditionalNotes).Index(20);
        }
    }
    public class OFD //OFD: Dettaglio Articoli
    {
        public string SegmentId { get; set; } // CHAR(3)     Costante “OFD”.
        public int RowNumber { get; set; } // NUMBER(4)   Progressivo di riga nel documento.
        public string ProductCode { get; set; } // CHAR(30)    Codice articolo.
        public string Variant { get; set; } // CHAR(30)    Variante Articolo.
        public string Sscc { get; set; } // CHAR(40)    Identificativo dell’UDC.
        public string SerialNumber { get; set; } // CHAR(30)    Numero di serie.
        public string CustomsDepositId { get; set; } // CHAR(30)    Doganale.
        public string Lot { get; set; } // CHAR(20)     Lotto, identificativo ordine di produzione
        public string AdditionalProductDescription { get; set; } // CHAR(30)     Descrizione Aggiuntiva
        public DateTime? ExpirationDate { get; set; } // NUMBER      scadenza
        public DateTime? ProductionDate { get; set; } // NUMBER      produzione 
        public string PalletType { get; set; } // CHAR(20)     Tipo Pedana: BB (Bobine) oppure PL (Pallet).
        public int MeasureUnitQuantity { get; set; }   // NUMBER      Pezzi Per Collo.
        public decimal Quantity { get; set; }       // NUMBER(10)  Quantità di ciascuna riga.
        public decimal GrossWeight { get; set; }    // NUMBER(10)  Peso lordo.
        public decimal? NetWeight { get; set; }     // NUMBER(10)  Peso netto.
        public decimal? InsuranceAmount { get; set; }  // NUMBER(12) Valore per assicurazione.
        public decimal? Amount { get; set; }    // NUMBER(12)  Importo fatturazione.
        public bool? IsBlocked { get; set; }        // NUMBER(1)   Bloccato S/N.
        public string Density { get; set; } // CHAR(5)     Densità.
        public bool? WarningPiece { get; set; }      // NUMBER(1)   Presenza Alert Pezzi
        public bool? WarningWeight { get; set; }     //NUMBER(1)   Presenza Alert Massa
        public string RequestType { get; set; } // CHAR(2)
        public OFD(int rowNumber,
            string productCode, string sscc, string lot, string palletType, decimal quantity, decimal grossWeight)
        {
            SegmentId = "OFD";
            // Every OFD line declares one piece per package.
            MeasureUnitQuantity = 1;
            RowNumber = rowNumber;
            // Each text field is forced to its fixed width, so product code and SSCC are 30 and 40
            // characters. A null product code, SSCC, lot or pallet type throws.
            ProductCode = productCode.PadRight(30).Substring(0, 30);
            Sscc = sscc.PadRight(40).Substring(0, 40);
            Lot = lot.PadRight(20).Substring(0, 20);
            PalletType = palletType.PadRight(20).Substring(0, 20);
            Quantity = quantity;
            GrossWeight = grossWeight;
        }
    }
    public sealed class OFDMap : ClassMap<OFD>
    {
        public OFDMap()
        {
            Map(m => m.SegmentId).Index(0).Default("OFD");
            Map(m => m.RowNumber).Index(1);
            Map(m => m.ProductCode).Index(2);
            Map(m => m.Variant).Index(3);
            Map(m => m.Sscc).Index(4);
            Map(m => m.SerialNumber).Index(5);
            Map(m => m.CustomsDepositId).Index(6);
            Map(m => m.Lot).Index(7);
            Map(m => m.AdditionalProductDescription).Index(8);
            Map(m => m.ExpirationDate).Index(9).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.ProductionDate).Index(10).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.PalletType).Index(11);
            Map(m => m.MeasureUnitQuantity).Index(12).Default(1);
            // F3 writes three decimals with the invariant point. For example, 12.5 becomes
            // "12.500", and a net weight under F5 would become "12.50000".
            Map(m => m.Quantity).Index(13).TypeConverterOption.Format("F3");
            Map(m => m.GrossWeight).Index(14).TypeConverterOption.Format("F3");
            Map(m => m.NetWeight).Index(15).TypeConverterOption.Format("F5");
            Map(m => m.InsuranceAmount).Index(16).TypeConverterOption.Format("F2");
            Map(m => m.Amount).Index(17).TypeConverterOption.Format("F2");
            Map(m => m.IsBlocked).Index(18);
            Map(m => m.Density).Index(19);
            Map(m => m.WarningPiece).Index(20);
            Map(m => m.WarningWeight).Index(21);
            Map(m => m.RequestType).Index(22);
        }
    }
    public class END
    {
        public string SegmentId { get; set; }

        public END()
        {
            SegmentId = "END";
        }
    }
    public sealed class ENDMap : ClassMap<END>
    {
        public ENDMap()
        {
            // END maps only its segment id, so its line is just "END".
            Map(m => m.SegmentId).Index(0).Default("END");
        }
    }
}
