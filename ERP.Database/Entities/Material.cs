/*
 * Material entity whose required ProductTypeId resolves to a ComboBoxItem; the ForeignKey
 * attribute binds the link because the names differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    public partial class Material
    {
        public int Id { get; set; }
        public int ProductTypeId { get; set; }
        [ForeignKey("ProductTypeId")]
        public virtual ComboBoxItem ProductTypeIdComboBoxItem { get; set; }
    }
}
