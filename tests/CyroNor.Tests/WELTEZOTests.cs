/*
 * Exercises the WELTEZO order import. Settings written into a test database point the program at a
 * local SFTP folder, and the program runs as its own process through Start.Run. The tests then
 * check the remote folder, the local attachment folder and the exit code. Two more tests call
 * WELTEZOManager directly: one stores a parsed sheet row in a Mongo server started by the test,
 * and one writes an error workbook that MiniExcel reads back.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using CyroNor.WELTEZO;
using MiniExcelLibs;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;

namespace CyroNor.Tests
{
    public class WELTEZOTests
    {
        /// <summary>
        /// Writes the connection settings under the CyroNor.WELTEZO prefix so the program's next
        /// run reads them from the database, then puts one sheet file into the remote weltezo
        /// folder. The caller owns the returned drop and must dispose it.
        /// </summary>
        private static SftpDrop Setup(TestDatabase db) {
            var drop = new SftpDrop("weltezo", new[] { "" });
            // AttachmentPath is the drop's own local folder, so files the program downloads land
            // where the assertions look for them.
            foreach (var (key, value) in new[] { ("IsConnected", "1"), ("AttachmentPath", drop.Local), ("FTP.Server", "127.0.0.1"), ("FTP.HostKey", SftpDrop.HostKey), ("FTP.User", "cyronor"), ("FTP.Password", "cyronor"), ("FTP.Path", "weltezo") })
                db.Setting("CyroNor.WELTEZO." + key, value);
            drop.Client.WriteAllText("weltezo/PED_2026_CONT7_1.xls", "sheet");
            return drop;
        }

        [DbFact]
        public void OrdersAreTakenOffTheServerThenStopAtTheJetRead() {
            using var db = new TestDatabase();
            using var drop = Setup(db);

            // The full job downloads before it parses, so the download's effects can be checked
            // even though the run ends with an error.
            var run = Start.Run("WELTEZO.DownloadAndParseOrders");

            Assert.Equal(1, run.ExitCode);
            Assert.Contains("System.Data.OleDb is not supported on this platform", run.Error);
            // An empty remote folder together with the local copy shows the file was taken off the
            // server before the read failed.
            Assert.Empty(drop.Files("weltezo"));
            Assert.True(File.Exists(Path.Combine(drop.Local, "PED_2026_CONT7_1.xls")));
        }

        [DbFact]
        public void DownloadFilesSortsTheFilesByContainer() {
            using var db = new TestDatabase();
            using var drop = Setup(db);

            Assert.Equal(0, Start.Run("WELTEZO.DownloadFiles").ExitCode);

            Assert.Empty(drop.Files("weltezo"));
            // Unlike the full job, DownloadFiles places the file under a folder named after the
            // CONT7 segment of its name and leaves its content unchanged.
            Assert.Equal("sheet", File.ReadAllText(Path.Combine(drop.Local, "CONT7", "PED_2026_CONT7_1.xls")));
        }

        [Fact]
        public void ParsedRowIsKeptInMongoWithItsSheetValues() {
            // The server is created with 0 and its actual port is read back from server.Port for
            // every connection string below.
            using var server = new MongoStandIn.Server(0);
            server.Start();
            // The program's config file names the server: the test host's is read-only until told otherwise.
            typeof(ConfigurationElementCollection).GetField("_readOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ConfigurationManager.ConnectionStrings, false);
            ConfigurationManager.ConnectionStrings.Add(new ConnectionStringSettings("Mongo", $"mongodb://127.0.0.1:{server.Port}"));
            try {
                var table = new DataTable();
                foreach (var column in Enum.GetNames(typeof(WELTEZOTable))) table.Columns.Add(column);
                // Only PRUC and PCSOLI get values; every other cell holds an empty string.
                var row = table.Rows.Add(Enum.GetNames(typeof(WELTEZOTable)).Select(x => (object)(x == "PRUC" ? "C77" : x == "PCSOLI" ? "120" : "")).ToArray());

                // Wait blocks until the insert has finished, so the read below can see it.
                WELTEZOManager.UploadToMongo(new WELTEZOItem { CustomerCode = "C77", Quantity = 120 }, row, "PED_1.xls").Wait();

                // A separate client reads the database and collection the program writes to;
                // Single fails unless exactly one document was stored.
                var stored = new MongoClient($"mongodb://127.0.0.1:{server.Port}").GetDatabase("Jalvovik_Data").GetCollection<BsonDocument>("CYRONOR_WELTEZOItems").Find(FilterDefinition<BsonDocument>.Empty).Single();
                Assert.Equal("PED_1.xls", stored["FilePath"].AsString);
                Assert.Equal("C77", stored["WELTEZOItem"]["CustomerCode"].AsString);
                // The element count checks that the empty cells are stored as well as the two
                // filled ones.
                Assert.Equal(("C77", "120", 26), (stored["OriginalValues"]["PRUC"].AsString, stored["OriginalValues"]["PCSOLI"].AsString, stored["OriginalValues"].AsBsonDocument.ElementCount));
            }
            finally {
                // Removing the entry in finally keeps later code from connecting to this test's
                // disposed server, even when an assertion fails.
                ConfigurationManager.ConnectionStrings.Remove("Mongo");
            }
        }

        [DbFact]
        public void ErrorExportListsTheRowsWithTheirErrors() {
            using var db = new TestDatabase();
            // A new folder named by a GUID is made for this run, set as the attachment path and
            // deleted at the end.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"cyronor-{Guid.NewGuid():N}")).FullName;
            db.Setting("CyroNor.WELTEZO.AttachmentPath", folder);
            var item = new WELTEZOItem { CustomerCode = "C77", Date = new DateTime(2026, 3, 5), ProductCustomerReference = "REF1", Quantity = 120 };
            item.Errors.AddRange(new[] { "Destino desconocido", "Producto desconocido" });

            // Result waits for the task and gives the path of the written workbook.
            string path = WELTEZOManager.CreateErrorExport(new[] { item }.ToList()).Result;

            var line = MiniExcel.Query(path, useHeaderRow: true).Cast<System.Collections.Generic.IDictionary<string, object>>().Single();
            // The date is expected day first, so 5 March 2026 reads 05/03/2026, and the two errors
            // are joined with " - ".
            Assert.Equal(("C77", "05/03/2026", "REF1", "120", "Destino desconocido - Producto desconocido"),
                ((string)line["PRUC"], (string)line["PFECHA"], (string)line["PCAITM"], (string)line["PCSOLI"], (string)line["ERRORS"]));
            Directory.Delete(folder, true);
        }
    }
}
