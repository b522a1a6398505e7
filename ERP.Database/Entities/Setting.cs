/*
 * Named setting whose Value is stored as a string, optionally grouped under a SettingCategory.
 */
using System;
using System.Collections.Generic;

namespace ERP.Database
{
    public partial class Setting
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? SettingCategoryId { get; set; }
        public string Value { get; set; }
        public virtual SettingCategory SettingCategory { get; set; }
    }
}
