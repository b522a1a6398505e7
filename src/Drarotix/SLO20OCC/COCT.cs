/*
 * Holds one COCT header record: customer and transaction codes, document identifiers and dates,
 * order attributes and processing timestamps. Each date and its time arrive in separate columns,
 * so each one is its own DateTime? property.
 */
using System;

namespace CyroNor.Drarotix.SLO20OCC
{
    public class COCT
    {
        public string   SegmentId        { get; set; }
        public string   CustomerCode     { get; set; }
        public string   CustomerType     { get; set; }
        public string   TransactionType  { get; set; }
        public string   DocumentNumber   { get; set; }
        /// <summary>
        /// This is the only non-nullable date, so every record must carry a document date that the
        /// converter set in COCTMap can turn into a value.
        /// </summary>
        public DateTime DocumentDate     { get; set; }
        public DateTime? IssueDate  { get; set; }
        public string Priority       { get; set; }
        public string DepositCode { get; set; }
        public string OrderType   { get; set; }
        public string DeliveryType   { get; set; }
        public string HeaderNotes    { get; set; }
        public string GoodsNature    { get; set; }
        public DateTime? RequestDate { get; set; }
        public DateTime? RequestTime { get; set; }
        public DateTime? ElaborationDate { get; set; }
        public DateTime? ElaborationTime { get; set; }
        public DateTime? ClosingDate { get; set; }
        public DateTime? ClosingTime { get; set; }
        public string DrarotixCode      { get; set; }
        public int? OrderYear    { get; set; }
        public int? OrderProgresive  { get; set; }
    }
}
