using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading.Tasks;
using ERP.Database;
using MiniExcelLibs;

namespace ERP.Domain.Utilities.Database
{
    public static class QueryLauncherExtensions
    {
        /// <summary>Runs a query on the context's database: one dictionary per row, column name to value (null for NULL).</summary>
        public static async Task<List<Dictionary<string, object>>> QueryLauncher(this ErpDatabaseContainer dbContext, string query) {
            var connection = dbContext.Database.Connection;
            bool wasClosed = connection.State != ConnectionState.Open;
            if (wasClosed) await connection.OpenAsync();
            try {
                using (var command = connection.CreateCommand()) {
                    command.CommandText = query;
                    using (var reader = await command.ExecuteReaderAsync()) {
                        var rows = new List<Dictionary<string, object>>();
                        while (await reader.ReadAsync()) {
                            var row = new Dictionary<string, object>();
                            for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            rows.Add(row);
                        }
                        return rows;
                    }
                }
            }
            finally {
                if (wasClosed) connection.Close();
            }
        }

        /// <summary>Writes the rows to the workbook path + ".xlsx" (a header of the column names, then one line per row),
        /// replacing a file of that name, and opens it with the desktop shell when asked. The file's path, or null when
        /// it could not be written.</summary>
        public static string ToExcel(this List<Dictionary<string, object>> rows, string pathWithoutExtension, bool openFile) {
            string path = pathWithoutExtension + ".xlsx";
            try {
                MiniExcel.SaveAs(path, rows, overwriteFile: true);
            }
            catch (Exception) {
                return null;
            }
            if (openFile) Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            return path;
        }
    }
}
