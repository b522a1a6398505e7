/*
 * Stores a table's numbering settings: the next number, an optional padding length and character,
 * a prefix and a suffix, and conditions held as text.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Counter
    {
        public int Id { get; set; }
        public int? ConditionTableFieldId { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// This value is stored only; nothing in this class increments it or guards against two
        /// readers taking the same number.
        /// </summary>
        public int NextAvailableNumber { get; set; }
        public int? Padding { get; set; }
        public string PaddingChar { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string TableFieldValueConditions { get; set; }
        public int? TableId { get; set; }
    }
}
