/*
 * Named group of settings. It has no IsDeleted, so removal deletes the row.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class SettingCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
