/*
 * Holds a request record with its state flags and error text. The other partial splits
 * CyroNorClass at '#': "A#B" gives ClassName "A" and RequestName "B", while "A" gives RequestName
 * null.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class CyroNorion
    {
        public int Id { get; set; }
        public int? ApplicantUserId { get; set; }
        public string CyroNorClass { get; set; }
        public string ErrorMessage { get; set; }
        public string ImportCode { get; set; }
        public bool IsDeleted { get; set; }
        public bool Processed { get; set; }
        public bool Read { get; set; }
        public int TableRecordId { get; set; }
    }
}
