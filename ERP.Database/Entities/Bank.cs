/*
 * Keeps bank details as separate text columns. Nothing here checks Iban against Abi, Cab or
 * AccountNumber, or derives one from another.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Bank
    {
        public int Id { get; set; }
        public string Abi { get; set; }
        public string AccountNumber { get; set; }
        public string Cab { get; set; }
        public string Description { get; set; }
        public string Iban { get; set; }
        public bool IsDeleted { get; set; }
    }
}
