/*
 * Checks the Esolver export in two ways. Run as a job, it fails inside ESOLVER_GetTES, called from
 * Esolver_WriteProductTransaction. Its private CSV writer, reached by reflection, is fed two
 * in-memory tables. The CSV test points the export and backup settings at fresh temp folders and
 * expects one UTF-8 file with a byte order mark, holding the head rows then the line rows with
 * semicolons between fields, and copied byte for byte into the backup folder.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace CyroNor.Tests
{
    public class EsolverTests
    {
        [DbFact]
        public void ExportStopsAtTheSqlServerFunctions() {
            using var db = new TestDatabase();

            var result = Start.Run("Esolver.ProductTransaction", "5");

            Assert.Equal(1, result.ExitCode);
            Assert.StartsWith("Error on executing Esolver_WriteProductTransaction: Error on executing ESOLVER_GetTES: ", result.Error);
        }

        [DbFact]
        public void CsvHoldsTheHeadRowsThenTheLineRowsInTheExportAndBackupFolders() {
            using var db = new TestDatabase();
            string export = Directory.CreateTempSubdirectory().FullName, backup = Directory.CreateTempSubdirectory().FullName;
            db.Setting("CyroNor.Esolver.Path", export);
            db.Setting("CyroNor.Esolver.BackupPath", backup);
            var tes = new DataTable("TES");
            tes.Columns.Add("Type");
            tes.Columns.Add("Number", typeof(int));
            tes.Rows.Add("TES", 12);
            var rig = new DataTable("RIG");
            rig.Columns.Add("Type");
            rig.Columns.Add("Product");
            rig.Columns.Add("Quantity", typeof(decimal));
            rig.Rows.Add("RIG", "P1", 2.5m);
            rig.Rows.Add("RIG", null, 1m);

            // _generateCsv is private and static, so it is found with NonPublic | Static and
            // invoked with a null target; 5 is the id that prefixes the file name.
            typeof(Esolver.Requests.ProductTransactions.Helper).GetMethod("_generateCsv", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { tes, rig, 5 });

            var file = Assert.Single(Directory.GetFiles(export, "5_*.csv"));
            var bytes = File.ReadAllBytes(file);
            Assert.Equal(Encoding.UTF8.GetPreamble(), bytes[..3]);
            // A null cell becomes an empty field, and the decimals are interpolated so the
            // expected text uses the current culture's format, as the file must.
            Assert.Equal(new[] { "TES;12", $"RIG;P1;{2.5m}", $"RIG;;{1m}" }, File.ReadAllLines(file));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(backup, Path.GetFileName(file))));
            // No copy of the file may be left in the temp folder itself.
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), Path.GetFileName(file))));
            Directory.Delete(export, true);
            Directory.Delete(backup, true);
        }
    }
}
