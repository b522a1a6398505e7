/*
 * Defines the header row written for each group of an SLO20OC file and its 16-column CsvHelper
 * layout. The constructor fixes the segment, customer and transaction columns and trims the
 * document number and deposit code to fixed widths. Every other property stays unset unless the
 * caller assigns it.
 */
using CsvHelper.Configuration;
using System;

namespace CyroNor.Drarotix.SLO20OC
{
    public class OCT
    {
        #region Properties

        public string SegmentId { get; set; }

        public string CustomerCode { get; set; }

        public string CustomerType { get; set; }

        public string TransactionType { get; set; }

        public string DocumentNumber { get; set; }

        public DateTime DocumentDate { get; set; }

        public DateTime? IssueDate { get; set; }

        public string Priority { get; set; }

        public string DepositCode { get; set; }

        public string OrderType { get; set; }

        public string DeliveryType { get; set; }

        public string HeaderNotes { get; set; }

        public string GoodsNature { get; set; }

        public string RequestType { get; set; }

        public DateTime? RequestDate { get; set; }

        public DateTime? RequestTime { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// documentNumber must not be null, since it is padded with no prior check; a null
        /// depositCode passes through the null-conditional and stays null.
        /// </summary>
        public OCT(string documentNumber, DateTime documentDate, string depositCode)
        {
            SegmentId = "OCT";
            CustomerCode = DrarotixManager.CustomerCode;
            CustomerType = "ST"; // fisso
            TransactionType = "OC"; // fisso
            // Forces exactly 20 characters: "T100_D01" gains twelve trailing spaces, while a
            // 25-character number keeps only its first 20.
            DocumentNumber = documentNumber.PadRight(20).Substring(0, 20);
            DocumentDate = documentDate;
            // Same rule at two characters: "7" becomes "7 " and "ABC" becomes "AB".
            DepositCode = depositCode?.PadRight(2).Substring(0, 2);
        }

        #endregion Constructors
    }

    public sealed class OCTMap : ClassMap<OCT>
    {
        #region Constructors

        public OCTMap()
        {
            Map(m => m.SegmentId).Index(0).Default("OCT");
            Map(m => m.CustomerCode).Index(1).Default(DrarotixManager.CustomerCode);
            Map(m => m.CustomerType).Index(2).Default("ST");
            Map(m => m.TransactionType).Index(3).Default("OC");
            Map(m => m.DocumentNumber).Index(4);
            // Dates are written as eight digits, year then month then day, with no separators;
            // IssueDate and RequestDate use the same format.
            Map(m => m.DocumentDate).Index(5).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.IssueDate).Index(6).TypeConverterOption.Format("yyyyMMdd");
            Map(m => m.Priority).Index(7);
            Map(m => m.DepositCode).Index(8);
            Map(m => m.OrderType).Index(9);
            Map(m => m.DeliveryType).Index(10);
            Map(m => m.HeaderNotes).Index(11);
            Map(m => m.GoodsNature).Index(12);
            Map(m => m.RequestType).Index(13);
            Map(m => m.RequestDate).Index(14).TypeConverterOption.Format("yyyyMMdd");
            // Only the time of day of RequestTime is written, as six digits of hours, minutes and
            // seconds; its date part is dropped.
            Map(m => m.RequestTime).Index(15).TypeConverterOption.Format("HHmmss");
        }

        #endregion Constructors
    }
}
