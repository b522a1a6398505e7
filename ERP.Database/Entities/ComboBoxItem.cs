/*
 * Holds one entry of a ComboBox list. BomDetail, BomsScoreType, Certification and DepositLocation
 * use it as a lookup value.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class ComboBoxItem
    {
        public int Id { get; set; }
        public int? ComboBoxId { get; set; }
        public bool IsDeleted { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// NameResourceKey and SortIndex are both optional, and nothing here sorts the entries or
        /// resolves the key.
        /// </summary>
        public string NameResourceKey { get; set; }
        public int? SortIndex { get; set; }
        public virtual ComboBox ComboBox { get; set; }
    }
}
