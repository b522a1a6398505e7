/*
 * End-to-end tests of the Pelvinex commands against a test database, a local FTP server and an
 * SFTP drop folder. FtpFolder gives a test a fresh folder on the FTP server, lets it list the
 * folder or read an uploaded workbook as rows keyed by header, and deletes the folder on dispose.
 * Each test first builds a TestDatabase, an SftpDrop for the import folder and, when uploads are
 * checked, an FtpFolder. It then writes the Pelvinex settings that point at them, and only then
 * runs a command through Start.Run or calls PelvinexManager directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using CyroNor.Pelvinex;
using MiniExcelLibs;
using Xunit;

namespace CyroNor.Tests
{
    /// <summary>A folder of the FTP server of the test runs (127.0.0.1, port 21, user cyronor), emptied and removed afterwards.</summary>
    internal sealed class FtpFolder : IDisposable
    {
        public const string Server = "127.0.0.1";
        public readonly string Name;

        public FtpFolder(string name) {
            Name = name;
            // A folder left over from an earlier run is cleared first so that MakeDirectory does
            // not fail; Remove ignores a folder that is not there.
            Remove();
            Request(name, WebRequestMethods.Ftp.MakeDirectory).Dispose();
        }

        private static FtpWebResponse Request(string path, string method) {
#pragma warning disable SYSLIB0014
            var request = (FtpWebRequest)WebRequest.Create($"ftp://{Server}/{path}");
#pragma warning restore SYSLIB0014
            request.Credentials = new NetworkCredential("cyronor", "cyronor");
            request.Method = method;
            return (FtpWebResponse)request.GetResponse();
        }

        public string[] Files() {
            using var reader = new StreamReader(Request(Name, WebRequestMethods.Ftp.ListDirectory).GetResponseStream());
            // The listing has one name per line, so TrimEntries drops the carriage return of CRLF
            // lines and GetFileName strips any folder prefix the server adds. Sorting gives a
            // stable order for comparisons.
            return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(Path.GetFileName).OrderBy(x => x).ToArray();
        }

        /// <summary>The rows of a workbook of the folder, read with its first row as header.</summary>
        public System.Collections.Generic.List<System.Collections.Generic.IDictionary<string, object>> Sheet(string file) {
            using var response = Request($"{Name}/{file}", WebRequestMethods.Ftp.DownloadFile);
            // The download is buffered in memory so MiniExcel can read the workbook once the
            // response is disposed.
            var stream = new MemoryStream();
            response.GetResponseStream().CopyTo(stream);
            return stream.Query(useHeaderRow: true).Cast<System.Collections.Generic.IDictionary<string, object>>().ToList();
        }

        private void Remove() {
            try {
                // RemoveDirectory needs an empty folder, so the files are deleted first. Any
                // WebException, such as an absent folder, ends the cleanup silently, and the
                // remaining files are skipped.
                foreach (var file in Files()) Request($"{Name}/{file}", WebRequestMethods.Ftp.DeleteFile).Dispose();
                Request(Name, WebRequestMethods.Ftp.RemoveDirectory).Dispose();
            }
            catch (WebException) { }
        }

        public void Dispose() => Remove();
    }

    public class PelvinexTests
    {
        /// <summary>
        /// Every key gets the CyroNor.Pelvinex. prefix. AttachmentPath is the drop's local folder,
        /// so downloaded files land where the tests read them. FTP.Server is the FTP folder's host
        /// for uploads and the drop's address for imports.
        /// </summary>
        private static void Settings(TestDatabase db, string attachmentPath, string server) {
            foreach (var (key, value) in new[] { ("IsConnected", "1"), ("CustomerCode", "C1"), ("SupplierCode", "SEDE"), ("AttachmentPath", attachmentPath),
                ("FTP.Server", server), ("FTP.HostKey", SftpDrop.HostKey), ("FTP.User", "cyronor"), ("FTP.Password", "cyronor"), ("FTP.Path", "pelvinex"), ("FTP.ImportPath", "pelvinex-in") })
                db.Setting("CyroNor.Pelvinex." + key, value);
            db.Sql(SftpDrop.Data);
        }

        [DbFact]
        public void UploadSendsTheDeliveryNoteSheetWithTheLots() {
            using var db = new TestDatabase();
            using var drop = new SftpDrop("pelvinex-in", new[] { "" });
            using var ftp = new FtpFolder("pelvinex");
            Settings(db, drop.Local, FtpFolder.Server);
            // Every transaction row is tied to production order row 1 before the upload, and the
            // sheet's Lotto column is expected to read PO200.01.
            db.Sql("UPDATE ProductTransactionRows SET ProductionOrderRowId = 1");

            Assert.Equal(0, Start.Run("Pelvinex.Upload", "1").ExitCode);

            // The expected file name carries the document number TRF1 and the date 02-03-2026.
            // Single also asserts there is exactly one data row.
            var row = ftp.Sheet("C-DDTCLCAR-INT_TRF1_(02-03-2026).xlsx").Single();
            Assert.Equal(("VENDITA", "TRF1", "02/03/2026", "BOX1", "PZ", "200", "PO200.01"),
                ((string)row["Causale"], (string)row["NumDoc_Cli"], (string)row["DataDocumento"], (string)row["Codart"], (string)row["Um1"], (string)row["Qtà1"], (string)row["Lotto"]));
        }

        [DbFact]
        public void CustomersDestinationsSendsTheQueryRowsAsASheet() {
            using var db = new TestDatabase();
            using var drop = new SftpDrop("pelvinex-in", new[] { "" });
            using var ftp = new FtpFolder("pelvinex");
            Settings(db, drop.Local, FtpFolder.Server);

            Assert.Equal(0, Start.Run("Pelvinex.CustomersDestinations", "SELECT c.Code AS CodCli, d.Code AS CodDest, d.Address FROM CustomerDestinations x " +
                "JOIN Customers c ON c.Id = x.CustomerId JOIN Destinations d ON d.Id = x.DestinationId").ExitCode);
            // The failing query runs after the good one. The sheet read below must still hold the
            // good run's single row, and the failing run must exit 1 with the database error in
            // its output.
            var bad = Start.Run("Pelvinex.CustomersDestinations", "SELECT Code FROM Nowhere");

            var row = ftp.Sheet("clienti-destini.xlsx").Single();
            Assert.Equal(("C1", "DST1", "Via Roma 1"), ((string)row["CodCli"], (string)row["CodDest"], (string)row["Address"]));
            Assert.Equal(1, bad.ExitCode);
            Assert.Contains("no such table: Nowhere", bad.Output);
        }

        [DbFact]
        public void DownloadTakesTheSheetsOffTheServerThenStopsAtTheJetRead() {
            using var db = new TestDatabase();
            using var drop = new SftpDrop("pelvinex-in", new[] { "" });
            Settings(db, drop.Local, "127.0.0.1");
            drop.Client.WriteAllText("pelvinex-in/ddt1.xls", "sheet");

            // The command is expected to exit 1 because the .xls cannot be read here. By then the
            // file is already gone from the remote folder and copied into the attachment path.
            var run = Start.Run("Pelvinex.Download");

            Assert.Equal(1, run.ExitCode);
            Assert.Empty(drop.Files("pelvinex-in"));
            Assert.Equal("sheet", File.ReadAllText(Path.Combine(drop.Local, "ddt1.xls")));
            Assert.Contains("ddt1.xls: System.Data.OleDb is not supported on this platform", run.Error);
        }

        [DbFact]
        public void SheetRowsBecomeATransactionAndTheRowsInErrorAnErrorSheet() {
            using var db = new TestDatabase();
            using var drop = new SftpDrop("pelvinex-in", new[] { "" });
            Settings(db, drop.Local, "127.0.0.1");
            // Activates all customers and destinations and adds a bill of materials for product 1
            // and customer 1, data that the good item is checked against.
            db.Sql("UPDATE Customers SET IsActive = 1; UPDATE Destinations SET IsActive = 1; INSERT INTO Boms (ProductId, CustomerId, CreatedAt) VALUES (1, 1, '2026-01-01');");
            // CodDestSada joins the customer and destination codes with '|', which the assertion
            // below expects to resolve to C1 and DST1.
            PelvinexItem Item(string codart) => new PelvinexItem { NumDoc_Cli = "D9", DataDocumento = new DateTime(2026, 3, 5), CodDestSada = "C1|DST1", Codart = codart, Qtà1 = 50, Lotto = "SO10000" };
            var good = Item("BOX1");
            var unknown = Item("NOPE");

            using (var context = db.Context()) {
                var transaction = PelvinexManager.CreateProductTransaction(good, context);
                var row = PelvinexManager.CreateProductTransactionRow(good, 1, context);
                Assert.Equal(("D9", "C1", "DST1", "SEDE"), (transaction.DocumentNumber, transaction.Customer.Code, transaction.Destination.Code, transaction.Deposit.Code));
                Assert.Equal((1, 1, 50m), (row.Product.Id, row.Delivery.Id, row.MainQuantity));
                // A product code that is not found yields a null row instead of an exception.
                Assert.Null(PelvinexManager.CreateProductTransactionRow(unknown, 2, context));
            }
            // Result blocks on the task, and the returned string is used as the path of the error
            // workbook that MiniExcel reads.
            string errors = PelvinexManager.CreateErrorExport(new[] { unknown }.ToList()).Result;

            var line = MiniExcel.Query(errors, useHeaderRow: true).Cast<System.Collections.Generic.IDictionary<string, object>>().Single();
            Assert.Equal(("NOPE", "PRODOTTO NON TROVATO"), ((string)line["Codart"], (string)line["ERRORI"]));
        }
    }
}
