/*
 * Holds one value inside an address book. AddressBookId pairs with the AddressBook navigation, and
 * AddressBook.AddressBookDetails is its inverse.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class AddressBookDetail
    {
        public int Id { get; set; }
        public int? AddressBookId { get; set; }
        /// <summary>
        /// AddressTypeId and DocumentTypeId have no navigation in this class, so they are plain
        /// nullable columns.
        /// </summary>
        public int? AddressTypeId { get; set; }
        public int? DocumentTypeId { get; set; }
        public bool IsDeleted { get; set; }
        public string Value { get; set; }
        public virtual AddressBook AddressBook { get; set; }
    }
}
