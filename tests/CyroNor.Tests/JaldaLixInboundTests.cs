/*
 * Builds an xlsx sheet of three reels with MiniExcel and checks that JaldaLix.LoadPallets, given a
 * paper and a width, prints only the reel that matches both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiniExcelLibs;
using Xunit;

namespace CyroNor.Tests
{
    public class JaldaLixInboundTests
    {
        [Fact]
        public void LoadPalletsReadsTheReelsOfThePaperAndWidth() {
            string sheet = Path.Combine(Path.GetTempPath(), $"cyronor-{Guid.NewGuid():N}.xlsx");
            var rows = new[] {
                new object[] { "SSCC", "Barcode", "Reel", "Paper", "Width", "Weight" },
                new object[] { "380000000000000101", "BC101", "R101", "KL125", 1250, 980.5 },
                new object[] { "380000000000000102", "BC102", "R102", "KL125", 1400, 1010 },
                new object[] { "380000000000000103", "BC103", "R103", "TL140", 1250, 990 },
            };
            var cells = new List<Dictionary<string, object>>();
            foreach (var row in rows) {
                var line = new Dictionary<string, object>();
                // Each cell is keyed by its column letter, A for the first value, and printHeader:
                // false keeps those keys out of the sheet, so the first row is the sheet's own
                // header row.
                for (int i = 0; i < row.Length; i++) line[((char)('A' + i)).ToString()] = row[i];
                cells.Add(line);
            }
            MiniExcel.SaveAs(sheet, cells, printHeader: false);

            var run = Start.Run("JaldaLix.LoadPallets", "KL125", "1250", sheet);
            // The sheet is deleted right after the run, before an assertion can fail and leave it
            // behind.
            File.Delete(sheet);

            // Only the first reel has KL125 and 1250, and it is printed as SSCC, barcode, reel and
            // weight, without paper or width.
            Assert.Equal((0, "380000000000000101 BC101 R101 980.5"), (run.ExitCode, run.Output.Trim()));
        }
    }
}
