/*
 * Reads a setting's text from the database by splitting its dotted key, and optionally converts
 * that text to a typed value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ERP.Database;

namespace ERP.Domain.Components
{
    /// <summary>The ERP's settings (the Settings table). A key is the category's name, a dot, and the setting's name.</summary>
    public static class AppSettings
    {
        public static string GetValue(string key) {
            // The category is everything before the last dot and the name is what follows, so
            // "A.B.C" looks up name "C" in category "A.B"; a key with no dot has an empty
            // category.
            int dot = key.LastIndexOf('.');
            string category = dot < 0 ? string.Empty : key.Substring(0, dot);
            string name = key.Substring(dot + 1);
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                return dbContext.Settings
                    .Where(x => x.Name == name && x.SettingCategory.Name == category)
                    .Select(x => x.Value)
                    .FirstOrDefault();
            }
        }

        public static T GetValue<T>(string key) {
            string value = GetValue(key);
            // An absent, empty or blank value gives default(T): 0 for int, null for int?.
            if (string.IsNullOrWhiteSpace(value)) return default(T);
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // A boolean stored as a number is true when non-zero; any other text is parsed with
            // the invariant culture.
            if (type == typeof(bool) && int.TryParse(value, out int flag)) return (T)(object)(flag != 0);
            return (T)TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, value.Trim());
        }
    }
}
