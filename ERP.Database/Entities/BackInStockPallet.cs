/*
 * Ties a pallet to a deposit, an outbound transaction row and a transaction type through bare
 * nullable ids, none of which has a navigation.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class BackInStockPallet
    {
        public int Id { get; set; }
        public int? DepositId { get; set; }
        public bool Managed { get; set; }
        public int? OutboundProductTransactionRowId { get; set; }
        public int? PalletId { get; set; }
        public int? TransactionTypeId { get; set; }
    }
}
