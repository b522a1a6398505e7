/*
 * Groups an outbound trip document with its destination, date and rows, where each row names an
 * order line and collects pallet SSCCs. Both lists are created on first read and have no setter,
 * so callers fill them through the returned list.
 */
using System;
using System.Collections.Generic;

namespace CyroNor.Evrarex.SLO20OCC
{
    public sealed class EvrarexOutbound
    {
        private List<EvrarexOutboundRow> _rows;

        public string FptFileName { get; set; }

        public string LocalFileName { get; set; }

        public string TripDocumentNumber { get; set; }

        public string DestinationCode { get; set; }

        public List<EvrarexOutboundRow> Rows
        {
            get
            {
                if (_rows == null)
                {
                    _rows = new List<EvrarexOutboundRow>();
                }

                return _rows;
            }
        }

        public DateTime DocumentDate { get; set; }

        public EvrarexOutbound(string tripDocumentNumber, string destinationCode, DateTime dateTime)
        {
            this.TripDocumentNumber = tripDocumentNumber;
            this.DestinationCode = destinationCode;
            this.DocumentDate = dateTime;
        }
    }

    public sealed class EvrarexOutboundRow
    {
        private List<string> _palletSsccs;

        public string OrderNumber { get; set; }

        public int RowNumber { get; set; }
        public List<string> PalletSsccs
        {
            get
            {
                if (_palletSsccs == null)
                {
                    _palletSsccs = new List<string>();
                }

                return _palletSsccs;
            }
        }

        /// <summary>
        /// The name is split on dots: "A123.2" gives OrderNumber A123 and RowNumber 1. A name with
        /// no dot throws IndexOutOfRangeException, and a non-numeric second part throws
        /// FormatException. Parts after a second dot are ignored.
        /// </summary>
        public EvrarexOutboundRow(string orderFullName)
        {
            string[] nameSplitted = orderFullName.Split('.');
            this.OrderNumber = nameSplitted[0];
            this.RowNumber = int.Parse(nameSplitted[1]) - 1;
        }
    }
}
