/*
 * Paper grade data with a required decimal ActualGrammage and Sct and an optional KgM2 value;
 * other entities refer to it by Id.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class PaperType
    {
        public int Id { get; set; }
        public decimal ActualGrammage { get; set; }
        public string Code { get; set; }
        public string ExternalCode { get; set; }
        public bool IsDeleted { get; set; }
        public decimal? KgM2 { get; set; }
        public decimal Sct { get; set; }
    }
}
