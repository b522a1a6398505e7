/*
 * Names an address book and owns its details. AddressBookDetails starts as an empty set, so a new
 * instance never exposes a null collection.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class AddressBook
    {
        public int Id { get; set; }
        public int? CustomerId { get; set; }
        public string Name { get; set; }
        public virtual ICollection<AddressBookDetail> AddressBookDetails { get; set; } = new HashSet<AddressBookDetail>();
    }
}
