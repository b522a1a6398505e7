/*
 * Models an outbound shipment as a header with a trip document number, a destination and a date,
 * plus rows that each name an order line and collect pallet SSCC strings. The list properties in
 * both classes are created on first access and have no setter, so callers fill them through the
 * list that is returned.
 */
using System.Collections.Generic;

namespace CyroNor.Drarotix.SLO20OCC
{
    public sealed class DrarotixOutbound
    {
        #region properties
        /// <summary>
        /// These two file names are not set by the constructor and stay null until assigned.
        /// </summary>
        public string                   FptFileName                 { get; set; }
        public string                   LocalFileName               { get; set; }

        public string                   TripDocumentNumber          { get; set; }
        public string                   DestinationCode             { get; set; }
        public System.DateTime          DocumentDate                { get; set; }

        private List<DrarotixOutboundRow>  _rows;
        public List<DrarotixOutboundRow>   Rows                        
        { 
            get 
            {
                // Created lazily, so an outbound with no rows still returns an empty list and
                // never null.
                if (_rows == null)
                {
                    _rows = new List<DrarotixOutboundRow>();
                }

                return _rows; 
            }
        }
        #endregion properties

        #region constructors
        public DrarotixOutbound(string tripDocumentNumber, string destinationCode, System.DateTime dateTime)
        {
            this.TripDocumentNumber     = tripDocumentNumber;
            this.DestinationCode        = destinationCode;
            this.DocumentDate           = dateTime;
        }
        #endregion constructors
    }

    public sealed class DrarotixOutboundRow
    {
        #region properties
        public string               OrderNumber     { get; set; }
        public int                  RowNumber       { get; set; }

        private List<string>        _palletSsccs;
        public List<string>         PalletSsccs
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
        #endregion properties

        #region constructors
        /// <summary>
        /// Splits the order name on '.'. The first part becomes OrderNumber and the second becomes
        /// a zero-based row, so "A100.3" gives OrderNumber "A100" and RowNumber 2. A name without a
        /// dot throws IndexOutOfRangeException, a non-numeric second part throws FormatException,
        /// and any parts after the second are ignored.
        /// </summary>
        public DrarotixOutboundRow(string orderFullName)
        {
            var splittedOrderFullName   = orderFullName.Split('.');
            OrderNumber                 = splittedOrderFullName[0];
            RowNumber                   = int.Parse(splittedOrderFullName[1]) - 1;
        }
        #endregion constructors
    }
}
